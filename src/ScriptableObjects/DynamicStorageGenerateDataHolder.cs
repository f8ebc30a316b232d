/*
 * Builds storage generation data with a random value and a randomly chosen fill-ratio holder,
 * drawn fresh on each call, for callers that use the StorageGenerateDataHolder base type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ScriptableObjects
{
    [CreateAssetMenu(fileName = "DynamicStorageGenerateDataHolder", menuName = "Storage/DynamicStorageGenerateDataHolder")]
    public class DynamicStorageGenerateDataHolder : StorageGenerateDataHolder
    {
        [SerializeField] private List<StorageFillRatioHolder> storageFillRatioHolders = new List<StorageFillRatioHolder>();
        [SerializeField] private float minValue;
        [SerializeField] private float maxValue;
        
        internal override Storage.StorageGenerateData GetStorageGenerateData()
        {
            // The int overload of Random.Range excludes the max, and the floats are truncated
            // first. For example, min 100.7 and max 200 give 100 to 199. The holder list needs at
            // least one entry.
            var storageGenerateData = new Storage.StorageGenerateData()
            {
                storageValue = Random.Range((int)minValue, (int)maxValue),
                storageFillRatioHolder = storageFillRatioHolders[Random.Range(0, storageFillRatioHolders.Count)]
            };

            return storageGenerateData;
        }
    }
}
