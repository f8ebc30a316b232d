/*
 * Wraps a placeable, grabbable object and switches its rigidbody, collider, bounds renderer and
 * interactables between physical, frozen and hidden states. Init must run first. It caches the
 * collider and rigidbody, records the bounds color and builds the Item record that Id, state
 * changes and saving all read. Objects with dynamic containers act as carriers: StoreInside drops
 * objects into a random container, and TransferObjects later moves them into the basic storages,
 * recursing into nested carriers. Trigger callbacks update the item's state and register it with
 * saving, personal storage or a basic storage, while grab, release and door events toggle
 * kinematics and mesh convexity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Managers;
using Storage;
using Storage.Interactables;
using ScriptableObjects;
using UnityEngine;
using YardSale;

public class StorableObject : MonoBehaviour
{
    /// <summary>
    /// A non-empty list is what HasStorage tests, so it decides everywhere whether this object is
    /// treated as a carrier.
    /// </summary>
    [SerializeField] List<DynamicContainer> dynamicContainers = new List<DynamicContainer>();
    /// <summary>
    /// Its count compared with dynamicContainers picks the transfer layout in TransferObjects, and
    /// PutInStorage indexes straight into it.
    /// </summary>
    [SerializeField] List<BasicStorage> basicStorages = new List<BasicStorage>();

    /// <summary>
    /// Init makes their colliders triggers and binds them to this object, and VelocityCheck pairs
    /// them by index with basicStorages when the counts match.
    /// </summary>
    [SerializeField] List<InteractableBase> interactables = new List<InteractableBase>();

    [SerializeField] private bool isCar;
    [SerializeField] private StorableObjectData storableObjectData;

    /// <summary>
    /// Supplies the bounds used for placement and the default color that ObjectNotInteractable
    /// restores; hiding disables it.
    /// </summary>
    [SerializeField] private Renderer boundsMeshRenderer;

    private Collider _collider;
    private Rigidbody _rigidbody;

    private bool _objectStored;

    /// <summary>
    /// Set by the grid overload of StoreObject; Grab and CallRemoveObject invoke it and then clear
    /// it, so it fires at most once per storing.
    /// </summary>
    private Action<StorableObject> _removeObjectAction;
    /// <summary>
    /// Set by the yard-sale overload of StoreObject; Grab invokes it without clearing it, and only
    /// ObjectPurchased clears it.
    /// </summary>
    private Func<StorableObject, bool> _buyObjectAction;

    /// <summary>
    /// While set, Grab returns false; the yard-sale StoreObject and FreezeObject set it,
    /// ObjectPurchased and UnFreezeObject clear it.
    /// </summary>
    private bool _objectLocked;

    public StorableObjectData StorableObjectData => storableObjectData;
    private Color _defaultColor;
    private Item _itemData;

    public bool ObjectStored => _objectStored;

    private bool _frozen;

    public Item ItemData => _itemData;

    /// <summary>
    /// Reads through _itemData, so it fails before Init has built the item.
    /// </summary>
    public int Id => _itemData.id;

    private bool inContainer;

    public bool InContainer => inContainer;

    /// <summary>
    /// Set by PutInContainer; trigger exits remove this object only from the storage that matches
    /// this reference.
    /// </summary>
    private BasicStorage _parentContainer;

    private bool _isHide;

    #region Monobehaviour Functions

    private void Start()
    {
    }
    /// <summary>
    /// Tutorial objects start with physics active; all others start kinematic.
    /// </summary>
    public void Init(Item itemData = null, bool isTutorialObject = false)
    {
        _collider = GetComponent<Collider>();
        _rigidbody = GetComponent<Rigidbody>();

        
        if (!isTutorialObject)
        {
            _rigidbody.isKinematic = true;
        }
        else {
            _rigidbody.isKinematic = false;
        }
        
        foreach (var interactable in interactables)
        {
            interactable.MakeCollidersTrigger();
        }

        // Reads the shared material before the color methods create a per-instance copy, so the
        // stored color is the asset's own.
        _defaultColor = boundsMeshRenderer.sharedMaterial.color;

        // The item is built before the interactables are bound, so it already exists when each
        // interactable receives this object.
        GenerateItemData(itemData);

        foreach (var interactable in interactables)
        {
            interactable.Init(this);
        }
    }

    /// <summary>
    /// A loaded item keeps its id, state and situation but takes image and base price from the
    /// asset; a situation above Perfect is clamped to Perfect.
    /// </summary>
    private void GenerateItemData(Item item)
    {
        if (item != null)
        {
            item.img = storableObjectData.itemData.img;
            item.basePrice = storableObjectData.itemData.basePrice;
            if (item.situationType > SituationType.Perfect)
                item.situationType = SituationType.Perfect;
            _itemData = item;
            return;
        }
        // A fresh item clones the asset's template, takes the game object's instance id as its id
        // and picks a random situation index from zero up to the number of enum names minus one.
        var newItem = storableObjectData.itemData.Clone();
        newItem.id = gameObject.GetInstanceID();
        var situation = UnityEngine.Random.Range(0, Enum.GetNames(typeof(SituationType)).Length);
        newItem.situationType = (SituationType)situation;
        _itemData = newItem;
    }
    private void Update()
    {
    }

    private void OnMouseDown()
    {
    }

    public void ReleaseForASecond()
    {
        StartCoroutine(ReleaseForASecondRoutine());
    }

    /// <summary>
    /// Carriers are left untouched; other objects turn dynamic and get a random push of up to 5
    /// downward and up to 5 either way along forward and right.
    /// </summary>
    private IEnumerator ReleaseForASecondRoutine()
    {
        if (HasStorage())
            yield break;

        _rigidbody.isKinematic = false;
        
        var force = Vector3.down * (5 * UnityEngine.Random.Range(0f, 1f))
            + Vector3.forward * (5 * UnityEngine.Random.Range(-1f, 1f))
            + Vector3.right * (5 * UnityEngine.Random.Range(-1f, 1f));
        
        _rigidbody.AddForce(force);

        yield return new WaitForSeconds(3f);
    }
    #endregion

    #region Container Stuff

    /// <summary>
    /// Also true for an object with no dynamic containers, since All over an empty list is true.
    /// </summary>
    public bool IsEmpty() => dynamicContainers.All(dynamicContainer => dynamicContainer.IsEmpty());

    public bool HasStorage() => dynamicContainers.Count > 0;

    /// <summary>
    /// Tries each container at most once in random order, working on a copy so the field is not
    /// changed; returns true at the first that accepts, false if all refuse or none exist.
    /// </summary>
    public bool StoreInside(StorableObject storableObject)
    {
        if (!HasStorage())
            return false;

        var dynamicContainerList = dynamicContainers.ToList();
        bool stored = false;
        
        while (dynamicContainerList.Count > 0)
        {
            var dynamicContainer = dynamicContainerList[UnityEngine.Random.Range(0, dynamicContainerList.Count)];

            stored = dynamicContainer.Store(storableObject, false, false);

            dynamicContainerList.Remove(dynamicContainer);
            if (stored)
                break;
        }

        return stored;
    }
    #endregion
    
    public void ObjectIsStored() {
        _itemData.state = ItemState.InContainer;
    }

    public void ObjectIsNotStored(ItemState state)
    {
        // Maps Stored to InStorage and passes every other state through unchanged.
        _itemData.state = state == ItemState.Stored ? ItemState.InStorage : state;
    }

    /// <summary>
    /// Records the parent storage both as a reference and as its index; -1 marks an object in no
    /// basic storage.
    /// </summary>
    public StorableObjectSaveData GetSaveData()
    {
        var trans = transform;
        return new StorableObjectSaveData()
        {
            prefabName = gameObject.name,

            position = trans.position,
            rotation = trans.eulerAngles,

            parentStorageIndex = _parentContainer != null ? _parentContainer.GetStorageIndex() : -1,
            parentStorage = _parentContainer,

            storableObject = this
        };
    }

    public void SetFarFromGarrage() {
        _itemData.state = ItemState.FarFromGarrage;
        foreach (var basicStorage in basicStorages)
        {
            basicStorage.SetFarFromGarrage();
        }
    }

    /// <summary>
    /// containerIndex must be valid for basicStorages; the object is parented here and hidden,
    /// which also freezes it.
    /// </summary>
    public void PutInStorage(StorableObject storableObject, int containerIndex) {
        basicStorages[containerIndex].AddObject(storableObject);
        storableObject.SetInContainer();
        storableObject.transform.parent = transform;
        storableObject.HideObject();
    }

    
    /// <summary>
    /// Moves contents by one of three layouts; if the storage count is neither one, zero nor equal
    /// to the container count, nothing is released.
    /// </summary>
    public void TransferObjects() {
        if (dynamicContainers.Count == 0)
            return;

        //Single doors -> 1 storage
        if (basicStorages.Count == 1) {
            // All containers merge into the one storage; each object is frozen, parented here and
            // cleared of its stored flag, and carriers among them transfer their own contents in
            // turn.
            var storage = basicStorages[0];
            var objects = dynamicContainers.SelectMany(dynamicContainer => dynamicContainer.ReleaseObjects()).ToList();
            foreach (var so in objects) {
                storage.AddObject(so);
                so.SetInContainer();
                so.FreezeObject();
                so._objectStored = false;
                so.transform.parent = transform;
                if(so.HasStorage())
                    so.TransferObjects();
            }
        }
        
        //double doors -> double doors
        else if (basicStorages.Count == dynamicContainers.Count) {
            // Container i feeds storage i; with two of each, container 1's objects go only into
            // storage 1.
            for (int i = 0; i < dynamicContainers.Count; i++) {
                var basicStorage = basicStorages[i];
                var dynamicContainer = dynamicContainers[i];

                var storableObjects = dynamicContainer.ReleaseObjects();
                foreach (var so in storableObjects) {
                    basicStorage.AddObject(so);
                    so.SetInContainer();
                    so.FreezeObject();
                    so._objectStored = false;
                    so.transform.parent = transform;
                    if(so.HasStorage())
                        so.TransferObjects();
                }
            }
        }
        //no door -> no door
        if (basicStorages.Count() == 0) {
            // With no basic storage the objects go back to the world: unparented, shown and so
            // unfrozen.
            foreach (var dynamicContainer in dynamicContainers) {
                var storableObjects = dynamicContainer.ReleaseObjects();

                foreach (var so in storableObjects) {
                    so.transform.parent = null;
                    so.ShowObject();
                    so._objectStored = false;
                }
            }
        }
    }

    public void ObjectLoaded() {
        foreach (var interactable in interactables)
        {
            interactable.Interact();
            interactable.ShutInstantly();
        }
    }

    #region Storable Object Related
    /// <summary>
    /// A stored item refuses the grab unless the cardboard flag is set. The buy callback fires on
    /// every attempt, and a locked object still fails, so a later grab succeeds only once
    /// ObjectPurchased or UnFreezeObject has cleared the lock.
    /// </summary>
    public bool Grab(bool isCardBoard) {
        if (_itemData.state == ItemState.Stored && !isCardBoard)
            return false;

        _removeObjectAction?.Invoke(this);
        _removeObjectAction = null;
        
        _buyObjectAction?.Invoke(this);

        if (_objectLocked)
            return false;

        _collider.isTrigger = false;

        return true;
    }

    public bool isHide() {
        if (_isHide)
            return true;
        return false;
    }

    public bool IsLocked() => _objectLocked;

    public BoundsData GetBoundsData() => Helpers.GetBoundsData(boundsMeshRenderer);

    public void DisableObject()
    {
        _collider.isTrigger = true;
    }
    
    public void EnableObject() {
        _collider.isTrigger = false;
    }

    /// <summary>
    /// Writes the bounds into the storableObjectData reference rather than into a field of this
    /// object.
    /// </summary>
    public void UpdateBoundsData()
    {
        var boundsData = GetBoundsData();
        storableObjectData.boundsData = boundsData;
    }

    /// <summary>
    /// Parents the object under the grid and makes it kinematic; a missing rigidbody from Init is
    /// only logged.
    /// </summary>
    public void StoreObject(Action<StorableObject> removeObjectAction, GridController gridController)
    {
        transform.SetParent(gridController.transform);

        _removeObjectAction = removeObjectAction;

        if (!_rigidbody)
        {
            Debug.LogWarning("Rigidbody is null");
        }

        _rigidbody.isKinematic = true;

        _objectStored = true;
    }

    /// <summary>
    /// Rotation comes before the bounds are read, so the offset uses the turned bounds. With the
    /// slot's bottom center at (0,1,0) and the object's at (0.2,1.3,0), the object moves by
    /// (-0.2,-0.3,0). It then stays locked until purchased.
    /// </summary>
    public void StoreObject(Func<StorableObject, bool> buyObject, YardSaleSlot yardSaleSlot)
    {
        var trans = transform;
        trans.SetParent(yardSaleSlot.transform);
        
        _buyObjectAction = buyObject;

        _rigidbody.isKinematic = true;
        _objectStored = true;
        
        var euler = trans.localEulerAngles;
        euler.y = 90f;
        trans.localEulerAngles = euler;
        
        var slotBoundsData = yardSaleSlot.GetBoundsData();
        var boundsData = GetBoundsData();

        var globalOffset = slotBoundsData.BottomCenter - boundsData.BottomCenter;
        trans.position += globalOffset;

        _objectLocked = true;
    }

    #endregion

    /// <summary>
    /// Basic storages receive this object as their owner; dynamic containers take no argument.
    /// </summary>
    public void InitStorages()
    {
        foreach (var dynamicContainer in dynamicContainers)
        {
            dynamicContainer.Init();
        }

        foreach (var basicStorage in basicStorages)
        {
            basicStorage.Init(this);
        }
    }

    public void ResetGrids()
    {
        foreach (var dynamicContainer in dynamicContainers)
        {
            dynamicContainer.ResetGrids();
        }
    }

    #region Sold or Removed
    /// <summary>
    /// Unlocks the object and drops the buy callback so later grabs stop invoking it, then returns
    /// it to physics.
    /// </summary>
    public void ObjectPurchased()
    {
        _objectLocked = false;
        _buyObjectAction = null;
        _rigidbody.isKinematic = false;
    }

    public void RemoveObject()
    {
        _rigidbody.isKinematic = false;
        _objectStored = false;
    }

    public void CallRemoveObject() {
        _removeObjectAction?.Invoke(this);
        _removeObjectAction = null;
    }

    #endregion

    /// <summary>
    /// Hiding freezes first, so a hidden object is also locked, kinematic and a trigger.
    /// </summary>
    public void HideObject()
    {
        FreezeObject();
        _isHide = true;

        boundsMeshRenderer.enabled = false;

        foreach (var interactable in interactables)
        {
            interactable.Hide();
        }
    }

    /// <summary>
    /// Unfreezes before the renderer and interactables reappear.
    /// </summary>
    public void ShowObject() {
        UnFreezeObject();
        _isHide = false;
        boundsMeshRenderer.enabled = true;

        foreach (var interactable in interactables)
        {
            interactable.Show();
        }
    }

    #region Freeze or UnFreeze
    /// <summary>
    /// For carriers, mesh colliders go convex and door colliders are disabled with the doors shut;
    /// every basic storage collider is disabled either way.
    /// </summary>
    public void FreezeObject()
    {
        _objectLocked = true;
        _rigidbody.isKinematic = true;
        
        if (HasStorage())
        {
            foreach (Collider c in GetComponents<Collider>())
            {
                if (c is MeshCollider)
                {
                    (c as MeshCollider).convex = true;
                }
            }

            foreach (var interactable in interactables)
            {
                interactable.DisableColliders();
                interactable.ShutInstantly();
            }
        }
        foreach (var basicStorage in basicStorages)
        {
            basicStorage.DisableCollider();
        }
        _collider.isTrigger = true;
        _frozen = true;
    }

    public void DisableKinematic() {
        _rigidbody.isKinematic = false;
    }

    /// <summary>
    /// Carriers make every collider on the object solid and convex, since Unity allows a dynamic
    /// body only convex mesh colliders; plain objects restore just the main collider.
    /// </summary>
    public void UnFreezeObject() {
        _objectLocked = false;
        if (HasStorage()) {
            foreach (Collider c in GetComponents<Collider>()) {
                if (c is MeshCollider) {
                    (c as MeshCollider).convex = true;
                }
                c.isTrigger = false;
            }

            foreach (var interactable in interactables)
            {
                interactable.EnableColliders();
            }
        }
        else {
            _collider.isTrigger = false;
        }

        foreach (var basicStorage in basicStorages)
        {
            basicStorage.EnableCollider();
        }
        _rigidbody.isKinematic = false;
        _frozen = false;
    }
    #endregion

    /// <summary>
    /// Removes the item from saved data and lets stored contents come out visible before detaching
    /// from the parent storage and destroying itself.
    /// </summary>
    public void DestroyObject() {
        SaveManager.Instance.RemoveObject(_itemData);

        if (HasStorage()) {
            foreach (var basicStorage in basicStorages)
            {
                basicStorage.UnFreezeObjects();
                basicStorage.ShowAllObjects();
            }
        }
        
        if (_parentContainer != null)
            _parentContainer.RemoveObject(this);

        Destroy(gameObject);
    }

    /// <summary>
    /// Writing to material gives this renderer its own material copy instead of changing the shared
    /// one.
    /// </summary>
    public void GreenColor() {
        boundsMeshRenderer.material.color = Color.green;
    }

    public void RedColor() {
        boundsMeshRenderer.material.color = Color.red;
    }

    public void ObjectInteractable() {
        if (boundsMeshRenderer == null)
            return;
        // A partly transparent tint with alpha 0.3.
        boundsMeshRenderer.material.color = new Color(0.5f, 0.8f, 0.8f, 0.3f);
    }

    public void ObjectNotInteractable() {
        if (boundsMeshRenderer == null)
            return;
        boundsMeshRenderer.material.color = _defaultColor;
    }

    #region Set object in Storage or Not

    private void OnTriggerEnter(Collider other) {
        if (isCar)
            return;
        // The item is saved and registered with personal storage on every entry, using the state
        // set just above.
        if (other.CompareTag("Storage")) {
            if (!isHide()) {
                // A hidden object is inside another container. It is saved and registered on every
                // entry. An item on sale stays on sale.
                if (_itemData.state != ItemState.Stored)
                    _itemData.state = ItemState.InStorage;
            }
            else {
                _itemData.state = ItemState.InContainer;
            }

            SaveManager.Instance.SaveObject(_itemData);
            PersonalStorage.Instance.AddObject(this);

            // Only during an unfinished tutorial at index 9 does entering storage advance it.
            if(!SaveManager.Instance.GetGameData().tutorialPlayed && SaveManager.Instance.GetGameData().tutorialIndex == 9)
            {
                TutorialManagerScript.Instance.ChangeCurrentTutorialProgress();
            }
        }

        if (other.CompareTag("OutSide"))
        {
            // An item in a container returns early, keeping its state and registration.
            if (_itemData.state == ItemState.InContainer)
            {
                return;
            }
            foreach (var basicStorage in basicStorages)
            {
                basicStorage.SetFarFromGarrage();
            }
            _itemData.state = ItemState.FarFromGarrage;
            SaveManager.Instance.SaveObject(_itemData);
            PersonalStorage.Instance.RemoveObject(this);
        }

        // Frozen objects and those already in a container are not added to a trunk.
        if (other.CompareTag("CarTrunk") && !_frozen && !InContainer) {
            other.GetComponent<BasicStorage>().AddObject(this);
        }

        if (other.CompareTag("Basic Storage") && !InContainer) {
            other.GetComponent<BasicStorage>().AddObject(this);
        }

        if (other.CompareTag("SaveDataRemover")) {
            other.GetComponent<SaveDataRemover>().RemoveFromSaveData(this);
        }
    }

    /// <summary>
    /// Leaving removes the object only from the storage recorded as its parent, so exiting an
    /// overlapping storage it was never added to has no effect.
    /// </summary>
    private void OnTriggerExit(Collider other) {
        if (other.CompareTag("CarTrunk") && !_frozen && InContainer) {
            var parent = other.GetComponent<BasicStorage>();
            if (parent == _parentContainer)
            {
                parent.RemoveObject(this);
            }
        }

        if (other.CompareTag("Basic Storage") && InContainer) {
            var parent = other.GetComponent<BasicStorage>();
            if (parent == _parentContainer)
            {
                parent.RemoveObject(this);
            }
        }
    }
    #endregion

    /// <summary>
    /// Sets the container flag and item state but, unlike PutInContainer, leaves _parentContainer
    /// unchanged.
    /// </summary>
    public void SetInContainer()
    {
        inContainer = true;
        _itemData.state = ItemState.InContainer;
    }

    public void PutInContainer(BasicStorage basicStorage)
    {
        inContainer = true;
        _parentContainer = basicStorage;
    }


    public void RemovedFromContainer()
    {
        inContainer = false;
        _parentContainer = null;
    }

    Coroutine velocityCoroutine;

    /// <summary>
    /// Carriers without a mesh collider return early. Otherwise any pending settle check is
    /// stopped, door colliders are disabled, the mesh goes convex so the body may be dynamic, and
    /// contents are frozen while carried.
    /// </summary>
    public void ObjectGrabbed()
    {
        if (HasStorage())
        {
            if (_collider is not MeshCollider)
                return;
            
            if(velocityCoroutine != null)
                StopCoroutine(velocityCoroutine);

            foreach (var dynamicContainer in dynamicContainers)
            {
                dynamicContainer.ObjectGrabed();
            }

            foreach (var interactable in interactables)
            {
                interactable.DisableColliders();
            }
            
            (_collider as MeshCollider).convex = true;

            _rigidbody.isKinematic = false;

            foreach (var basicStorage in basicStorages)
            {
                basicStorage.FreezeObjects();
            }
        }
        else
        {
            _rigidbody.isKinematic = false;
        }
    }

    /// <summary>
    /// Only carriers start the settle check; the handle is kept so a new grab or StopVelocityCheck
    /// can stop it.
    /// </summary>
    public void ObjectRelease()
    {
        if(HasStorage())
            velocityCoroutine = StartCoroutine(VelocityCheck());
    }    

    public void StopVelocityCheck() {
        if(velocityCoroutine != null)
            StopCoroutine(velocityCoroutine);
    }


    /// <summary>
    /// The 0.2 s wait comes first so the check cannot pass on the near-zero speed right at release;
    /// after that it waits until speed is 0.1 or below.
    /// </summary>
    private IEnumerator VelocityCheck()
    {
        yield return new WaitForSeconds(0.2f);
        yield return new WaitUntil(() => _rigidbody.velocity.magnitude <= 0.1f);

        var meshCollider = _collider as MeshCollider;
        
        if (meshCollider == null)
            yield break;

        // Once settled the body goes kinematic, the doors get their colliders back and a solid
        // mesh returns to non-convex.
        _rigidbody.isKinematic = true;
        
        foreach (var interactable in interactables)
        {
            interactable.EnableColliders();
        }

        if (!meshCollider.isTrigger)
        {
            meshCollider.convex = false;
        }

        // Contents unfreeze by door layout: one open door frees all storages, equal counts pair
        // door i with storage i, otherwise every door must be open. With two doors and two
        // storages and only door 0 open, only storage 0 unfreezes.
        if (interactables.Count == 1)
        {
            if (interactables[0].IsOpen)
            {
                foreach (var basicStorage in basicStorages)
                {
                    basicStorage.UnFreezeObjects();
                }
            }
        }
        else if (interactables.Count == basicStorages.Count)
        {
            for (int i = 0; i < basicStorages.Count; i++)
            {
                var basicStorage = basicStorages[i];
                if (interactables[i].IsOpen)
                {
                    basicStorage.UnFreezeObjects();
                }
            }
        }
        else if (interactables.All(interactable => interactable.IsOpen))
        {
            foreach (var basicStorage in basicStorages)
            {
                basicStorage.UnFreezeObjects();
            }
        }
        
        Debug.Log("end of velocity : " + gameObject.name);
    }

    /// <summary>
    /// Kinematic is set before convex is turned off, since a non-convex mesh collider is only
    /// allowed on a kinematic body.
    /// </summary>
    public void DoorOpened() {
        var meshCollider = _collider as MeshCollider;
        if (meshCollider != null)
        {
            _rigidbody.isKinematic = true;
            meshCollider.convex = false;    
        }
        

        foreach (var basicStorage in basicStorages)
        {
            basicStorage.UnFreezeObjects();
            basicStorage.ShowAllObjects();
            basicStorage.EnableCollider();
        }
    }

    /// <summary>
    /// Freezes and hides every storage's contents and keeps the carrier kinematic with a convex
    /// mesh.
    /// </summary>
    public void DoorClosed() {
        foreach (var basicStorage in basicStorages)
        {
            basicStorage.FreezeObjects();
            basicStorage.HideAllObjects();
            var meshCollider = _collider as MeshCollider;
            if (meshCollider != null)
            {
                _rigidbody.isKinematic = true;
                meshCollider.convex = true;
            }
        }
    }

    public void DisableConvex()
    {
        var meshCollider = _collider as MeshCollider;
        if (meshCollider != null)
        {
            _rigidbody.isKinematic = true;
            meshCollider.convex = false;
        }
    }

    /// <summary>
    /// False when there are no basic storages.
    /// </summary>
    public bool DoesContainObject(StorableObject storableObject) => basicStorages.Any(b => b.DoesContainObject(storableObject));

    public bool HasThatContainer(BasicStorage basicStorage) => basicStorages.Contains(basicStorage);
    /// <summary>
    /// Returns -1 for a storage not on this object.
    /// </summary>
    public int GetStorageIndex(BasicStorage basicStorage) => basicStorages.IndexOf(basicStorage);
}
