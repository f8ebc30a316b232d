/*
 * A catalogue asset of prefab lists (general, four zones, cardboard boxes, junk, cars and one
 * car-junk prefab) with data lists that pair with them by index. Each list getter returns a copy
 * made with ToList, so callers can change it without changing the asset. Other methods pick random
 * prefabs, find a prefab by name across several lists, look up the data paired with a prefab, and
 * refresh bounds data by spawning prefabs briefly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ScriptableObjects
{
    [CreateAssetMenu(fileName = "StorableObjectHolder", menuName = "Storage/StorableObjectHolder", order = 0)]
    public class StorableObjectHolder : ScriptableObject
    {
        [SerializeField] private List<GameObject> zone1Objects = new List<GameObject>();
        [SerializeField] private List<GameObject> zone2Objects = new List<GameObject>();
        [SerializeField] private List<GameObject> zone3Objects = new List<GameObject>();
        [SerializeField] private List<GameObject> zone4Objects = new List<GameObject>();
        [SerializeField] private List<GameObject> storableObjects = new List<GameObject>();
        [SerializeField] private List<GameObject> cardBoardBoxes = new List<GameObject>();
        [SerializeField] private List<GameObject> junkObjects = new List<GameObject>();
        [SerializeField] private List<GameObject> cars = new List<GameObject>();
        [SerializeField] private GameObject carJunk;

        /// <summary>
        /// Entry i of each data container describes entry i of the prefab list with the same
        /// prefix, so both lists must keep the same order and length.
        /// </summary>
        [SerializeField] private List<StorableObjectData> storableObjectDataContainer = new List<StorableObjectData>();
        [SerializeField] private List<StorableObjectData> zone1ObjectDataContainer = new List<StorableObjectData>();
        [SerializeField] private List<StorableObjectData> zone2ObjectDataContainer = new List<StorableObjectData>();
        [SerializeField] private List<StorableObjectData> zone3ObjectDataContainer = new List<StorableObjectData>();
        [SerializeField] private List<StorableObjectData> zone4ObjectDataContainer = new List<StorableObjectData>();
        [SerializeField] private List<StorableObjectData> cardBoardBoxDataContainer = new List<StorableObjectData>();
        [SerializeField] private List<StorableObjectData> junkObjectDataContainer = new List<StorableObjectData>();

        public List<GameObject> GetAllStorableObjects()
        {
            return storableObjects.ToList();
        }

        /// <summary>
        /// The switch has no default arm, so StorageZone.None or any other value throws
        /// SwitchExpressionException.
        /// </summary>
        public List<GameObject> GetObjectsForZone(StorageZone storageZone)
        {
            return storageZone switch
            {
                StorageZone.First => zone1Objects.ToList(),
                StorageZone.Second => zone2Objects.ToList(),
                StorageZone.Third => zone3Objects.ToList(),
                StorageZone.Fourth => zone4Objects.ToList()
            };
        }
        
        public List<GameObject> GetJunkObjects() => junkObjects.ToList();

        public List<GameObject> GetAllBoxes() => cardBoardBoxes.ToList();

        public List<GameObject> GetCars()
        {
            return cars.ToList();
        }

        public GameObject GetCarJunk()
        {
            return carJunk;
        }
        
        /// <summary>
        /// Finds the data by the prefab's index in the matching list. IndexOf compares references,
        /// so a spawned instance or a prefab from another list gives -1 and the indexer throws.
        /// </summary>
        public StorableObjectData GetStorableObjectData( GameObject go, StorageZone storageZone = StorageZone.None)
        {
            if (storageZone == StorageZone.None)
            {
                return storableObjectDataContainer[storableObjects.IndexOf(go)];
            }

            return storageZone switch
            {
                StorageZone.First => zone1ObjectDataContainer[zone1Objects.IndexOf(go)],
                StorageZone.Second => zone2ObjectDataContainer[zone2Objects.IndexOf(go)],
                StorageZone.Third => zone3ObjectDataContainer[zone3Objects.IndexOf(go)],
                StorageZone.Fourth => zone4ObjectDataContainer[zone4Objects.IndexOf(go)]
            };
            
        }

        /// <summary>
        /// -1 picks at random; the integer Random.Range excludes its upper bound, so the index runs
        /// from 0 to Count - 1. An empty list makes Range return 0 and the indexer throw.
        /// </summary>
        public GameObject GetStorableObject(int ind = -1)
        {
            var id = ind == -1 ? UnityEngine.Random.Range(0, storableObjects.Count) : ind;
            return storableObjects[id];
        }
        
        /// <summary>
        /// Lists are searched in a fixed order and the first name match wins, so a general prefab
        /// hides a zone, box or junk prefab with the same name. Cars and car junk are not searched.
        /// </summary>
        public GameObject GetSpecificStorableObject(string prefabName)
        {
            var go = storableObjects.FirstOrDefault(x => x.name == prefabName);
            if (go != null)
            {
                return go;
            }
            
            go = zone1Objects.FirstOrDefault(x => x.name == prefabName);
            if (go != null)
            {
                return go;
            }
            
            go = zone2Objects.FirstOrDefault(x => x.name == prefabName);
            if (go != null)
            {
                return go;
            }
            
            go = zone3Objects.FirstOrDefault(x => x.name == prefabName);
            if (go != null)
            {
                return go;
            }
            
            go = zone4Objects.FirstOrDefault(x => x.name == prefabName);
            if (go != null)
            {
                return go;
            }
            
            go = cardBoardBoxes.FirstOrDefault(x => x.name == prefabName);
            if (go != null)
            {
                return go;
            }
            
            go = junkObjects.FirstOrDefault(x => x.name == prefabName);
            if (go != null)
            {
                return go;
            }

            Debug.LogError("No storable object with name: "+ prefabName);
            return null;
        }

        public GameObject GetCardBoardBox()
        {
            var id = UnityEngine.Random.Range(0, cardBoardBoxes.Count);
            return cardBoardBoxes[id];
        }
        
        public GameObject GetJunkObject()
        {
            var id = UnityEngine.Random.Range(0, junkObjects.Count);
            return junkObjects[id];
        }

        /// <summary>
        /// Each prefab is spawned so its component can measure itself, then destroyed; Destroy
        /// takes effect at the end of the frame. Only the general and cardboard box prefabs are
        /// refreshed.
        /// </summary>
        public void UpdateDatas()
        {
            foreach (var prefab in storableObjects)
            {
                var go = Instantiate(prefab);
                go.GetComponent<StorableObject>().UpdateBoundsData();
                Destroy(go);
            }
            
            foreach (var prefab in cardBoardBoxes)
            {
                var go = Instantiate(prefab);
                go.GetComponent<StorableObject>().UpdateBoundsData();
                Destroy(go);
            }
        }
        
        /// <summary>
        /// Returns null when the prefab has no StorableObject component.
        /// </summary>
        public StorableObject InstantiateObject(GameObject prefab)
        {
            var go = Instantiate(prefab);
            return go.GetComponent<StorableObject>();
        }
    }
}
