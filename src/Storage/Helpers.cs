using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace Storage
{
    /// <summary>
    /// Static grid math and save-string helpers shared by the storage containers; the SAVE_
    /// constants define the text format that GetStorageSaveData writes and GetLoadDatas parses.
    /// </summary>
    public static class Helpers
    {
        /// <summary>
        /// Appended after a final SAVE_ID_SEPARATOR, so a save splits on that separator into index,
        /// object list and version.
        /// </summary>
        public const string SAVE_VERSION = "version1";
        public const string SAVE_ID_SEPARATOR = "*id*";
        public const string SAVE_OBJECT_SEPARATOR = "**__**";
        public const string SAVE_OBJECT_DATA_SEPARATOR = "*_*";
        public const string SAVE_VECTOR3_SEPARATOR = "*v*";

        public static BoundsData GetBoundsData(Renderer renderer)
        {
            // Uses world-space axis-aligned bounds, so a rotated object is measured by its
            // enclosing box, not its own extents.
            var bounds = renderer.bounds;
            var center = bounds.center;
            var size = bounds.size;

            // All four corners sit on the bottom face; "left/right" varies z and "back/front"
            // varies x.
            var backRight = center + new Vector3(-size.x / 2, -size.y / 2, size.z / 2);
            var frontRight = center + new Vector3(size.x / 2, -size.y / 2, size.z / 2);

            var backLeft = center + new Vector3(-size.x / 2, -size.y / 2, -size.z / 2);
            var frontLeft = center + new Vector3(size.x / 2, -size.y / 2, -size.z / 2);

            var height = size.y;

            return new BoundsData(backLeft, backRight, frontLeft, frontRight, height);
        }

        public static Grid GetClosestGrid(List<Grid> grids, Vector3 position, float gridSize)
        {
            Grid closestGrid = null;
            float closestDistance = float.MaxValue;
            foreach (var grid in grids)
            {
                var distance = grid.GetPosition() - position;
                var power = Mathf.Pow(distance.x, 2) + Mathf.Pow(distance.y, 2) + Mathf.Pow(distance.z, 2);
                // Only grids whose centre lies within half a cell of the position count, and
                // occupied ones are skipped, so null means no free cell under that point.
                if (power < closestDistance && power < Mathf.Pow(gridSize / 2, 2))
                {
                    if (!grid.isOccupied)
                    {
                        closestDistance = power;
                        closestGrid = grid;
                    }
                }
            }

            return closestGrid;
        }

        /// <summary>
        /// Creates a data object that consists of the positions that are closest to the storable objects grid bounds.
        /// </summary>
        /// <param name="storableObject">Storable object that will be used.</param>
        /// <param name="gridSize">Unity world space grid size. Length of one side of a grid cube.</param>
        /// <returns></returns>
        public static StorableObjectGridData CreateStorableObjectGridData(StorableObject storableObject, float gridSize)
        {
            var data = new StorableObjectGridData();
            data.storableObject = storableObject;
            var boundsData = storableObject.GetBoundsData();

            var widthFloat = Vector3.Distance(boundsData.BackLeft, boundsData.BackRight);
            var heightFloat = Vector3.Distance(boundsData.BackLeft, boundsData.FrontLeft);

            // Rounds up so a partial cell still claims a whole cell; e.g. width 1.3 with gridSize
            // 0.5 gives 3 cells and an offset of 0.2.
            var width = Mathf.CeilToInt(widthFloat / gridSize);
            var height = Mathf.CeilToInt(heightFloat / gridSize);

            var widthOffset = width * gridSize - widthFloat;
            var heightOffset = height * gridSize - heightFloat;

            var anchor = boundsData.BackLeft;
            // Shifts the anchor back by half the spare space on each axis so the cell block is
            // centred on the object.
            anchor.x -= heightOffset / 2;
            anchor.z -= widthOffset / 2;

            var xAxis = anchor.x + gridSize / 2;
            var zAxis = anchor.z + gridSize / 2;

            var gridPositions = new List<Vector3>();

            var position = boundsData.BottomCenter;
            position.y = boundsData.BackLeft.y;

            // Outer loop steps along x (height), inner along z (width), so gridPositions[0] is the
            // back-left cell and the list is row-major in x.
            for (int i = 0; i < height; i++)
            {
                zAxis = anchor.z + gridSize / 2;
                for (int j = 0; j < width; j++)
                {
                    var newGridPosition = new Vector3(xAxis, boundsData.BackLeft.y, zAxis);
                    gridPositions.Add(newGridPosition);
                    zAxis += gridSize;
                }
                xAxis += gridSize;
            }

            data.gridPositions = gridPositions;

            // Object's pivot relative to its first cell, kept so the object can be repositioned
            // from an anchor grid later.
            data.firstGridOffset = storableObject.transform.position - gridPositions[0];
            data.boundsData = boundsData;

            return data;
        }

        /// <summary>
        /// Creates a data object that consists of the positions that are closest to the storable objects grid bounds.
        /// </summary>
        /// <param name="boundsData">Object to be used as object bounds.</param>
        /// <param name="gridSize">Unity world space grid size. Length of one side of a grid cube.</param>
        /// <returns></returns>
        public static StorableObjectGridData CreateStorableObjectGridData(BoundsData boundsData, float gridSize)
        {
            // Same layout as the overload above but without a storableObject or firstGridOffset,
            // for sizing from raw bounds.
            var data = new StorableObjectGridData();

            var widthFloat = Vector3.Distance(boundsData.BackLeft, boundsData.BackRight);
            var heightFloat = Vector3.Distance(boundsData.BackLeft, boundsData.FrontLeft);

            var width = Mathf.CeilToInt(widthFloat / gridSize);
            var height = Mathf.CeilToInt(heightFloat / gridSize);

            var widthOffset = width * gridSize - widthFloat;
            var heightOffset = height * gridSize - heightFloat;

            var anchor = boundsData.BackLeft;
            anchor.x -= heightOffset / 2;
            anchor.z -= widthOffset / 2;

            var xAxis = anchor.x + gridSize / 2;
            var zAxis = anchor.z + gridSize / 2;

            var gridPositions = new List<Vector3>();

            var position = boundsData.BottomCenter;
            position.y = boundsData.BackLeft.y;

            for (int i = 0; i < height; i++)
            {
                zAxis = anchor.z + gridSize / 2;
                for (int j = 0; j < width; j++)
                {
                    var newGridPosition = new Vector3(xAxis, boundsData.BackLeft.y, zAxis);
                    gridPositions.Add(newGridPosition);
                    zAxis += gridSize;
                }
                xAxis += gridSize;
            }

            data.gridPositions = gridPositions;
            data.boundsData = boundsData;

            return data;
        }


        /// <summary>
        /// Checks if an object can be stored anywhere if it can it returns that grid.
        /// </summary>
        /// <param name="grids">Grids of the container the object is checked for.</param>
        /// <param name="gridData">Object's grid data created with Helpers.CreateStorableObjectGridData(...)</param>
        /// <param name="gridSize">Size of the grid cube.</param>
        /// <param name="random">If true first grids are chosen randomly.</param>
        /// <returns>If the object could be stored returns grid closest to the object's most left down grid object probably. Otherwise does not return anything.</returns>
        public static Grid ObjectStorableAnywhere(List<Grid> grids, StorableObjectGridData gridData, float gridSize, bool random = false, bool objectIsStackable = false)
        {
            // Deferred query: with random set, each enumeration reorders again, so First() below
            // and the foreach may see different orders.
            var newGrids = grids.Where(g => !g.isOccupied);

            if (random)
            {
                newGrids = newGrids.OrderBy(g => Random.Range(0, 100));
            }

            if (!objectIsStackable)
            {
                // For non-stackable objects the height check uses only the first free grid, as all
                // grids share the container height in that mode.
                if (newGrids.Count() == 0 || !newGrids.First().HeightWithinBounds(gridData.boundsData.Height))
                {
                    return null;
                }
            }

            foreach (Grid grid in newGrids)
            {
                // When we want to store an object we check if there any other object in grid positions relative to given grid.
                var posibleToStore = true;

                var storable = true;

                if (objectIsStackable)
                {
                    var height = gridData.boundsData.Height;
                    storable = grid.HeightWithinBounds(height);
                }

                if (storable)
                {
                    gridData.UpdateGridPositionsRelevantToAnchorGrid(grid);
                    foreach (var position in gridData.gridPositions)
                    {
                        // Any cell of the footprint with no free grid within half a cell rules out
                        // this anchor.
                        if (GetClosestGrid(grids, position, gridSize) == null)
                        {
                            posibleToStore = false;
                            break;
                        }
                    }

                    if (posibleToStore)
                    {
                        return grid;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Checks if a grid object can be stored in its previous position.
        /// </summary>
        /// <param name="grids">Grids of the container the object is checked for.</param>
        /// <param name="storableObject">Object to be checked.</param>
        /// <param name="gridSize">Size of the grid cube.</param>
        /// <returns>If the object could be previous position returns grid closest to the object's most left down grid object. Otherwise does not return anything.</returns>
        public static Grid ObjectStorableInCurrentPosition(List<StorableObjectGridData> storableObjectGridDatas, List<Grid> grids, StorableObject storableObject, float gridSize)
        {
            // Find the object's grid data.
            var gridData = storableObjectGridDatas.FirstOrDefault(s => s.storableObject == storableObject);

            if (gridData == null)
            {
                return null;
            }

            // Update grid positions to match the object's current position.
            gridData.UpdateGridPositions();

            // Check each position if the closest grid belongs to an occupited or not
            var posibleToStore = true;
            var checkedGrids = new List<Grid>();
            // Assumes grids is non-empty and all grids share the first grid's height.
            var floorGridHeight = grids[0].GetPosition().y;

            foreach (var position in gridData.gridPositions)
            {
                var tempPosition = position;

                // The floor height may be not perfect so we use floor grids' height.
                tempPosition.y = floorGridHeight;
                var grid = GetClosestGrid(grids, tempPosition, gridSize);

                // Two footprint cells mapping to one grid means the footprint does not line up
                // with the grid, so the position is rejected; a null grid also lands here the
                // second time.
                if (checkedGrids.Contains(grid))
                {
                    // To prevent storing an object in another grid.
                    posibleToStore = false;
                    break;
                }
                else
                {
                    checkedGrids.Add(grid);
                }

                if (grid == null)
                {
                    posibleToStore = false;
                    break;
                }
            }

            if (posibleToStore)
            {
                // We return the grid closest to grid data's first grid.
                var position = gridData.gridPositions[0];

                // The floor height may be not perfect so we use floor grids' height.
                position.y = floorGridHeight;

                var grid = GetClosestGrid(grids, position, gridSize);
                // Colour feedback: green when the current position fits, red otherwise.
                storableObject.GreenColor();

                return grid;
            }

            storableObject.RedColor();
            return null;
        }

        /// <summary>
        /// // Create grids that are positionated according to bounds data.
        /// </summary>
        /// <param name="boundsData">Bounds object that has the sizes given grids will be positioned.</param>
        /// <param name="horizontalGrids">The X axes count of grids. Z axes size is calculated based on this.</param>
        /// <param name="gridSize">The side length of grids.</param>
        /// <returns>Iventory grids list.</returns>
        public static List<Grid> GenerateGrids(BoundsData boundsData, int horizontalGrids, out float gridSize)
        {
            var returnValue = new List<Grid>();

            var widthFloat = Vector3.Distance(boundsData.BackLeft, boundsData.BackRight);
            var heightFloat = Vector3.Distance(boundsData.BackLeft, boundsData.FrontLeft);

            // Cell size comes from the width split into horizontalGrids; the other axis gets as
            // many cells as fit.
            gridSize = widthFloat / horizontalGrids;

            var xAxis = boundsData.BackLeft.x + gridSize / 2;
            var zAxis = boundsData.BackLeft.z + gridSize / 2;

            // Create grids; a last row that fits exactly is kept despite float error.
            for (; xAxis < boundsData.FrontLeft.x - gridSize / 2 + gridSize / 100; xAxis += gridSize)
            {
                zAxis = boundsData.BackLeft.z + gridSize / 2;
                for (; zAxis < boundsData.FrontRight.z; zAxis += gridSize)
                {
                    var newGrid = new Grid(new Vector3(xAxis, boundsData.BackLeft.y, zAxis), boundsData.Height);
                    returnValue.Add(newGrid);
                }
            }
            return returnValue;
        }

        public static void StoreObject(List<Grid> grids, StorableObjectGridData storableObjectGridData, Grid anchorGrid, float gridSize, bool objectsCanBeStacked = false)
        {
            storableObjectGridData.UpdateGridPositionsRelevantToAnchorGrid(anchorGrid);
            storableObjectGridData.UpdateGameObjectPosition();

            var height = storableObjectGridData.storableObject.GetBoundsData().Height;

            foreach (var position in storableObjectGridData.gridPositions)
            {
                var grid = GetClosestGrid(grids, position, gridSize);

                // Stackable mode tracks filled height per grid instead of an occupied flag;
                // RemoveFromGrid must be called with the same flag.
                if (objectsCanBeStacked)
                {
                    grid.IncreaseHeight(height);
                }
                else
                {
                    grid.isOccupied = true;
                }

                // Recorded so RemoveFromGrid frees exactly these grids even if the object has
                // moved.
                storableObjectGridData.occupiedGrids.Add(grid);
            }
        }

        public static void RemoveFromGrid(StorableObjectGridData storableObjectGridData, bool objectsCanBeStacked = false)
        {
            // Height is read again from current bounds, so it must match the value added in
            // StoreObject for the grid to return to its prior height.
            var height = storableObjectGridData.storableObject.GetBoundsData().Height;

            foreach (var grid in storableObjectGridData.occupiedGrids)
            {
                if (objectsCanBeStacked)
                {
                    grid.DecreaseHeight(height);
                }
                else
                {
                    grid.isOccupied = false;
                }
            }

            // Cleared before RemoveObject so the data holds no stale grids afterwards.
            storableObjectGridData.occupiedGrids.Clear();

            storableObjectGridData.RemoveObject();
        }
        public static string GetARandomName()
        {
            string[] names =
            {
                "Ahmet",
                "Hakkı",
                "Hüseyin",
                "Abdülkadir",
                "Hüsnü",
                "Cemile",
                "Oğuzhan",
                "Mehmet",
                "Ali",
                "Veli",
                "Ayşe",
                "Fatma",
                "Zeynep",
                "Emine",
                "Hatice",
                "Mustafa"
            };

            // Random.Range with ints excludes the max, so every index 0..Length-1 is possible.
            return names[Random.Range(0, names.Length)];
        }

        public static string GetStorageSaveData(int storageIndex, List<StorableObjectSaveData> storableObjectSaveDatas)
        {
            // Format: index*id*obj**__**obj...*id*version; each obj is name*_*pos*_*rot with an
            // optional *_*parentName*_*parentPos*_*parentIndex.
            var returnValue = storageIndex.ToString() + SAVE_ID_SEPARATOR;

            foreach (var storableObjectSaveData in storableObjectSaveDatas)
            {
                returnValue += storableObjectSaveData.prefabName + SAVE_OBJECT_DATA_SEPARATOR;
                // Floats use the current culture's ToString, and GetLoadDatas parses with the
                // current culture too, so both must run under the same culture.
                returnValue += storableObjectSaveData.position.x.ToString() + SAVE_VECTOR3_SEPARATOR;
                returnValue += storableObjectSaveData.position.y.ToString() + SAVE_VECTOR3_SEPARATOR;
                returnValue += storableObjectSaveData.position.z.ToString();

                returnValue += SAVE_OBJECT_DATA_SEPARATOR;

                returnValue += storableObjectSaveData.rotation.x.ToString() + SAVE_VECTOR3_SEPARATOR;
                returnValue += storableObjectSaveData.rotation.y.ToString() + SAVE_VECTOR3_SEPARATOR;
                returnValue += storableObjectSaveData.rotation.z.ToString();

                if (storableObjectSaveData.parentStorageIndex != -1)
                {
                    returnValue += SAVE_OBJECT_DATA_SEPARATOR;

                    // Finds the saved entry whose object owns this parent container; the format
                    // assumes the parent is in the same list.
                    var parent = storableObjectSaveDatas.FirstOrDefault(s => s.storableObject.HasThatContainer(storableObjectSaveData.parentStorage));

                    returnValue += parent.prefabName + SAVE_OBJECT_DATA_SEPARATOR;
                    returnValue += parent.position.x.ToString() + SAVE_VECTOR3_SEPARATOR;
                    returnValue += parent.position.y.ToString() + SAVE_VECTOR3_SEPARATOR;
                    returnValue += parent.position.z.ToString();

                    returnValue += SAVE_OBJECT_DATA_SEPARATOR;
                    returnValue += storableObjectSaveData.parentStorageIndex.ToString();
                }

                // IndexOf gives the first match, so the separator logic relies on each entry
                // appearing once.
                if (storableObjectSaveDatas.IndexOf(storableObjectSaveData) != storableObjectSaveDatas.Count - 1)
                {
                    returnValue += SAVE_OBJECT_SEPARATOR;
                }
            }

            returnValue += SAVE_ID_SEPARATOR + SAVE_VERSION;

            return returnValue;
        }

        public static List<StorableObjectLoadData> GetLoadDatas(string saveData)
        {
            var returnValue = new List<StorableObjectLoadData>();

            // Index 1 is the object list; an empty list yields an empty string here and returns no
            // entries.
            var parts = saveData.Split(SAVE_ID_SEPARATOR);

            var id = int.Parse(parts[0]);

            if (string.IsNullOrEmpty(parts[1]))
            {
                return returnValue;
            }

            var datas = parts[1].Split(SAVE_OBJECT_SEPARATOR);

            foreach (var objectSaveData in datas)
            {
                var loadData = new StorableObjectLoadData();

                var data = objectSaveData.Split(SAVE_OBJECT_DATA_SEPARATOR);

                // Unity appends "(Clone)" to instantiated object names; it is stripped so the name
                // matches the prefab.
                if (data[0].Contains("(Clone)"))
                {
                    data[0] = data[0].Replace("(Clone)", "");
                }

                loadData.prefabName = data[0];

                var dataPosition = data[1].Split(SAVE_VECTOR3_SEPARATOR);

                loadData.position = new Vector3(float.Parse(dataPosition[0]), float.Parse(dataPosition[1]), float.Parse(dataPosition[2]));

                var dataRotation = data[2].Split(SAVE_VECTOR3_SEPARATOR);

                loadData.rotation = new Vector3(float.Parse(dataRotation[0]), float.Parse(dataRotation[1]), float.Parse(dataRotation[2]));

                if (data.Length > 3)
                {
                    if (data[3].Contains("(Clone)"))
                    {
                        data[3] = data[3].Replace("(Clone)", "");
                    }

                    loadData.parentPrefabName = data[3];

                    var dataParentPosition = data[4].Split(SAVE_VECTOR3_SEPARATOR);

                    loadData.parentPosition = new Vector3(float.Parse(dataParentPosition[0]), float.Parse(dataParentPosition[1]), float.Parse(dataParentPosition[2]));

                    // A saved parent index of -1 is read as 0.
                    var index = int.Parse(data[5]) == -1 ? 0 : int.Parse(data[5]);
                    loadData.parentStorageIndex = index;
                }
                else
                {
                    // -1 and an empty name mark an object with no parent container.
                    loadData.parentStorageIndex = -1;
                    loadData.parentPrefabName = "";
                }

                returnValue.Add(loadData);
            }

            return returnValue;
        }

        public static int GetStorageIdFromSave(string saveData)
        {
            return int.Parse(saveData.Split(SAVE_ID_SEPARATOR)[0]);
        }
    }
}
