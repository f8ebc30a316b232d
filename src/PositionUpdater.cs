/*
 * Keeps this object orbiting a pivot. Start stores the offset and the pivot's rotation, and Update
 * rotates that offset by the pivot's rotation change since Start.
 */
using UnityEngine;

public class PositionUpdater : MonoBehaviour
{
    public GameObject pivotPoint;
    private Vector3 _offset;
    private Quaternion _rotation;

    private void Start()
    {
        _rotation = pivotPoint.transform.rotation;
        _offset = transform.position - pivotPoint.transform.position;
    }

    private void Update()
    {
        var rotationOffset = pivotPoint.transform.rotation * Quaternion.Inverse(_rotation) * _offset;
        transform.position = pivotPoint.transform.position + rotationOffset;
    }
}
