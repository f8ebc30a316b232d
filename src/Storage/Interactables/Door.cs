/*
 * Swings one hinged door between its starting local rotation and a set opened rotation over half a
 * second with DOTween. It tells the owning storable object when the door opens or closes. While a
 * swing runs, further input is ignored.
 */
using DG.Tweening;
using UnityEngine;

namespace Storage.Interactables
{
    public class Door: InteractableBase
    {
        private Vector3 _defaultRotation;

        [SerializeField] private Vector3 openedRotation;
        
        private void Awake()
        {
            // Captured once in Awake, so the door must be at its closed pose when the object
            // wakes.
            _defaultRotation = transform.localEulerAngles;
        }

        public override void Interact()
        {
            if (_isInteractable == false)
            {
                return;
            }
            _isOpen = !_isOpen;
            // Cleared until the tween completes, so a second press cannot reverse the door
            // mid-swing.
            _isInteractable = false;
            if (_isOpen)
            {
                transform.DOLocalRotate(openedRotation, .5f)
                    .OnComplete((() =>
                    {
                        _isInteractable = true;
                    }));
                // Opening notifies at once, while closing notifies only after the swing finishes.
                _storableObject.DoorOpened();
            }
            else
            {
                transform.DOLocalRotate(_defaultRotation, .5f)
                    .OnComplete((() =>
                    {
                        _isInteractable = true;
                        _storableObject.DoorClosed();
                    }));
            }
        }

        public override void ShutInstantly()
        {
            // Killing the tween first stops a running swing from overwriting the reset rotation.
            // Its OnComplete will not run, so the flag and the closed notification are set here by
            // hand.
            transform.DOKill();
            transform.localEulerAngles = _defaultRotation;
            _isInteractable = true;
            _isOpen = false;
            _storableObject.DoorClosed();
        }
    }
}
