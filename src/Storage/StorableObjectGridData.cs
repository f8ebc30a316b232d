/*
 * Ties a placed object to the grid positions it covers. The positions can follow the object or
 * snap to an anchor cell, and the object can be moved back onto its first position plus
 * firstGridOffset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Storage
{
    [Serializable]
    public class StorableObjectGridData
    {
        public StorableObject storableObject;
        public Vector3 firstGridOffset;
        public BoundsData boundsData;
        public List<Vector3> gridPositions = new List<Vector3>();
        public List<Grid> occupiedGrids = new List<Grid>();

        public void UpdateGameObjectPosition()
        {
            // Without positions, the object stays where it is.
            if(gridPositions.Count == 0)
                return;
            storableObject.transform.position = firstGridOffset + gridPositions[0];
        }
        
        public void RemoveObject()
        {
            storableObject.RemoveObject();
        }

        public void UpdateGridPositions()
        {
            // Needs at least one position. Every position shifts by how far the object has moved
            // from its first position plus the offset.
            var offset = storableObject.transform.position - firstGridOffset - gridPositions[0];
            for (int i = 0; i < gridPositions.Count; i++)
            {
                gridPositions[i] += offset;
            }
        }
        
        public void UpdateGridPositionsRelevantToAnchorGrid(Grid anchorGrid)
        {
            // With first position (1,0,1) and anchor top (3,0.5,1), every position shifts by
            // (2,0.5,0), which keeps their layout.
            var offset = anchorGrid.GetPosition() - gridPositions[0];
            for (int i = 0; i < gridPositions.Count; i++)
            {
                gridPositions[i] += offset;
            }
        }
    }
}
