/*
 * Stores a footprint's four bottom corners and its height, and derives the area and bottom center
 * once in the constructor. The serialized fields let Unity save all of them.
 */
using System;
using UnityEngine;

namespace Storage
{
    [Serializable]
    public class BoundsData
    {
        public Vector3 BackLeft => _backLeft;
        public Vector3 BackRight => _backRight;
        public Vector3 FrontLeft => _frontLeft;
        public Vector3 FrontRight => _frontRight;
        public Vector3 BottomCenter => _bottomCenter;
        public float Area => _area;
        public float Height => _height;
        
        [SerializeField] private Vector3 _backLeft;
        [SerializeField] private Vector3 _backRight;
        [SerializeField] private Vector3 _frontLeft;
        [SerializeField] private Vector3 _frontRight;
        [SerializeField] private float _area;
        [SerializeField] private float _height;
        [SerializeField] private Vector3 _bottomCenter;

        
        public BoundsData(Vector3 backLeft, Vector3 backRight, Vector3 frontLeft, Vector3 frontRight, float height)
        {
            _backLeft = backLeft;
            _backRight = backRight;
            _frontLeft = frontLeft;
            _frontRight = frontRight;
            _height = height;
            // The area is the back edge times the left edge, which assumes a rectangle. Back-left
            // (0,0,0), back-right (2,0,0) and front-left (0,0,3) give 6.
            _area = Vector3.Distance(backLeft, backRight) * Vector3.Distance(backLeft, frontLeft);
            // The bottom center is the mean of the four corners, and the height plays no part in
            // it.
            _bottomCenter = (backLeft + backRight + frontLeft + frontRight) / 4;
        }

    }
}
