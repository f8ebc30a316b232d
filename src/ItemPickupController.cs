/*
 * Player-side interaction driven by a 3.5-unit ray from the main camera. Every frame the ray over
 * pickUpLayerMask updates hover info for InteractInfo and ObjectGrabbable hits while nothing is
 * held. Releasing the left mouse button either grabs or uses what the ray hits, or, when an object
 * is held, drops it or pushes it depending on how long the button was held. E and Q, bound through
 * InputManager, trigger interactables on interactableLayerMask and quick-sell the aimed object.
 * objectGrabbable is the held object and is kept in step with playerController.objectGrab.
 */
using UnityEngine;
using Random = System.Random;

public class ItemPickupController : MonoBehaviour
{
    [SerializeField] private Transform playerCameraTransform;
    [SerializeField] private Transform objectGrabPointTransform;
    [SerializeField] private LayerMask pickUpLayerMask;
    [SerializeField] private LayerMask interactableLayerMask;

    private PlayerController playerController;
    private ObjectGrabbable objectGrabbable;
    /// <summary>
    /// Last ObjectGrabbable hit by a hover ray; RefreshInfo acts on it.
    /// </summary>
    private ObjectGrabbable objectGrabbableForInfo;
    /// <summary>
    /// The ObjectGrabbable whose hover info is currently shown.
    /// </summary>
    private ObjectGrabbable lastObjectGrabbable;
    private InteractInfo info;
    private AutoGalleryCar autoGalleryCar;
    private Bed bed;
    private CarDoor carDoor;
    private bool toolEquiped = false;
    /// <summary>
    /// Seconds the left button has been held while carrying an object; it decides drop or push and
    /// the push strength.
    /// </summary>
    private float timer;
    /// <summary>
    /// Upper bound of the push strength.
    /// </summary>
    private float force = 12f;
    /// <summary>
    /// Whether the fill indicator has been started for the current hold.
    /// </summary>
    private bool filling;
    private AutoGalleryCar galleryCar;


    private void Awake()
    {
        playerController = GetComponent<PlayerController>();
        playerCameraTransform = Camera.main.transform;
    }

    private void Start()
    {
        Managers.InputManager.Instance.AssignInputAction(KeyCode.E, CheckInteractable);
        Managers.InputManager.Instance.AssignInputAction(KeyCode.Q, QuickSellObject);
    }

