/*
 * Lets a displayed car be haggled over through its manager and show or hide its info panel; Init
 * must run before Trade, which needs the manager and id.
 */
using ScriptableObjects;
using UnityEngine;

public class AutoGalleryCar : MonoBehaviour
{
    private int id;
    private AutoGalleryManager manager;
    public StorableObjectData data;
    [SerializeField] private GameObject carPrefab;

    public void Init(AutoGalleryManager _manager, int _id)
    {
        id = _id;
        manager = _manager;
    }
    public void Trade()
    {
        // The asking price is double the base price, so a base of 500 opens haggling at 1000.
        manager.StartToHaggle(data.itemData.basePrice * 2f, id, Rarity.Common, transform);
    }
    public void Purcashed()
    {
        HideInfo();
    }
    public void ShowInfo()
    {
        MainCanvasManager.Instance.OpenCarInfoPanel(data.itemData.name, data.itemData.basePrice * 2f, data.itemData.description, false);
    }
    public void HideInfo()
    {
        MainCanvasManager.Instance.HideCarInfoPanel();
    }
}
