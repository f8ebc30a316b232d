/*
 * Tracks which cells of a storage's grid are occupied and places objects into them. Init builds
 * the cells from bounds and records the transform as a reference. Each object gets grid data,
 * cached per object, which AddObject uses to find a fitting cell at the object's current position
 * or anywhere, then occupies it and reports back to the storage. RemoveObject frees those cells
 * again, and the CanStore overloads test fit without occupying anything. When the container moves,
 * UpdateStorageGridPositions shifts every cell by the change in transform since the last
 * reference.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Storage
{
    public class GridController : MonoBehaviour
    {
        /// <summary>
        /// Grid cells built from the bounds; the same generation call sets _gridSize, which stays 1
        /// until Init.
        /// </summary>
        private List<Grid> _grids = new List<Grid>();
        private float _gridSize = 1;

        [SerializeField] private int horizontalGrids = 20;
        [SerializeField] private bool objectsCanBeStacked = false;

        private BoundsData _boundsData;
        
        /// <summary>
        /// One grid data entry per placed object, found by comparing its storableObject.
        /// </summary>
        private List<StorableObjectGridData> _storableObjectGridDatas = new List<StorableObjectGridData>();
        
        private StorableObject _triggeredObject;

        /// <summary>
        /// Transform at the last grid update; its difference from the current transform is what
        /// gets applied to the cells.
        /// </summary>
        private Vector3 _referencePosition;
        private Quaternion _referenceRotation;
        
        /// <summary>
        /// Must run before placement or fit checks, since they all read _grids and _gridSize.
        /// </summary>
        public void Init(BoundsData boundsData)
        {
            _boundsData = boundsData;
            _referencePosition = transform.position;
            _referenceRotation = transform.rotation;
            _grids = Helpers.GenerateGrids(_boundsData, horizontalGrids, out _gridSize);
        }

        public StorableObjectGridData GenerateDataForTheObject(StorableObject storableObject)
        {
            // Reuses existing data, so calling this twice for one object never adds a duplicate
            // entry.
            StorableObjectGridData gridData = _storableObjectGridDatas.FirstOrDefault(s => s.storableObject == storableObject);
            if (gridData != null)
            {
                return gridData;
            }

            gridData = Helpers.CreateStorableObjectGridData(storableObject, _gridSize);
            _storableObjectGridDatas.Add(gridData);
            return gridData;
        }

        public void AddObject(StorableObject storableObject, StorageBase storage, bool inPlace = false, bool placeRandomly = false)
        {
            StorableObjectGridData storableObjectGridData = GenerateDataForTheObject(storableObject);

            Grid grid = inPlace
                ? Helpers.ObjectStorableInCurrentPosition(_storableObjectGridDatas, _grids, storableObject, _gridSize)
                : Helpers.ObjectStorableAnywhere(_grids, storableObjectGridData, _gridSize, placeRandomly, objectsCanBeStacked);
            // If no fitting grid is found, the object is neither placed nor reported to the
            // storage, and its grid data is dropped.
            if (grid == null)
            {
                _storableObjectGridDatas.Remove(storableObjectGridData);
                return;
            }

            // Cells are occupied first, and only then is the storage notified with this
            // controller.
            Helpers.StoreObject(_grids, storableObjectGridData, grid, _gridSize, objectsCanBeStacked);
            storage.ObjectStored(storableObject, this);
        }

        public void RemoveObject(StorableObject storableObject)
        {
            StorableObjectGridData gridData = _storableObjectGridDatas.FirstOrDefault(s => s.storableObject == storableObject);
            // An object this controller never placed is logged as an error and left untouched.
            if (gridData == null)
            {
                Debug.LogError("Corresponded object is not stored");
                return;
            }
            // Frees the object's cells, drops its cached data and then clears its parent.
            Helpers.RemoveFromGrid(gridData , objectsCanBeStacked);
            _storableObjectGridDatas.Remove(gridData);
            storableObject.transform.parent = null;
        }

        public bool CanStore(StorableObject storableObject)
        {
            // Uses throwaway grid data, so nothing is cached for an object not stored.
            var storableObjectGridData = Helpers.CreateStorableObjectGridData(storableObject, _gridSize);
            
            return Helpers.ObjectStorableAnywhere(_grids, storableObjectGridData, _gridSize, false, objectsCanBeStacked) != null;
        }

        public bool CanStore(BoundsData boundsData)
        {
            var storableObjectGridData = Helpers.CreateStorableObjectGridData(boundsData, _gridSize);
            return Helpers.ObjectStorableAnywhere(_grids, storableObjectGridData, _gridSize, false, objectsCanBeStacked) != null;
        }

        /// <summary>
        /// Rebuilds the cells from the stored bounds and resets the reference position; the
        /// reference rotation and cached object data are left as they were.
        /// </summary>
        public void ClearGrid()
        {
            _referencePosition = transform.position;
            _grids = Helpers.GenerateGrids(_boundsData, horizontalGrids, out _gridSize);
        }

        public void IsObjectStorableInItsCurrentPosition(StorableObject storableObject)
        {
            _triggeredObject = storableObject;
            Helpers.ObjectStorableInCurrentPosition(_storableObjectGridDatas, _grids, storableObject, _gridSize);
        }

        public bool HasObject(StorableObject storableObject)
        {
            return _storableObjectGridDatas.Any(s => s.storableObject == storableObject);
        }

        public void UpdateObjectGridPositions(StorableObject storableObject)
        {
            StorableObjectGridData gridData = _storableObjectGridDatas.FirstOrDefault(s => s.storableObject == storableObject);
            // Does nothing for an object this controller does not hold.
            if (gridData == null) return;
            gridData.UpdateGridPositions();
        }

        public void UpdateStorageGridPositions()
        {
            // Each cell moves by the change from the reference transform to the current one. The
            // reference is updated only afterwards, so the next call applies only later movement;
            // updating it first would make the change zero.
            foreach (Grid grid in _grids)
            {
                grid.UpdatePosition(_referencePosition, transform.position,_referenceRotation, transform.rotation);
            }
            _referencePosition = transform.position;
            _referenceRotation = transform.rotation;
        }
    }
}
