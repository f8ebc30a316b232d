/*
 * Two records for saving and restoring placed objects. The save form keeps live references to the
 * object and its parent storage, while the load form carries the parent's prefab name and pose
 * instead.
 */
using System;
using UnityEngine;

namespace Storage
{
    [Serializable]
    public class StorableObjectSaveData
    {
        public Vector3 position;
        public Vector3 rotation;
        public string prefabName;
        public int parentStorageIndex;
        public BasicStorage parentStorage;
        public StorableObject storableObject;
    }
    
    public class StorableObjectLoadData
    {
        public Vector3 position;
        public Vector3 rotation;
        public string prefabName;
        public int parentStorageIndex;
        public string parentPrefabName = "";
        public Vector3 parentPosition;
        public Vector3 parentRotation;
        public StorableObject storableObject;
    }
}
