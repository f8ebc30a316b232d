/*
 * A serializable record that pairs a prefab with its StorableObject and data, plus a stored flag
 * that starts false.
 */
using Managers;
using ScriptableObjects;
using System;
using UnityEngine;

namespace Storage
{
    [Serializable]
    public class ObjectToStoreData
    {
        public GameObject prefab;
        public StorableObject storableObject;
        public StorableObjectData storableObjectData;
        public bool stored = false;
    }
}
