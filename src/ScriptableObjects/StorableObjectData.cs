/*
 * Asset with per-item storage settings: a read-only storing priority, plus public base value,
 * bounds data and item data fields.
 */
using Managers;
using Storage;
using UnityEngine;

namespace ScriptableObjects
{
    [CreateAssetMenu(fileName = "StorableObjectData", menuName = "Storage/StorableObjectData")]
    public class StorableObjectData : ScriptableObject
    {
        [SerializeField] private StoringPriority storingPriority;

        public StoringPriority StoringPriority => storingPriority;
        public float baseValue;
        public BoundsData boundsData;
        public Item itemData;
    }
}
