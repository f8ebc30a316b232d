/*
 * Drives a repair tool. Use casts a 3.5-unit ray from the main camera at an item. If the item's
 * condition is within the saved repair level and not already Perfect, Use starts the repair
 * animation and schedules UseDone after the using time. UseDone sets the item's new condition, and
 * 0.4 seconds later the item info refreshes and the end sound plays; UnUse cancels a pending
 * repair.
 */
using UnityEngine;

public class RepairToolController : MonoBehaviour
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
    private float usingTime = 2;
    #endregion

    [SerializeField]
    private Animator animator;

    [SerializeField]
    private int levelOfItem;

    [SerializeField]
    private LayerMask layerMask;

    private RaycastHit raycastHit;

    private Transform camT;
    private ObjectGrabbable objectGrabbable;
    private Transform repairingObject;

    private void Awake()
    {
        camT = Camera.main.transform;
    }

    private void Start()
    {
        gameData = Managers.SaveManager.Instance.GetGameData();
    }

    public void Equip()
    {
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
        if (!Physics.Raycast(camT.position, camT.forward, out raycastHit, 3.5f, layerMask))
            return;

        if (raycastHit.transform.TryGetComponent(out objectGrabbable))
        {
            // Perfect items are refused before the level check is made.
            if (objectGrabbable.StorableObject.ItemData.situationType == SituationType.Perfect)
            {
                NotificationController.instance.SetNotification("MaxCon");
                return;
            }
            
            // The condition's integer value must not exceed the tool level.
            if ((int)objectGrabbable.StorableObject.ItemData.situationType <= gameData.repairToolLevel)
            {
                // The UI fill runs for the same time as the pending UseDone.
                Invoke(nameof(UseDone), usingTime);
                UserToolManager.Instance.UseFill(usingTime);

                DoUseAnim();
            }
            else NotificationController.instance.SetNotification("NeedToolUpgrade");
        }
    }

    public void DoUseAnim() => animator.SetBool("repair", true);

    public void UseDone()
    {
        animator.SetBool("repair", false);
        Debug.Log("Repair End");

        // The info refresh and the sound wait 0.4 seconds after the animation stops.
        Invoke(nameof(EndSound), .4f);

        if (!gameData.tutorialPlayed)
        {
            // Tutorial step 11 advances only while the tutorial has not been played.
            if (gameData.tutorialIndex == 11)
            {
                TutorialManagerScript.Instance.ChangeCurrentTutorialProgress();
            }
        }

        // The condition becomes one above the tool level, whatever it was before. At level 1 an
        // item becomes value 2, which a tool at that level can no longer repair.
        objectGrabbable.StorableObject.ItemData.situationType = (SituationType)(gameData.repairToolLevel + 1);
    }

    private void EndSound()
    {
        ItemPickupController.RefreshInfo(false);
        Managers.SoundManager.Instance.PlaySound(Sound.RepairEnd);
    }

    public void UnUse()
    {
        animator.SetBool("repair", false);
        // Cancelling the invoke leaves the item's condition untouched when a repair is
        // interrupted.
        CancelInvoke(nameof(UseDone));
    }
}
