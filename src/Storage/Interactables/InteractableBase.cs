/*
 * Keeps an open/closed flag that Interact toggles and ShutInstantly clears, plus an optional
 * StorableObject given through Init. Hide and Show switch renderers on this object and its
 * children together with the colliders on this object alone.
 */
using UnityEngine;

namespace Storage.Interactables
{
    /// <summary>
    /// Something the player opens or uses with E (doors, drawers, junk); its colliders are the
    /// ones on its own GameObject, the ones the interact ray hits.
    /// </summary>
    public abstract class InteractableBase : MonoBehaviour
    {
        protected bool _isInteractable = true;
        protected bool _isOpen;
        protected StorableObject _storableObject;

        public bool IsOpen => _isOpen;

        public virtual void Init(StorableObject storableObject = null)
        {
            // Stays null when Init is called without an argument.
            _storableObject = storableObject;
        }

        public virtual void Interact()
        {
            // Each call flips the flag, so two calls bring it back to closed.
            _isOpen = !_isOpen;
        }

        public virtual void ShutInstantly()
        {
            // Sets closed without toggling, so a closed object stays closed.
            _isOpen = false;
        }

        public void MakeCollidersTrigger()
        {
            // Only colliders on this GameObject are changed; colliders on children keep their
            // settings.
            foreach (var c in GetComponents<Collider>())
            {
                c.isTrigger = true;
            }
        }

        public void MakeColliderNotTrigger()
        {
            foreach (var c in GetComponents<Collider>())
            {
                c.isTrigger = false;
            }
        }

        public void DisableColliders()
        {
            foreach (var c in GetComponents<Collider>())
            {
                c.enabled = false;
            }
        }

        public void EnableColliders()
        {
            foreach (var c in GetComponents<Collider>())
            {
                c.enabled = true;
            }
        }

        public void Hide()
        {
            // Passing true also reaches inactive children, so they stay hidden when activated
            // later.
            foreach (var r in GetComponentsInChildren<Renderer>(true))
            {
                r.enabled = false;
            }

            DisableColliders();
        }

        public void Show()
        {
            foreach (var r in GetComponentsInChildren<Renderer>(true))
            {
                r.enabled = true;
            }

            // Re-enables every collider here, including ones turned off by an earlier
            // DisableColliders call.
            EnableColliders();
        }
    }
}
