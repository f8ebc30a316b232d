using Managers;
using UnityEngine;

/// <summary>
/// Puts the price scanner or the repair tool in the player's hand, or puts it away for the bare
/// hand (keys 1, 2 and 3); the tool in hand is used while the left mouse button is held.
/// </summary>
public class UserToolManager : MonoBehaviour
{
    public static UserToolManager Instance;

    [SerializeField] private PriceScannerController priceScannerController;
    [SerializeField] private RepairToolController repairToolController;

    private Tool _currentTool = Tool.Hand;

    private enum Tool
    {
        Hand,
        Scanner,
        RepairTool
    }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        InputManager.Instance.AssignInputAction(KeyCode.Alpha1, UseHand);
        InputManager.Instance.AssignInputAction(KeyCode.Alpha2, UseScanner);
        InputManager.Instance.AssignInputAction(KeyCode.Alpha3, UseRepairTool);
    }

    private void Update()
    {
        // The hand's clicks belong to ItemPickupController.
        if (_currentTool == Tool.Hand)
            return;

        if (Input.GetMouseButtonDown(0))
        {
            Use();
        }
        else if (Input.GetMouseButtonUp(0))
        {
            UnUse();
        }
    }

    public void UseHand()
    {
        UnEquipTool();
        _currentTool = Tool.Hand;
    }

    public void UseScanner()
    {
        UnEquipTool();
        priceScannerController.Equip();
        _currentTool = Tool.Scanner;
    }

    public void UseRepairTool()
    {
        UnEquipTool();
        repairToolController.Equip();
        _currentTool = Tool.RepairTool;
    }

    /// <summary>
    /// The canvas fills over the tool's use time; ItemPickupController empties it on release.
    /// </summary>
    public void UseFill(float time)
    {
        MainCanvasManager.Instance.UseFill(time);
    }

    private void Use()
    {
        if (_currentTool == Tool.Scanner)
        {
            priceScannerController.Use();
        }
        else
        {
            repairToolController.Use();
        }
    }

    private void UnUse()
    {
        if (_currentTool == Tool.Scanner)
        {
            priceScannerController.UnUse();
        }
        else
        {
            repairToolController.UnUse();
        }
    }

    private void UnEquipTool()
    {
        if (_currentTool == Tool.Hand)
            return;

        // A use still running is cancelled before the tool goes away.
        UnUse();
        MainCanvasManager.Instance.UnUse();

        if (_currentTool == Tool.Scanner)
        {
            priceScannerController.UnEquip();
        }
        else
        {
            repairToolController.UnEquip();
        }
    }
}
