/*
 * Scene component that pairs a preset's storable objects with a mesh whose bounds become
 * BoundsData through Helpers.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Storage
{
    public class StoragePreset : MonoBehaviour
    {
        [SerializeField] private MeshRenderer boundsMesh;

        [SerializeField] private List<StorableObject> storableObjects = new List<StorableObject>();

        public List<StorableObject> GetStorableObjects()
        {
            // Returns the serialized list itself, so edits by a caller change the preset.
            return storableObjects;
        }

        public BoundsData GetBoundsData()
        {
            return Helpers.GetBoundsData(boundsMesh);
        }
    }
}
