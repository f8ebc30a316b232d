/*
 * Every 2 s, takes NPCs farther than npcDestroyDistance from the player out of NpcManager's list
 * and calls their Destroy, which hands them back to the pool.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class NpcDestroyer : MonoBehaviour
{
    private NpcManager manager;
    private Transform playerTransform;

    /// <summary>
    /// NpcManager.Instance and PlayerController.instance must already exist when Start runs.
    /// </summary>
    private void Start()
    {
        manager = NpcManager.Instance;
        playerTransform = PlayerController.instance.transform;
        StartCoroutine(CheckNpcs());
    }

    IEnumerator CheckNpcs()
    {
        while (true)
        {
            yield return new WaitForSeconds(2f);
            if (manager.npcs.Count > 0)
            {
                // The loop runs over a copy because the same list is modified inside it.
                foreach (var npc in manager.npcs.ToList())
                {
                    if ((playerTransform.position - npc.transform.position).magnitude > manager.npcDestroyDistance)
                    {
                        manager.npcs.Remove(npc);
                        npc.GetComponent<NpcController>().Destroy();
                    }
                }
            }
            
            
        }
    }
}
