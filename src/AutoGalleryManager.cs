using System.Collections.Generic;
using System.Linq;
using Managers;
using UnityEngine;

/// <summary>
/// The dealership: each gallery car shows a model of gameData.cars that the player can buy; a
/// bought model is delivered where its gallery car stood and joins the owned cars. Models already
/// owned are not shown.
/// </summary>
public class AutoGalleryManager : MonoBehaviour
{
    [SerializeField] private GameData gameData;

    [SerializeField] private List<AutoGalleryCar> galleryCars = new List<AutoGalleryCar>();

    /// <summary>
    /// The drivable car of each gallery car, matched by index.
    /// </summary>
    [SerializeField] private List<GameObject> carPrefabs = new List<GameObject>();

    private void Start()
    {
        for (int i = 0; i < galleryCars.Count; i++)
        {
            galleryCars[i].Init(this, i);
            galleryCars[i].gameObject.SetActive(!GetCarData(i).isPurchased);
        }
    }

    private Item GetCarData(int id)
    {
        return gameData.cars.First(x => x.name == galleryCars[id].data.itemData.name);
    }

    /// <summary>
    /// The dealer does not haggle: the asking price is paid when the player has it.
    /// </summary>
    public void StartToHaggle(float price, int id, Rarity rarity, Transform carTransform)
    {
        if (MoneyManager.Instance.GetMoney() < price)
        {
            NotificationController.instance.SetNotification("NoMoney");
            return;
        }

        MoneyManager.Instance.MoneyDiscount(price);

        GetCarData(id).isPurchased = true;

        var car = Instantiate(carPrefabs[id], carTransform.position, carTransform.rotation);
        VehicleManager.Instance.AddCarToOwnedVehicles(car);

        galleryCars[id].Purcashed();
        galleryCars[id].gameObject.SetActive(false);

        LevelManager.instance.ExpEarned("BoughtACar", LevelManager.instance.expData.carBuyExp);
    }
}
