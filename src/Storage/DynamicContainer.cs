/*
 * Storage container that sizes its grid from the bounds of its mesh renderer and stores the
 * storable object inside its trigger when the player presses E. Trigger callbacks track one
 * candidate object, Update polls the key each frame, and a successful store hides that object. The
 * other public methods act on the list of already stored objects: they toggle their colliders,
 * disable them, count them or return a copy of the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Storage
{
    public class DynamicContainer : StorageBase
    {
        [SerializeField] private MeshRenderer rend;
        
        private StorableObject _triggeredObject;

        /// <summary>
        /// Base initialisation runs first, then the grid controller is built from the bounds of
        /// rend.
        /// </summary>
        internal override void Init()
        {
            base.Init();
            BoundsData bound = Helpers.GetBoundsData(rend);
            _gridController.Init(bound);
        }

        public BoundsData GetBoundsData()
        {
            return Helpers.GetBoundsData(rend);
        }

        private void Update()
        {
            StoreInputChecker();
        }

        private void StoreInputChecker()
        {
            if (Input.GetKeyDown(KeyCode.E))
            {
                StoreObject();
            }
        }

        private void StoreObject()
        {
            if (_triggeredObject == null)
                return;
            
            Store(_triggeredObject);
        }

        /// <summary>
        /// Only a successful base store hides the object; a failed one returns false and leaves it
        /// visible.
        /// </summary>
        internal override bool Store(StorableObject storableObject, bool preserveCurrentPos = false, bool placeRandomly = false)
        {
            bool storeResult = base.Store(storableObject, preserveCurrentPos, placeRandomly);
            if (storeResult == false)
                return storeResult;
            storableObject.HideObject();
            return storeResult;
        }

        public void ObjectGrabed()
        {
            // Walks backwards so that RemoveAt on a destroyed entry does not shift the next index
            // still to be visited.
            for (int i = _storedObjects.Count-1; i >= 0; i--)
            {
                if (_storedObjects[i] == null)
                {
                    _storedObjects.RemoveAt(i);
                    continue;
                }

                _storedObjects[i].DisableObject();
            }
        }

        public void ObjectNotGrabed()
        {
        }

        public void HideObject()
        {
            foreach (StorableObject storableObject in _storedObjects)
            {
                storableObject.GetComponent<Collider>().enabled = false;
            }
        }
        
        public void ShowObject()
        {
            foreach (StorableObject storableObject in _storedObjects)
            {
                storableObject.GetComponent<Collider>().enabled = true;
            }
        }

        /// <summary>
        /// Only the most recent storable to enter is remembered, and it overwrites any earlier
        /// candidate.
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            if (other.TryGetComponent(out StorableObject storableObject))
                _triggeredObject = storableObject;
        }

        private void OnTriggerExit(Collider other)
        {
            if (_triggeredObject == null)
                return;
            // Clears the candidate only when the leaving object is that same one, so a different
            // storable exiting does not cancel it.
            if (_triggeredObject.gameObject == other.gameObject)
            {
                _triggeredObject = null;
            }
        }

        public List<StorableObject> ReleaseObjects()
        {
            // Returns a new list, so changes to the result do not alter the stored list.
            return new List<StorableObject>(_storedObjects);
        }

        public int GetObjectsCount()
        {
            return _storedObjects.Count;
        }
    }
}
