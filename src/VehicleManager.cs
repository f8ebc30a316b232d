using System.Collections.Generic;
using System.Linq;
using Managers;
using UnityEngine;

/// <summary>
/// Places the player's cars at their saved positions and keeps their records: the gallery models
/// in gameData.cars (isPurchased) and the cars found in units in gameData.ownedVehicles. Each car's
/// CarIdentifier.itemData is its record, so a listing and a position are saved with it.
/// </summary>
public class VehicleManager : MonoBehaviour
{
    public static VehicleManager Instance;

    [SerializeField] private GameData gameData;

    /// <summary>
    /// One prefab per car name (CarIdentifier.carData.itemData.name).
    /// </summary>
    [SerializeField] private List<GameObject> carPrefabs = new List<GameObject>();

    [Header("Auction")]
    [SerializeField] private float auctionCarDistance = 20f;
    [SerializeField] private Transform auctionCarPoint;

    private List<GameObject> cars = new List<GameObject>();

    private GameObject auctionCar;
    private Vector3 auctionCarPos;
    private Quaternion auctionCarRot;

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
        foreach (var item in gameData.cars.Where(x => x.isPurchased))
        {
            PlaceCar(item);
        }

        if (gameData.vehicleWasOwned)
        {
            foreach (var item in gameData.ownedVehicles)
            {
                PlaceCar(item);
            }
        }
    }

    private void PlaceCar(Item item)
    {
        var prefab = carPrefabs.First(x => x.GetComponent<CarIdentifier>().carData.itemData.name == item.name);
        var car = Instantiate(prefab, item.pos, Quaternion.Euler(item.rot));
        car.GetComponent<CarIdentifier>().itemData = item;
        cars.Add(car);

        // A car saved on sale comes back on sale in its area.
        if (item.state == ItemState.FOR_SALE)
        {
            FindObjectsOfType<CarSaleAreaController>().First(x => x.Id == item.saleAreaId).LoadSale(car);
        }
    }

    public void SaveCars()
    {
        foreach (var car in cars)
        {
            var item = car.GetComponent<CarIdentifier>().itemData;
            // A car moved away for an auction is saved where it was parked.
            if (car == auctionCar)
            {
                item.pos = auctionCarPos;
                item.rot = auctionCarRot.eulerAngles;
                continue;
            }
            item.pos = car.transform.position;
            item.rot = car.transform.eulerAngles;
        }
    }

    /// <summary>
    /// The gallery models, in gameData.cars order; isPurchased tells the owned ones.
    /// </summary>
    public List<Item> GetGalleryCars()
    {
        return gameData.cars;
    }

    public int GetCarCount()
    {
        return gameData.cars.Count(x => x.isPurchased) + gameData.ownedVehicles.Count;
    }

    /// <summary>
    /// The caller records the car first: a bought gallery model as purchased in gameData.cars, a car
    /// found in a unit as a name-only entry in gameData.ownedVehicles, which takes the car's data here.
    /// </summary>
    public void AddCarToOwnedVehicles(GameObject car)
    {
        var identifier = car.GetComponent<CarIdentifier>();
        var carName = identifier.carData.itemData.name;

        var item = gameData.cars.FirstOrDefault(x => x.name == carName && x.isPurchased && !IsPlaced(x));
        if (item == null)
        {
            var index = gameData.ownedVehicles.FindLastIndex(x => x.name == carName);
            item = identifier.carData.itemData.Clone();
            item.isPurchased = true;
            gameData.ownedVehicles[index] = item;
        }

        identifier.itemData = item;
        cars.Add(car);
    }

    private bool IsPlaced(Item item)
    {
        return cars.Any(x => x.GetComponent<CarIdentifier>().itemData == item);
    }

    /// <summary>
    /// The record itself is dropped by SaveManager.RemoveCar.
    /// </summary>
    public void RemoveCarToOwnedVehicles(GameObject car)
    {
        cars.Remove(car);
    }

    /// <summary>
    /// The car the player came with, parked at the unit, would stand in the auction scene: it waits
    /// at the auction point until ShowBackCar.
    /// </summary>
    public void ChangeCarPosForAuction(Transform storage)
    {
        auctionCar = cars
            .Where(x => Vector3.Distance(x.transform.position, storage.position) < auctionCarDistance)
            .OrderBy(x => Vector3.Distance(x.transform.position, storage.position))
            .FirstOrDefault();

        if (auctionCar == null) return;

        auctionCarPos = auctionCar.transform.position;
        auctionCarRot = auctionCar.transform.rotation;
        auctionCar.transform.SetPositionAndRotation(auctionCarPoint.position, auctionCarPoint.rotation);
    }

    public void ShowBackCar()
    {
        if (auctionCar == null) return;

        auctionCar.transform.SetPositionAndRotation(auctionCarPos, auctionCarRot);
        auctionCar = null;
    }
}
