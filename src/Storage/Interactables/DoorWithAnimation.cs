/*
 * Animator-driven storage door that starts locked, is unlocked by a storage controller, and opens
 * once on interaction. It also offers show-only open and close animations, an outline toggle and
 * renderer visibility.
 */
using UnityEngine;

namespace Storage.Interactables
{
    public class DoorWithAnimation : InteractableBase
    {
        [SerializeField] private Animator animator;
        [SerializeField] private Outline openStorageInfo;
        [SerializeField] private InteractInfo interactInfo;
        [SerializeField] private GameObject frontStorageCollider;
        private StorageController storageController;
        private Renderer renderer;

        /// <summary>
        /// Leaves the door inert until EnableDoor is called: no interaction, hidden outline,
        /// collider off.
        /// </summary>
        public override void Init(StorableObject storableObject = null)
        {
            base.Init(storableObject);
            // Visibility is controlled through the first child's renderer, which SetActiveDoor
            // later toggles.
            renderer = transform.GetChild(0).GetComponent<Renderer>();
            _isInteractable = false;
            openStorageInfo.enabled = false;
            GetComponent<Collider>().enabled = false;
        }

        /// <summary>
        /// Must run before Interact, because Interact calls into the stored controller.
        /// </summary>
        public void EnableDoor(StorageController controller)
        {
            _isInteractable = true;
            storageController = controller;
            GetComponent<Collider>().enabled = true;
        }

        /// <summary>
        /// Plays only the animation and leaves the interaction state unchanged.
        /// </summary>
        public void OpenDoorForShow()
        {
            animator.Play("Open");
        }

        public void CloseDoorForShow()
        {
            animator.Play("Close");
        }

        public void ShowOutline()
        {
            openStorageInfo.enabled = true;
        }

        public void HideOutline()
        {
            openStorageInfo.enabled = false;
        }
        
        public override void Interact()
        {
            if (_isInteractable == false)
            {
                return;
            }

            // Interaction is one-way. The collider, outline, info and front collider are turned
            // off, and there is no close path here.
            var c = GetComponent<Collider>();
            // Stops the controller's coroutine and turns the lights on before the door animation
            // starts.
            storageController.StopCoroutine();
            storageController.LightsActive();
            c.enabled = false;
            base.Interact();
            animator.Play("Open");
            openStorageInfo.enabled = false;
            interactInfo.enabled = false;
            frontStorageCollider.gameObject.SetActive(false);
        }

        public void SetActiveDoor(bool value)
        {
            renderer.enabled = value;
        }
    }
}
