using ScriptableObjects;

namespace Storage
{
    /// <summary>
    /// What a StorageGenerateDataHolder yields for one storage: its value (the building price,
    /// the most the storage may hold) and the fill-ratio holder that decides its contents.
    /// </summary>
    public struct StorageGenerateData
    {
        public int storageValue;
        public StorageFillRatioHolder storageFillRatioHolder;
    }
}
