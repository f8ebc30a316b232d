/*
 * Shows a floating bid amount that faces the player, rises to world height 2 over one second and
 * then returns itself to the pool.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BidPriceUi : MonoBehaviour
{
    [SerializeField] Text valueText;
    public void ShowValue(float value)
    {
        Vector3 plrPos =  PlayerController.instance.transform.position;
        plrPos.y = transform.position.y;
        transform.LookAt(plrPos);
        
        // F0 rounds to whole dollars, e.g. 1249.6 shows as $1250.
        valueText.text = "$" + value.ToString("F0");

        transform.DOMoveY(2,1f).OnComplete(()=>
        {
            ObjectPooler.instance.AddGameObjectInPool("BidPriceUi", gameObject);
        });
    }
}
