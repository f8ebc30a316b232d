/*
 * Reuses inactive GameObjects per string tag instead of instantiating one on each spawn. Awake
 * fills one queue per Pool entry with pool.size deactivated prefab copies. SpawnFromPool dequeues
 * one, places it and activates it, and AddGameObjectInPool hands it back deactivated. A spawned
 * object stays out of its queue until it is returned.
 */
using System.Collections;
using System.Collections.Generic;
using Managers;
using UnityEngine;

public class ObjectPooler : MonoBehaviour
{
    public static ObjectPooler instance;

    public List<Pool> pools;
    public Dictionary<string,Queue<GameObject>> poolDictionary;

    private void Awake()
    {
        // A second pooler destroys its GameObject and builds no pools.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        poolDictionary = new Dictionary<string, Queue<GameObject>>();


        foreach (Pool pool in pools)
        {
            Queue<GameObject> objectQueue = new Queue<GameObject>();

            for (int i = 0; i< pool.size; i++)
            {
                GameObject spawnObject = Instantiate(pool.prefab);
                spawnObject.SetActive(false);
                objectQueue.Enqueue(spawnObject);
            }

            // Dictionary.Add throws if two Pool entries share a tag.
            poolDictionary.Add(pool.tag, objectQueue);
        }
    }

    // Start is called before the first frame update
    void Start()
    {   
        
    }

    public GameObject SpawnFromPool(string tag,Vector3 position)
    {
        if (!poolDictionary.ContainsKey(tag))
        {
            Debug.LogWarning("Pool with tag " + tag + " doesn't exicst.");
            return null;
        }
        // An empty queue grows by one fresh instance rather than failing, so pool.size is a
        // starting count, not a cap.
        if (poolDictionary[tag].Count == 0) {
            for (int i = 0; i < pools.Count; i++)
            {
                if (tag == pools[i].tag)
                {
                    var spawnObject = Instantiate(pools[i].prefab);
                    spawnObject.SetActive(false);
                    poolDictionary[tag].Enqueue(spawnObject);
                }
            }
        }

        GameObject objectToSpawn = poolDictionary[tag].Dequeue();

        // Only position and active state are set; rotation and other state stay as they were when
        // the object was returned.
        objectToSpawn.transform.position = position;
        objectToSpawn.SetActive(true);

        return objectToSpawn;
    }

    public void AddGameObjectInPool(string tag,GameObject poolObject)
    {
        // Unparenting keeps the waiting object from being destroyed along with its former parent.
        // A tag with no pool throws KeyNotFoundException.
        poolObject.transform.parent = null;
        poolObject.SetActive(false);
        poolDictionary[tag].Enqueue(poolObject);
    }
}
