/*
 * Forwards a storable object to the assigned StorageController, which removes it from save data.
 */
using UnityEngine;

namespace Storage
{
    public class SaveDataRemover : MonoBehaviour
    {
        /// <summary>
        /// Must be set in the Inspector, because RemoveFromSaveData calls it without a null check.
        /// </summary>
        [SerializeField] private StorageController storageController;

        public void RemoveFromSaveData(StorableObject storableObject)
        {
            storageController.RemoveFromSaveData(storableObject);
        }
    }

}
