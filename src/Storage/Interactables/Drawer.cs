/*
 * Slides a drawer between its starting local position and a set opened position over half a
 * second. On opening it releases its BasicStorage contents: objects become non-kinematic, unfrozen
 * and visible, and the storage collider is enabled. On closing it freezes and hides them again and
 * disables the collider. Its own private open and close handlers replace the storable-object
 * notifications that the door types use.
 */
using DG.Tweening;
using UnityEngine;

namespace Storage.Interactables
{
    public class Drawer: InteractableBase
    {
        [SerializeField] private Vector3 openedPosition;
        [SerializeField] private BasicStorage basicStorage;

        private Vector3 _defaultPosition;

        private void Awake()
        {
            _defaultPosition = transform.localPosition;
        }

        public override void Interact()
        {
            if (_isInteractable == false)
            {
                return;
            }
            _isOpen = !_isOpen;
            
            // Blocks input until the slide ends, so a second press cannot reverse it mid-move.
            _isInteractable = false;
            if (_isOpen)
            {
                transform.DOLocalMove(openedPosition, .5f)
                    .OnComplete((() =>
                    {
                        _isInteractable = true;
                    }));
            
                // Contents are released as the slide starts, so objects can move while the drawer
                // opens.
                DoorOpened();
            }
            else
            {
                transform.DOLocalMove(_defaultPosition, .5f)
                    .OnComplete((() =>
                    {
                        _isInteractable = true;
                        // Contents are frozen and hidden only after the drawer is fully shut.
                        DoorClosed();
                    }));
            }
        }

        public override void ShutInstantly()
        {
            // Killing first prevents a running slide from moving the drawer after the reset. It
            // also prevents that slide's completion from running the close steps a second time.
            transform.DOKill();
            transform.localPosition = _defaultPosition;
            _isInteractable = true;
            _isOpen = false;
            DoorClosed();
        }

        private void DoorOpened()
        {
            // Together these calls make the stored objects physically active and visible before
            // the collider turns solid.
            basicStorage.DisableKinamatics();
            basicStorage.UnFreezeObjects();
            basicStorage.ShowAllObjects();
            basicStorage.DisableConvexOnParentStorableObject();
            basicStorage.EnableCollider();
            MakeColliderNotTrigger();
        }

        private void DoorClosed()
        {
            basicStorage.FreezeObjects();
            basicStorage.HideAllObjects();
            basicStorage.DisableCollider();
            MakeCollidersTrigger();
        }
    }
}
