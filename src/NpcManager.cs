using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using YardSale;

/// <summary>
/// Keeps up to maxNpcCount pedestrians walking near the player: each is taken from the
/// ObjectPooler at a walking point within npcDestroyDistance, and NpcDestroyer pools the ones that
/// fall farther behind. The yard sale's seller is one of the same townspeople.
/// </summary>
public class NpcManager : MonoBehaviour
{
    public static NpcManager Instance;

    public List<GameObject> npcs = new List<GameObject>();
    public float npcDestroyDistance = 80f;

    [SerializeField] private List<string> npcTags = new List<string>();
    [SerializeField] private int maxNpcCount = 20;
    [SerializeField] private float spawnInterval = 1f;
    [SerializeField] private YardSaleController yardSaleController;

    private Transform playerTransform;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        playerTransform = PlayerController.instance.transform;
        yardSaleController.Init(npcTags[Random.Range(0, npcTags.Count)]);
        StartCoroutine(SpawnNpcs());
    }

    IEnumerator SpawnNpcs()
    {
        while (true)
        {
            yield return new WaitForSeconds(spawnInterval);

            if (npcs.Count < maxNpcCount)
            {
                SpawnNpc();
            }
        }
    }

    private void SpawnNpc()
    {
        Transform wayPoint = NpcSpawner.Instance.GetRandomWalkingPosition(npcDestroyDistance, playerTransform.position);

        // Far from every walking point (the nearest one comes back then) no one is spawned, as
        // NpcDestroyer would pool them at once.
        if ((wayPoint.position - playerTransform.position).magnitude > npcDestroyDistance) return;

        string npcTag = npcTags[Random.Range(0, npcTags.Count)];
        GameObject npc = ObjectPooler.instance.SpawnFromPool(npcTag, wayPoint.position);
        npc.GetComponent<NpcController>().Init(wayPoint, npcTag);
        npcs.Add(npc);
    }
}
