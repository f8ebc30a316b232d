using Managers;
using UnityEngine;

public class CarIdentifier : MonoBehaviour
{
    public ScriptableObjects.StorableObjectData carData;

    public Item itemData;

    /// <summary>
    /// A copy of carData's item, as StorableObject makes, so one car's listing stays its own.
    /// </summary>
    public void Init()
    {
        this.itemData = carData.itemData.Clone();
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
