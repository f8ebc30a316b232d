/*
 * Supplies the same storage value and fill-ratio holder on every call, as the fixed counterpart to
 * the randomized generator.
 */
using UnityEngine;

namespace ScriptableObjects
{
    [CreateAssetMenu(fileName = "FixedStorageGenerateDataHolder", menuName = "Storage/FixedStorageGenerateDataHolder")]
    public class FixedStorageGenerateDataHolder : StorageGenerateDataHolder
    {
        [SerializeField] private StorageFillRatioHolder storageFillRatioHolder;
        [SerializeField] private float value;
        
        internal override Storage.StorageGenerateData GetStorageGenerateData()
        {
            // The float value is cast to int, which drops the fraction, so 99.9 becomes 99.
            var storageGenerateData = new Storage.StorageGenerateData()
            {
                storageValue = (int)value,
                storageFillRatioHolder = storageFillRatioHolder,
            };
            
            return storageGenerateData;
        }
    }
}
