using System.Collections.Generic;

using UnityEngine;

namespace Storage
{
    [RequireComponent(typeof(GridController))]
    public class StorageBase : MonoBehaviour
    {
        internal GridController _gridController;

        internal List<StorableObject> _storedObjects = new();

        /// <summary>
        /// Called lazily from Store when the controller is not yet cached.
        /// </summary>
        internal virtual void Init()
        {
            _gridController = GetComponent<GridController>();
        }

        /// <summary>
        /// Checks if the given object can be stored in the container and if it can stores it.
        /// </summary>
        /// <param name="storableObject">Object to be stored.</param>
        /// <param name="preserveCurrentPos">If true tries to store object in its current position.</param>
        /// <param name="placeRandomly">If preserveCurrentPos false and this is true object will be stored in a random grid.</param>
        /// <returns>True (sucess) when the object has been stored, fail otherwise.</returns>
        internal virtual bool Store(StorableObject storableObject, bool preserveCurrentPos = false, bool placeRandomly = false)
        {
            // Don't store if it's been already stored.
            if (storableObject.ObjectStored) return false;
            // Don't store the object stored in this container.
            if (_storedObjects.Contains(storableObject)) return false;

            // Unity's bool conversion also treats a destroyed component as missing.
            if (!_gridController)
            {
                Init();
            }

            // Updats grid positon again because grids could be close to outer when the inventory is open.
            _gridController.UpdateStorageGridPositions();

            // Check if there is grid for given object in this container if there is then store it
            if (_gridController.CanStore(storableObject))
            {
                // AddObject is expected to call back into ObjectStored, which adds the object to
                // _storedObjects.
                _gridController.AddObject(storableObject, this, preserveCurrentPos, placeRandomly);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Removes object from container.
        /// </summary>
        /// <param name="storableObject">Object to be removed.</param>
        internal virtual void Remove(StorableObject storableObject)
        {
            _gridController.RemoveObject(storableObject);
            _storedObjects.Remove(storableObject);
        }

        /// <summary>
        /// Adds storableObject to container's stored objects list.
        /// </summary>
        /// <param name="storableObject"></param>
        internal virtual void ObjectStored(StorableObject storableObject, GridController gridController)
        {
            _storedObjects.Add(storableObject);

            // Passes Remove as a callback so the object can take itself out of this container
            // later.
            storableObject.StoreObject(Remove, gridController);
        }

        /// <summary>
        /// Resets all grids in the gridcontroler.
        /// </summary>
        internal virtual void ResetGrids()
        {
            // Clears grid state only; _storedObjects is left unchanged.
            _gridController.ClearGrid();
        }

        internal bool IsEmpty()
        {
            return _storedObjects.Count == 0;
        }
    }
}
