using Managers;
using UnityEngine;

public class CarIdentifier : MonoBehaviour
{
    public ScriptableObjects.StorableObjectData carData;

    public Item itemData;

    /// <summary>
    /// itemData is the same reference held by carData, so edits through either show in both.
    /// </summary>
    public void Init()
    {
        this.itemData = carData.itemData;
    }

    public void ChangeDescAndPrice()
    {
        this.itemData.description = carData.itemData.description;
        this.itemData.basePrice = carData.itemData.basePrice;       
    }

    public void ShowInfo()
    {
        MainCanvasManager.Instance.OpenCarInfoPanel(itemData.name, itemData.basePrice, itemData.description, true);
    }

    public void HideCarInfo()
    {
        MainCanvasManager.Instance.HideCarInfoPanel();
    }   
}
