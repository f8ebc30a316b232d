/*
 * Slides a tablet in and out of view. The Tab key, bound through the input manager, opens it with
 * 0.8-second tweens to a fixed pose. Escape closes it back to the pose recorded in Awake and hides
 * it once the move ends.
 */
using DG.Tweening;
using UnityEngine;

public class Tablet : MonoBehaviour
{
    [SerializeField]
    private Transform tab;
    [SerializeField]
    private PlayerController player;
    [SerializeField]
    private ItemPickupController pickupController;

    private Vector3 pos;
    private Vector3 closedPos;
    private Vector3 closedRot;

    private bool isClosed;
    
    private void Awake()
    {
        // The starting pose in the scene becomes the closed pose; the open pose is a fixed local
        // offset with no rotation.
        closedPos = tab.localPosition;
        closedRot = tab.localEulerAngles;
        pos.y = -0.012f;
        pos.z = .2575f;

        isClosed = true;
        tab.gameObject.SetActive(false);    
    }

    private void Start()
    {
        Managers.InputManager.Instance.AssignInputAction(KeyCode.Tab, Equip);
    }

    private void Update()
    {
        // Escape is only checked while the tablet is open.
        if(isClosed)
        {
            return;
        }
        
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            UnEquip();
        }
    }

    public void Equip()
    {
        // While the map, or any screen that replaces the HUD, is open the tablet stays closed.
        if(player.mapIsActive || !MainCanvasManager.Instance.HudIsActive())
        {
            return;
        }
        EventManager.useComputer?.Invoke();
        // Killing running tweens stops an unfinished close from hiding the tablet once its move
        // completes.
        tab.DOKill();
        pickupController.ToolUsing();
        isClosed = false;
        tab.gameObject.SetActive(true);
        MainCanvasManager.Instance.OpenTablet();
        tab.DOLocalMove(pos, 0.8f);
        tab.DOLocalRotate(Vector3.zero, 0.8f);
        player.Tablet(true);
    }

    public void UnEquip()
    {
        pickupController.ToolUnUsing();
        isClosed = true;
        MainCanvasManager.Instance.CloseTablet();
        // The tablet is deactivated only after it has slid back into place.
        tab.DOLocalMove(closedPos, 0.8f).OnComplete(() =>
        {
            tab.gameObject.SetActive(false);
        });
        tab.DOLocalRotate(closedRot, 0.8f);
        player.Tablet(false);
    }
}
