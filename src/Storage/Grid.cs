/*
 * A placement cell that stacks items upward. GetPosition returns the cell's base raised by the
 * stacked height, and the occupied flag turns on once that height passes the maximum.
 */
using UnityEngine;

namespace Storage
{
    public class Grid
    {
        private Vector3 position;
        public bool isOccupied;
        private readonly float _maxHeight;

        private float _height;

        public Vector3 GetPosition()
        {
            return new Vector3(position.x, position.y + _height, position.z);
        }

        public Grid(Vector3 pos, float maxHeight)
        {
            position = pos;
            isOccupied = false;
            _maxHeight = maxHeight;
        }

        public bool IncreaseHeight(float height)
        {
            // The height is added before the check, so a failed add still leaves it raised. With
            // max 2 and height 1.5, adding 1 gives 2.5, marks the cell occupied and returns false.
            _height += height;
            if (_height > _maxHeight)
            {
                isOccupied = true;
                return false;
            }

            return true;
        }

        /// <summary>
        /// The stacked height never falls below zero, the bare cell.
        /// </summary>
        public void DecreaseHeight(float height)
        {
            _height -= height;
            if (_height <= 0)
            {
                _height = 0;
            }

            // Dropping back to the maximum or below frees the cell again.
            if (_height <= _maxHeight)
            {
                isOccupied = false;
            }
        }
        
        /// <summary>
        /// Tests an addition without applying it, unlike IncreaseHeight.
        /// </summary>
        public bool HeightWithinBounds(float height)
        {
            return height + _height <= _maxHeight;
        }

        /// <summary>
        /// The cell moves and turns about the container as the container did from the reference pose.
        /// </summary>
        public void UpdatePosition(Vector3 referencePosition, Vector3 currentPosition, Quaternion referenceRotation,
            Quaternion currentRotation)
        {
            position = currentPosition + currentRotation * Quaternion.Inverse(referenceRotation) * (position - referencePosition);
        }
    }
}