    private void Update()
    {
        // While the player cannot grab, everything is skipped, including hover info updates.
        if (playerController.CantGrab)
            return;

        // The timer only runs while an object is already held. Grabbing itself happens on release,
        // so the first click never counts toward a push.
        if (Input.GetMouseButton(0) && objectGrabbable)
        {
            if (!objectGrabbable.controller) return;
            timer += Time.deltaTime;
            // After 0.38 s of holding, the 1.5 s fill indicator starts once per hold.
            if (timer > 0.38f && !filling)
            {
                filling = true;
                MainCanvasManager.Instance.UseFill(1.5f);
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            CheckObjectGrabbable();
            MainCanvasManager.Instance.UnUse();
            filling = false;
        }

        float pickUpRange = 3.5f;
        // Hover handling runs only when the ray hits and nothing is held.
        if (Physics.Raycast(playerCameraTransform.position, playerCameraTransform.forward, out RaycastHit raycastHit, 
                pickUpRange,
                pickUpLayerMask) && !objectGrabbable)
        {
            // The InteractInfo prompt is swapped only when the hit changes, so ShowInfo is not
            // called again every frame.
            if (raycastHit.transform.TryGetComponent(out InteractInfo info))
            {
                if (this.info && this.info != info)
                {
                    this.info.HideInfo();
                }

                if (this.info != info)
                {
                    this.info = info;
                    this.info.ShowInfo();
                }
            }
            else if(this.info)
            {
                this.info.HideInfo();
                this.info = null;
            }

            if (objectGrabbable) return;
            if (raycastHit.transform.TryGetComponent(out objectGrabbableForInfo))
            {
                // Info for a newly aimed grabbable replaces the old one, and the first one is
                // shown outright.
                if (lastObjectGrabbable != null && objectGrabbableForInfo != lastObjectGrabbable)
                { 
                    lastObjectGrabbable.HideInfo();
                    objectGrabbableForInfo.ShowInfo();
                }

                if (lastObjectGrabbable == null)
                {
                    objectGrabbableForInfo.ShowInfo();
                }

                lastObjectGrabbable = objectGrabbableForInfo;
                
            }
            else if(lastObjectGrabbable)
            {
                lastObjectGrabbable.HideInfo();
                lastObjectGrabbable = null;
            }
        }
        else
        {
            // Reached when the ray misses or an object is held. Clearing grabbable info returns
            // early, so a stale InteractInfo prompt is hidden one frame later.
            if (lastObjectGrabbable && !objectGrabbable)
            {
                lastObjectGrabbable.HideInfo();
                lastObjectGrabbable = null;
                return;
            }
            
            if (this.info)
            {
                this.info.HideInfo();
                this.info = null;
            }
        }
    }

    private void CheckObjectGrabbable()
    {
        // With a tool equipped, a release neither grabs nor drops.
        if (toolEquiped) return;
        if (!objectGrabbable)
        {
            float pickUpRange = 3.5f;
            if (Physics.Raycast(playerCameraTransform.position, playerCameraTransform.forward, out RaycastHit raycastHit
                    , pickUpRange,
                    pickUpLayerMask))
            {
                if (raycastHit.transform.TryGetComponent(out objectGrabbable))
                {
                    playerController.objectGrab = objectGrabbable.Grab(objectGrabPointTransform, this);
                    // A failed grab clears the reference so the next click does not count as a
                    // drop; an item on sale says so.
                    if (!playerController.objectGrab)
                    {
                        if (objectGrabbable.StorableObject.ItemData.state == ItemState.Stored)
                            NotificationController.instance.SetNotification("OnSaleWarning");
                        objectGrabbable = null;
                    }
                }
                else 
                    if (raycastHit.transform.TryGetComponent(out autoGalleryCar))
                    {
                        autoGalleryCar.Trade();
                    }
                    else if(raycastHit.transform.TryGetComponent(out bed))
                    {
                        bed.Sleep();
                    }
                    else if (raycastHit.transform.TryGetComponent(out CarSaleSignController signController))
                    {
                        signController.EditSign();
                    }
                    else if(raycastHit.transform.TryGetComponent(out CarSaleNpcController npcController))
                    {
                        npcController.Haggle();
                    }
                    else if (raycastHit.transform.TryGetComponent(out StationController stationController))
                    {
                        stationController.ShowStations();
                    }
                    else if (raycastHit.transform.TryGetComponent(out CarMystBlankedController blankedController))
                    {
                        blankedController.ShowCar();
                    }
            }

        }
        else
        {
            // Holding shorter than 0.33 s drops the object and anything longer pushes it, so
            // between 0.33 and 0.38 s a push happens before the fill indicator appears.
            if (timer < 0.33f)
            {
                Drop();
            }
            else
            {
                Push();
            }

            timer = 0;
            // Clearing this makes the hover code show info again on the next frame.
            lastObjectGrabbable = null;
        }
    }

    private void QuickSellObject()
    {
        // Each quick sale uses up one of the saved quick-sell charges, and with none left Q does
        // nothing.
        if (Managers.SaveManager.Instance.GetGameData().quickSellCount <= 0) return;
        float pickUpRange = 3.5f;
        if (Physics.Raycast(playerCameraTransform.position, playerCameraTransform.forward, out RaycastHit raycastHit, 
                pickUpRange,
                pickUpLayerMask) && raycastHit.transform.TryGetComponent(out ObjectGrabbable quickSold))
        {
            Managers.SaveManager.Instance.GetGameData().quickSellCount--;
            float price = quickSold.GetBaseValue();
            
            // With skill flag 9 the price grows by valueablePersonProfit percent: a base value of
            // 200 with a profit of 10 pays 200 + 2 × 10 = 220.
            if (Managers.SaveManager.Instance.GetGameData().charackterSkills[9])
            {
                price = quickSold.GetBaseValue() + (price/100f)*SkillManager.Instance.characterUpgradesData.valueablePersonProfit;
            }
            
            Managers.MoneyManager.Instance.MoneyIncrease(price);
            quickSold.HideInfo();
            quickSold.StorableObject.DestroyObject();
            // If the sold object was the one held, the reference is cleared so the next release
            // does not act on it.
            if (quickSold == objectGrabbable)
                objectGrabbable = null;
        }
    }

    /// <summary>
    /// Unlike the release chain, E calls every matching component on the hit object, not just the
    /// first one.
    /// </summary>
    private void CheckInteractable()
    {
        float pickUpRange = 3.5f;
        if (Physics.Raycast(playerCameraTransform.position, playerCameraTransform.forward, out RaycastHit raycastHit, 
                pickUpRange,
                interactableLayerMask))
        {
            if (raycastHit.transform.TryGetComponent(out Storage.Interactables.InteractableBase interactable))
            {
                interactable.Interact();
            } 
            
            if (raycastHit.transform.TryGetComponent(out carDoor))
            {
                carDoor.Open();
            }

            if (raycastHit.transform.TryGetComponent(out BidStarter bidStarter))
            {
                bidStarter.StartTheBid();
            } 
            
            if (raycastHit.transform.TryGetComponent(out HousePurchasingController purchasingController))
            {
                purchasingController.Buy();
            }

            if (raycastHit.transform.TryGetComponent(out AutoGalleryCar autoGalleryCar))
            {
                autoGalleryCar.Trade();
            }
        }
    }

    public void Drop()
    {
        // Called mid-hold by ToolUsing, so a running fill indicator and timer are reset here.
        if (filling)
        {
            timer = 0;
            MainCanvasManager.Instance.UnUse();
            filling = false;
        }
        
        objectGrabbable.Drop();
        objectGrabbable = null;
        playerController.objectGrab = false;
    }

    public void Push()
    {
        // The force is force × timer / 1.5 clamped to [1, 12]: 0.35 s gives 2.8, 0.9 s gives 7.2
        // and 1.5 s or more gives 12.
        objectGrabbable.Push(Mathf.Clamp(force * timer / 1.5f,1, force));
        objectGrabbable = null;
        playerController.objectGrab = false;
        timer = 0;
    }

    /// <summary>
    /// Equipping a tool drops any held object and blocks grabbing until ToolUnUsing.
    /// </summary>
    public void ToolUsing()
    {
        toolEquiped = true;
        if (objectGrabbable)
        {
            Drop();
            lastObjectGrabbable = null;
        }
    }
    public void ToolUnUsing()
    {
        toolEquiped = false;
    }

    /// <summary>
    /// Without the scanner flag, the last hovered object gets Repaired. With it, that object's info
    /// is shown again.
    /// </summary>
    public void RefreshInfo(bool isScanner = false)
    {
        if (objectGrabbableForInfo && !isScanner)
        {
            objectGrabbableForInfo.Repaired();
            return;
        }
        if (objectGrabbableForInfo)
            objectGrabbableForInfo.ShowInfo();
    }
}
