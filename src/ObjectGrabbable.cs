using UnityEngine;

/// <summary>
/// Lets the player pick an item up: while held it follows the grab point in front of the camera.
/// </summary>
public class ObjectGrabbable : MonoBehaviour
{
    public ItemPickupController controller;

    [SerializeField] private float lerpSpeed = 10f;

    private StorableObject _storableObject;
    private Rigidbody _rigidbody;
    private Transform _objectGrabPointTransform;

    public StorableObject StorableObject => _storableObject;

    private void Awake()
    {
        _storableObject = GetComponent<StorableObject>();
        _rigidbody = GetComponent<Rigidbody>();
    }

    private void Update()
    {
        if (_objectGrabPointTransform == null)
            return;

        var newPosition = Vector3.Lerp(transform.position, _objectGrabPointTransform.position, Time.deltaTime * lerpSpeed);
        _rigidbody.MovePosition(newPosition);
    }

    /// <summary>
    /// The item refuses the grab when it is locked (frozen in a container, or on a yard sale slot
    /// and not bought).
    /// </summary>
    public bool Grab(Transform objectGrabPointTransform, ItemPickupController itemPickupController)
    {
        if (!_storableObject.Grab(_storableObject.ItemData.itemType == ItemType.Box))
            return false;

        _storableObject.ObjectGrabbed();
        _rigidbody.useGravity = false;
        _objectGrabPointTransform = objectGrabPointTransform;
        controller = itemPickupController;

        return true;
    }

    public void Drop()
    {
        Release();
    }

    /// <summary>
    /// Throws the item along the grab point's forward, the direction the player looks.
    /// </summary>
    public void Push(float force)
    {
        var direction = _objectGrabPointTransform.forward;
        Release();
        _rigidbody.AddForce(direction * force, ForceMode.Impulse);
    }

    private void Release()
    {
        // A refused grab leaves nothing to let go of.
        if (_objectGrabPointTransform == null)
            return;

        _objectGrabPointTransform = null;
        controller = null;
        _rigidbody.useGravity = true;
        _storableObject.ObjectRelease();
    }

    public float GetBaseValue()
    {
        return _storableObject.ItemData.basePrice;
    }

    /// <summary>
    /// The price shows only once the item is scanned; an item on a yard sale slot, not yet bought,
    /// shows the slot's asking price.
    /// </summary>
    public void ShowInfo()
    {
        var item = _storableObject.ItemData;
        var slot = GetComponentInParent<YardSale.YardSaleSlot>();
        var price = slot && _storableObject.IsLocked()
            ? slot.Price.ToString("F0")
            : item.isScanned
            ? CustomerRateController.Instance.GetPrice(item.basePrice, item.situationType).ToString()
            : "???";

        HoverInfoController.instance.ShowInfo(item.name, item.rarity, item.description, item.itemType.ToString(),
            item.situationType, price);
    }

    public void HideInfo()
    {
        HoverInfoController.instance.HideInfo();
    }

    /// <summary>
    /// Redraws the card with the new condition.
    /// </summary>
    public void Repaired()
    {
        ShowInfo();
    }
}
