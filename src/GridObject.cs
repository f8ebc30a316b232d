/*
 * Attaches a behaviour with empty Start and Update callbacks to a GameObject.
 */
using UnityEngine;

public class GridObject : MonoBehaviour
{

    void Start()
    {
        
    }
   
    void Update()
    {
        
    }
}
