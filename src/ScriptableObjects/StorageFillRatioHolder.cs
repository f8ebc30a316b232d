/*
 * An asset that sets how a storage is filled: a list of fill ratios, inclusive ranges for the
 * counts of cardboard boxes and junk objects, and a flag for whether a car may appear.
 */
using System.Collections.Generic;
using Storage;
using UnityEngine;

namespace ScriptableObjects
{
    [CreateAssetMenu(fileName = "StorageFillRatioHolder", menuName = "Storage/StorageFillRatioHolder", order = 0)]
    public class StorageFillRatioHolder : ScriptableObject
    {
        [SerializeField] private List<StorageFillRatio> storageFillRatios = new List<StorageFillRatio>();

        [SerializeField] private int minCardBoardBoxCount;
        [SerializeField] private int maxCardBoardBoxCount;

        [SerializeField] private int minJunkObjectCount;
        [SerializeField] private int maxJunkObjectCount;
        
        public bool mayContainCar;

        /// <summary>
        /// The integer Random.Range excludes its maximum, hence the +1: min 2 and max 4 give 2, 3
        /// or 4. Each read rolls again.
        /// </summary>
        public int CardBoardBoxCount => Random.Range(minCardBoardBoxCount, maxCardBoardBoxCount + 1);
        public int JunkObjectCount => Random.Range(minJunkObjectCount, maxJunkObjectCount + 1);
        
        /// <summary>
        /// Returns clones so callers can change the ratios without changing the asset.
        /// </summary>
        public List<StorageFillRatio> GetStorageFillRatios()
        {
            List<StorageFillRatio> newStorageFillRatios = new List<StorageFillRatio>();
            foreach (var storageFillRatio in storageFillRatios)
            {
                var newStorageFillRatio = storageFillRatio.Clone();
                newStorageFillRatios.Add(newStorageFillRatio);
            }

            return newStorageFillRatios;
        } 
    }
}
