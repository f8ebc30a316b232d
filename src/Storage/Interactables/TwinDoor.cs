/*
 * Opens and closes a pair of doors together, using one 0-to-1 DOTween value that moves both doors'
 * Euler angles from their start to their opened rotations, or back. Input is blocked while a swing
 * runs. The storable object is told about opening as the swing starts and about closing before the
 * doors move back. ShutInstantly cancels any swing and snaps both doors shut.
 */
using DG.Tweening;
using UnityEngine;

namespace Storage.Interactables
{
    public class TwinDoor : InteractableBase
    {
        [SerializeField] private Transform door1;
        private Vector3 _door1DefaultRotation;
        [SerializeField] private RotationDirection door1RotationDirection;
        [SerializeField] private Vector3 door1OpenedRotation;
        
        [SerializeField] private Transform door2;
        private Vector3 _door2DefaultRotation;
        [SerializeField] private RotationDirection door2RotationDirection;
        [SerializeField] private Vector3 door2OpenedRotation;

        private enum RotationDirection
        {
            Icrement,
            Decrement
        }

        private void Awake()
        {
            // Default rotations are read once here, so both doors must be closed when the object
            // wakes.
            _door1DefaultRotation = door1.localEulerAngles;
            _door2DefaultRotation = door2.localEulerAngles;
        }

        public override void Interact()
        {
            if (_isInteractable == false)
            {
                return;
            }
            _isOpen = !_isOpen;
            _isInteractable = false;
            if (_isOpen)
            {
                // Each branch has its own local t, captured by the tween's getter, setter and
                // update closures.
                var t = 0f;
                DOTween.To(() => t, x => t = x, 1f, .5f)
                    .SetTarget(door1)
                    .OnUpdate(() =>
                    {
                        // Each axis is interpolated separately. For example, a default y of 0 and
                        // an opened y of 90 give 45 at t = 0.5.
                        var newRotation =
                            new Vector3(Mathf.Lerp(_door1DefaultRotation.x, door1OpenedRotation.x, t),
                                Mathf.Lerp(_door1DefaultRotation.y, door1OpenedRotation.y, t),
                                Mathf.Lerp(_door1DefaultRotation.z, door1OpenedRotation.z, t)
                                );
                        door1.localEulerAngles = newRotation;
                        newRotation =
                            new Vector3(Mathf.Lerp(_door2DefaultRotation.x, door2OpenedRotation.x, t),
                                Mathf.Lerp(_door2DefaultRotation.y, door2OpenedRotation.y, t),
                                Mathf.Lerp(_door2DefaultRotation.z, door2OpenedRotation.z, t)
                            );
                        door2.localEulerAngles = newRotation;
                    })
                    .OnComplete((() =>
                    {
                        _isInteractable = true;
                    }));
                // Sent as the swing starts, not when it finishes.
                _storableObject.DoorOpened();
            }
            else
            {
                var t =0f;
                // Closing notifies the storable object before the doors swing back, unlike
                // opening.
                _storableObject.DoorClosed();
                
                // Both tweens target door1, so DOKill on it in ShutInstantly stops them before
                // they write more angles.
                DOTween.To(() => t, x => t = x, 1f, .5f)
                    .SetTarget(door1)
                    .OnUpdate((() =>
                    {
                        var newRotation
                            = new Vector3(Mathf.Lerp(door1OpenedRotation.x, _door1DefaultRotation.x, t),
                                Mathf.Lerp(door1OpenedRotation.y, _door1DefaultRotation.y, t),
                                Mathf.Lerp(door1OpenedRotation.z, _door1DefaultRotation.z, t)
                                ); 
                        door1.localEulerAngles = newRotation;
                        newRotation
                            = new Vector3(Mathf.Lerp(door2OpenedRotation.x, _door2DefaultRotation.x, t),
                                Mathf.Lerp(door2OpenedRotation.y, _door2DefaultRotation.y, t),
                                Mathf.Lerp(door2OpenedRotation.z, _door2DefaultRotation.z, t)
                            );
                        door2.localEulerAngles = newRotation;
                    }))
                    .OnComplete((() =>
                    {
                        _isInteractable = true;
                    }));
            }
        }

        public override void ShutInstantly()
        {
            // Killing does not fire OnComplete, so the interactable flag must be restored below.
            door1.DOKill();
            door2.DOKill();
            // Set after the kill so that no later OnUpdate overwrites the shut pose.
            door1.localEulerAngles = _door1DefaultRotation;
            door2.localEulerAngles = _door2DefaultRotation;
            _isInteractable = true;
            _storableObject.StopVelocityCheck();
            _isOpen = false;
            _storableObject.DoorClosed();
        }
    }
}
