/*
 * Describes how many objects of one rarity a storage should receive and manages the objects chosen
 * to fill it. A coroutine picks prefabs of that rarity at random and records each one as an entry
 * that starts unspawned and unstored. Later calls instantiate the pending entries of a given
 * storing priority on demand, and the storage reports whether each instance was stored. A failure
 * destroys the instance, lowers the count and by default blacklists the prefab. Clone makes a copy
 * with the same configuration and empty runtime state.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ScriptableObjects;
using UnityEngine;

namespace Storage
{
    [System.Serializable]
    public class StorageFillRatio
    {
        [SerializeField] private int requiredAmount;

        /// <summary>
        /// Planned entries, each tying a prefab to its data, to its spawned instance once one
        /// exists, and to whether it has been stored.
        /// </summary>
        private List<ObjectToStoreData> _objectToStoreDataContainer = new List<ObjectToStoreData>();
        /// <summary>
        /// Prefabs excluded from further picks after failing to be stored.
        /// </summary>
        private List<GameObject> _blacklistedPrefabs = new List<GameObject>();
        /// <summary>
        /// Number of picks counted so far against requiredAmount.
        /// </summary>
        private int _currentAmount;

        [SerializeField] private Rarity rarity;

        public int RequiredAmount => requiredAmount;
        
        /// <summary>
        /// Resets the runtime state by clearing the count, the planned entries and the blacklist.
        /// </summary>
        public void SetCostValues(float storageValue, float ratioRange, float lowerRatioRange)
        {
            
            _currentAmount = 0;
            _objectToStoreDataContainer.Clear();
            _blacklistedPrefabs.Clear();
        }

        /// <summary>
        /// With requiredAmount 3 and a count of 0, three calls return false, false, then true.
        /// </summary>
        public bool IncreaseCurrentAmount()
        {
            _currentAmount++;
            return _currentAmount >= requiredAmount;
        }

        public IEnumerator FindObjectsToStore(StorableObjectHolder storableObjectHolder, IEnumerable<GameObject> objectList, CoroutineFinishChecker finishChecker, StorageZone storageZone)
        {
            
            // When the requirement is already met, completion is still signalled before leaving.
            if (_currentAmount >= requiredAmount)
            {
                finishChecker.CoroutineFinished();
                yield break;
            }
                
            bool foundAllObjects = false;
            int whileCount = 0;
            // Deferred query filtered by rarity and blacklist; each ToList runs it again, so
            // prefabs blacklisted in the meantime drop out of a refill.
            IEnumerable<GameObject> objectsCanBeStored = objectList
                .Select(gameObject => new
                {
                    gameObject, storableObjectData = storableObjectHolder.GetStorableObjectData(gameObject, storageZone)
                })
                .Where(entry => rarity == entry.storableObjectData.itemData.rarity && !_blacklistedPrefabs.Contains(entry.gameObject))
                .Select(entry => entry.gameObject);
            List<GameObject> objects = objectsCanBeStored.ToList();
            while (!foundAllObjects)
            {
                bool foundObject = FindObjectForRatio(storableObjectHolder, objects, storageZone);
                
                // The count rises on every pass, found or not. With requiredAmount 3 and a count
                // of 1, the loop makes two passes unless it breaks first.
                foundAllObjects = IncreaseCurrentAmount();
                yield return null;


                // When nothing was found or the candidates ran out, the list is refilled from the
                // query; after more than 100 refills the loop stops early.
                if (foundObject == false || objects.Count == 0)
                {
                    whileCount++;
                    if (whileCount > 100) break;
                    objects = objectsCanBeStored.ToList();
                }
            }
            
            // Completion is signalled on both the normal path and the early-exit path.
            finishChecker.CoroutineFinished();
        }

        public bool FindObjectForRatio(StorableObjectHolder storableObjectHolder, List<GameObject> objectList,StorageZone storageZone)
        {
            // Sorting by random keys shuffles the candidates. OrderBy reads the whole list before
            // yielding, so removing the pick inside the loop is allowed, and the method returns
            // right after.
            foreach (GameObject gameObject in objectList
                         .OrderBy(x => UnityEngine.Random.Range(0, 1000000))
                         .OrderBy(x => UnityEngine.Random.Range(0, 1000000))
                         .OrderBy(x => UnityEngine.Random.Range(0, 1000000)))
            {
                StorableObjectData storableObjectData =
                    storableObjectHolder.GetStorableObjectData(gameObject, storageZone);
                if (_blacklistedPrefabs.Contains(gameObject))
                    continue;
                AddObjectToStore(gameObject, storableObjectData);
                // The pick leaves the working list so later passes over it do not choose it again.
                objectList.Remove(gameObject);
                return true;
            }

            // False when the list is empty or every entry is blacklisted.
            return false;
        }

        public void AddObjectToStore(GameObject prefab, StorableObjectData storableObjectData)
        {
            ObjectToStoreData objectToStoreData = new ObjectToStoreData()
            {
                prefab = prefab,
                storableObjectData = storableObjectData,
                stored = false
            };
            _objectToStoreDataContainer.Add(objectToStoreData);
        }

        public void ObjectStored(StorableObject storableObject)
        {
            // The object must already have an entry, because Find returns null otherwise and the
            // assignment throws.
            ObjectToStoreData objectToStoreData = _objectToStoreDataContainer.Find(x => x.storableObject == storableObject);
            objectToStoreData.stored = true;
        }

        public void ObjectCouldNotBeStored(StorableObject storableObject, bool blackListIt = true)
        {
            ObjectToStoreData objectToStoreData = _objectToStoreDataContainer.Find(x => x.storableObject == storableObject);
            objectToStoreData.stored = false;
            // The instance is destroyed and its entry removed; lowering the count lets a later
            // pick take its place.
            objectToStoreData.storableObject.DestroyObject();
            objectToStoreData.storableObject = null;
            _objectToStoreDataContainer.Remove(objectToStoreData);
            _currentAmount--;
            if(blackListIt) _blacklistedPrefabs.Add(objectToStoreData.prefab);
        }

        public List<StorableObject> GetStoredObjects()
        {
            return _objectToStoreDataContainer.Where(spawnedObjectData => spawnedObjectData.stored).Select(spawnedObjectData => spawnedObjectData.storableObject).ToList();
        }

        public List<StorableObject> GetStorableObjectsToStore(StoringPriority storingPriority, StorableObjectHolder storableObjectHolder)
        {
            List<StorableObject> storableObjects = new List<StorableObject>();
            foreach (ObjectToStoreData spawnedObjectData in _objectToStoreDataContainer)
            {
                if (spawnedObjectData.storableObjectData.StoringPriority != storingPriority)
                    continue;
                if (spawnedObjectData.stored)
                    continue;
                // Instances are created only when first requested, so entries of other priorities
                // stay unspawned.
                if (spawnedObjectData.storableObject == null)
                    InstantiateObjectToSpawn(spawnedObjectData, storableObjectHolder);
                storableObjects.Add(spawnedObjectData.storableObject);
            }
            return storableObjects;
        }

        public void InstantiateObjectToSpawn(ObjectToStoreData objectToStoreData, StorableObjectHolder storableObjectHolder)
        {
            StorableObject storableObject = storableObjectHolder.InstantiateObject(objectToStoreData.prefab);
            objectToStoreData.storableObject = storableObject;
            storableObject.Init(null, false);
        }

        public void ObjectStoredSuccessfully(StorableObject storableObject)
        {
            ObjectToStoreData objectToStoreData = _objectToStoreDataContainer.Find(x => x.storableObject == storableObject);
            objectToStoreData.stored = true;
        }

        public bool AllObjectsStored()
        {
            // Also true when there are no entries, since All returns true for an empty sequence.
            return _objectToStoreDataContainer.All(x => x.stored);
        }

        public float GetObjectValue(StorableObject storableObject)
        {
            ObjectToStoreData objectToStoreData = _objectToStoreDataContainer.Find(x => x.storableObject == storableObject);
            return objectToStoreData.storableObjectData.baseValue;
        }

        public StorageFillRatio Clone()
        {
            // Copies only the configured fields and gives the clone its own empty lists, so the
            // two never share runtime state.
            return new StorageFillRatio()
            {
                requiredAmount = requiredAmount,
                rarity = rarity,
                _currentAmount = 0,
                _objectToStoreDataContainer = new List<ObjectToStoreData>(),
                _blacklistedPrefabs = new List<GameObject>()
            };
        }
    }
}
