/*
 * Tracks the StorableObjects held by one container, which is either a car trunk or a storage slot
 * carried by a parent StorableObject. Adding and removing keep the list and each object's own
 * container link in step through PutInContainer and RemovedFromContainer. The container refuses
 * its carrier and anything that already holds the carrier, so nesting can't loop. The bulk methods
 * push freezing, hiding, showing and other state to the held objects, skipping the carrier.
 * Non-trunk containers keep their collider off unless EnableCollider turns it on.
 */
using System.Collections.Generic;
using UnityEngine;

public class BasicStorage : MonoBehaviour
{
    private StorableObject _parentStorableObject;
    private Collider _collider;
    private List<StorableObject> _storableObjects = new List<StorableObject>();
    private bool stop;
    [SerializeField] private bool isCarTrunk;

    private void Awake()
    {
        _collider = GetComponent<Collider>();
        
        // Trunk colliders are on from the start; other containers begin with theirs off.
        if (!isCarTrunk){
            _collider.enabled = false;
            Invoke(nameof(SetStopTrue),3f);
        }
        else
        {
            _collider.enabled = true;
        }
    }

    void SetStopTrue()
    {
        stop = true;
    }

    public void Init(StorableObject storableObject)
    {
        // The carrier set here is dereferenced by ShowAllObjects,
        // DisableConvexOnParentStorableObject and, for non-trunks, GetStorageIndex, so Init must
        // run before those.
        _parentStorableObject = storableObject;
        if (!isCarTrunk)
        {
            _collider.enabled = false;
        }
    }

    public bool AddObject(StorableObject storableObject)
    {
        // A container never holds the object that carries it, nor one that holds its carrier however deep.
        if (storableObject == _parentStorableObject || storableObject.DoesContainObject(_parentStorableObject))
        {
            return false;
        }
        // Adding the same object a second time is refused and leaves the list unchanged.
        if (_storableObjects.Contains(storableObject))
        {
            return false;
        }
        
        _storableObjects.Add(storableObject);
        
        // The object is told about its new container only after it is in the list.
        storableObject.PutInContainer(this);
        
        return true;
    }

    public bool RemoveObject(StorableObject storableObject)
    {
        if (storableObject == _parentStorableObject)
        {
            return false;
        }
        // List.Remove does nothing for an object that isn't held, yet RemovedFromContainer still
        // runs and the method still returns true; only the carrier is refused.
        _storableObjects.Remove(storableObject);
        storableObject.RemovedFromContainer();
        
        return true;
    }

    public void SetFarFromGarrage()
    {
        foreach (var t in _storableObjects)
        {
            t.SetFarFromGarrage();
        }
    }

    public void FreezeObjects()
    {
        foreach (var t in _storableObjects)
        {
            if (!t || t == _parentStorableObject)
            {
                continue;
            }
            t.FreezeObject();
            // Frozen objects are parented to the carrier when there is one, otherwise to this
            // container, so they move with it.
            if(!_parentStorableObject)
            {
                t.transform.parent = transform;
            }
            else
            {
                t.transform.parent = _parentStorableObject.transform;
            }
            
        }
        
        stop = true;
    }

    public void UnFreezeObjects()
    {
        foreach (var t in _storableObjects)
        {
            if (!t || t == _parentStorableObject)
            {
                continue;
            }
            t.UnFreezeObject();
            // Unfreezing detaches each object to the scene root.
            t.transform.parent = null;
        }
    }

    public void DisableKinamatics()
    {
        foreach (var t in _storableObjects)
        {
            t.DisableKinematic();
        }
    }

    public void HideAllObjects()
    {
        foreach (var t in _storableObjects)
        {
            if (t == _parentStorableObject)
            {
                continue;
            }
            t.HideObject();
            t.ObjectIsStored();
        }
    }

    public void ShowAllObjects()
    {
        foreach (var t in _storableObjects)
        {
            if (t == _parentStorableObject)
            {
                continue;
            }
            t.ShowObject();
            // Shown objects take the state stored in the carrier's ItemData.
            t.ObjectIsNotStored(_parentStorableObject.ItemData.state);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
    }

    public void DisableCollider()
    {
        _collider.enabled = false;
    }

    public void EnableCollider()
    {
        _collider.enabled = true;
    }

    public void DisableConvexOnParentStorableObject()
    {
        _parentStorableObject.DisableConvex();
    }

    public int GetObjectsCount()
    {
        return _storableObjects.Count;
    }

    public List<StorableObject> GetStorableObjects()
    {
        // The live list is returned, so a caller that changes it changes this container's
        // contents.
        return _storableObjects;
    }

    public bool DoesContainObject(StorableObject storableObject)
    {
        // The check recurses: an object counts as contained if it is held directly or by any live
        // held object at any depth, for example a box inside a crate inside this container.
        return _storableObjects.Contains(storableObject) || _storableObjects.Exists(x => x && x.DoesContainObject(storableObject));
    }

    public int GetStorageIndex()
    {
        if (isCarTrunk)
        {
            // Trunks report -1; other containers ask their carrier for this storage's position
            // among its storages.
            return -1;
        }
        return _parentStorableObject.GetStorageIndex(this);
    }
}
