/*
 * Base asset whose virtual getter returns a default StorageGenerateData until a derived asset
 * overrides it.
 */
using Storage;
using UnityEngine;

namespace ScriptableObjects
{
    public class StorageGenerateDataHolder : ScriptableObject
    {
        internal virtual StorageGenerateData GetStorageGenerateData()
        {
            return default(StorageGenerateData);
        }
    }
}
