/*
 * Drives a handheld price scanner. Equipping poses the tool, and Use casts a ray from the main
 * camera to start a timed scan of an unscanned item that the tool level can read. During the scan,
 * a coroutine flickers random prices and a tween wobbles the effect object. When the UseDone
 * invoke fires, the item is marked scanned and its real price appears. UnUse cancels a scan in
 * progress. The fields objectGrabbable, coroutine and isDone carry state between these calls, so
 * UseDone acts on the item the last Use stored.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class PriceScannerController : MonoBehaviour
{
    private GameData gameData;

    [SerializeField]
    private ItemPickupController ItemPickupController;

    #region Visibility Items
    [Header("Visibility Items")]
    [SerializeField]
    private Transform toolObject;

    [SerializeField]
    private Transform equipTarget;

    [SerializeField]
    private Transform unEquipTarget;
    #endregion

    #region PropertyComponents
    [Header("Poroperties")]
    [SerializeField]
    private float _usingTime = 2;

    public float UsingTime
    {
        get => _usingTime;
    }
    #endregion

    #region Effect Items
    [Header("Effect Items")]
    [SerializeField]
    private TextMeshProUGUI scannerText;

    [SerializeField]
    private Transform effectObjectTransform;

    [SerializeField]
    private List<GameObject> effectObjects;
    #endregion

    [SerializeField]
    private int levelOfItem;

    [SerializeField]
    private LayerMask layerMask;

    private RaycastHit raycastHit;

    private Transform camT;
    private ObjectGrabbable objectGrabbable;

    private Coroutine coroutine;
    private Coroutine endCoroutine;


    private void Awake()
    {
        // The camera is cached once, and Use aims from its position and forward vector.
        camT = Camera.main.transform;
    }

    private void Start()
    {
        gameData = Managers.SaveManager.Instance.GetGameData();
    }

    public void Equip()
    {
        // The pickup controller is told a tool is in use before the tool appears at its held pose.
        ItemPickupController.ToolUsing();
        toolObject.position = equipTarget.position;
        toolObject.rotation = equipTarget.rotation;
        toolObject.gameObject.SetActive(true);
    }

    public void UnEquip()
    {
        ItemPickupController.ToolUnUsing();
        toolObject.gameObject.SetActive(false);
        toolObject.position = unEquipTarget.position;
        toolObject.rotation = unEquipTarget.rotation;
    }

    public void Use()
    {
        // The readout shows dashes first, and a ray that misses returns with the dashes still
        // there.
        scannerText.text = "----";

        // Only hits within 3.5 units on layerMask count.
        if (!Physics.Raycast(camT.position, camT.forward, out raycastHit, 3.5f, layerMask))
            return;

        if(raycastHit.transform.TryGetComponent(out objectGrabbable))
        {
            // The rarity, as an integer, must not exceed the saved scanner level; an item already
            // scanned falls to the next branch instead.
            if((int)objectGrabbable.StorableObject.ItemData.rarity <= gameData.scannerToolLevel && !objectGrabbable.StorableObject.ItemData.isScanned)
            {
                // UnUse first resets any earlier scan, cancelling its pending UseDone and stopping
                // its flicker.
                UnUse();
                effectObjectTransform.gameObject.SetActive(true);
                Managers.SoundManager.Instance.PlaySoundWLoop(Sound.Scan);
                // This is an endless yoyo rotation to 30 degrees, which UseDone and UnUse kill
                // before resetting the angle.
                effectObjectTransform.DOLocalRotate(Vector3.right * 30, 0.5f).SetEase(Ease.OutSine).SetLoops(-1, LoopType.Yoyo);

                // UseDone fires after the using time unless UnUse cancels it first, and the UI
                // fill runs for the same length.
                Invoke(nameof(UseDone), _usingTime);
                UserToolManager.Instance.UseFill(_usingTime);

                coroutine = StartCoroutine(Scanning());
            }
            else if (objectGrabbable.StorableObject.ItemData.isScanned)
            {
                // Setting isDone keeps this price on screen when the next UnUse would otherwise
                // replace it.
                isDone = true;
                NotificationController.instance.SetNotification("AlreadyScanned");
                // The price comes from the item's base price and condition, the same figure
                // UseDone displays.
                scannerText.text = "$" + CustomerRateController.Instance.GetPrice(objectGrabbable.StorableObject.ItemData.basePrice, objectGrabbable.StorableObject.ItemData.situationType).ToString();
            }
            else
            {
                NotificationController.instance.SetNotification("NeedToolUpgrade");
                scannerText.text = "$???";
            }
        }
    }

    private IEnumerator Scanning()
    {
        while(true)
        {
            // A new random figure is written only while the text is hidden, so each appearance
            // shows a different fake price. The toggle every 0.3 seconds keeps it blinking until
            // the coroutine is stopped.
            if(!scannerText.gameObject.activeSelf)
                scannerText.text = "$" + UnityEngine.Random.Range(10f, 3000f).ToString("F0");

            scannerText.gameObject.SetActive(!scannerText.gameObject.activeSelf);
            yield return new WaitForSeconds(.3f);
        }
    }

    private bool isDone;

    public void UseDone()
    {
        // Both the flicker and any earlier burst animation stop before the new burst starts.
        if(coroutine != null)
            StopCoroutine(coroutine);

        if(endCoroutine != null)
            StopCoroutine(endCoroutine);

        Managers.SoundManager.Instance.PlaySound(Sound.ScanEnd);
        endCoroutine = StartCoroutine(ScannedAnim(objectGrabbable.transform));

        effectObjectTransform.gameObject.SetActive(false);
        effectObjectTransform.DOKill();
        effectObjectTransform.localEulerAngles = Vector3.left * 30;
        // Once the item is marked scanned, later Use calls show its price straight away.
        objectGrabbable.StorableObject.ItemData.isScanned = true;
        if (!gameData.tutorialPlayed)
        {
            // Tutorial step 13 advances only while the tutorial has not been played.
            if(gameData.tutorialIndex == 13)
            {
                TutorialManagerScript.Instance.ChangeCurrentTutorialProgress();
            }
        }
        isDone = true;
        ItemScannerManager.Instance.ItemScanned(objectGrabbable.StorableObject.ItemData.name);
        scannerText.gameObject.SetActive(true);
        scannerText.text = "$" + CustomerRateController.Instance.GetPrice(objectGrabbable.StorableObject.ItemData.basePrice, objectGrabbable.StorableObject.ItemData.situationType).ToString();
        ItemPickupController.RefreshInfo(true);
    }

    private IEnumerator ScannedAnim(Transform _transform)
    {
        // Each effect object is detached into world space at the item and grows from zero to half
        // scale over 0.4 seconds. It then hides and returns under the scanner, and the objects
        // start 0.15 seconds apart.
        foreach(GameObject item in effectObjects)
        {
            item.transform.parent = null;
            // Killing old tweens first lets a new burst reuse objects that are still
            // mid-animation.
            item.transform.DOKill();
            item.transform.position = _transform.position;
            item.transform.localScale = Vector3.zero;
            item.SetActive(true);
            item.transform.DOScale(Vector3.one * 0.5f, 0.4f).OnComplete(() =>
            {
                item.SetActive(false);
                item.transform.localScale = Vector3.zero;
                item.transform.parent = transform;
            });
            yield return new WaitForSeconds(0.15f);
        }
    }

    public void UnUse()
    {
        // Cancelling the invoke means an interrupted scan never marks the item.
        CancelInvoke(nameof(UseDone));
        if(coroutine != null)
        {
            Managers.SoundManager.Instance.StopSound();
            StopCoroutine(coroutine);
        }
        effectObjectTransform.gameObject.SetActive(false);
        effectObjectTransform.DOKill();
        effectObjectTransform.localEulerAngles = Vector3.left * 30;

        // After a finished scan the price stays; otherwise the readout falls back to unknown.
        // isDone is cleared afterwards, so only the first UnUse after a scan keeps the price.
        if(!isDone)
        {
            scannerText.text = "$" + "???";
        }
        isDone = false;
    }
}
