/*
 * Singleton that holds every house controller and bed. Start applies the saved purchase flags to
 * the controllers by position, so the i-th flag belongs to the i-th controller. Purchase writes
 * that flag back. The bed methods turn the saved current bed id into a spawn point or forward a
 * call to every bed.
 */
using System.Collections.Generic;
using UnityEngine;

public class HousePurchasingManager : MonoBehaviour
{
    public static HousePurchasingManager instance;

    [SerializeField] private List<HousePurchasingController> housePurchasingControllers = new List<HousePurchasingController>();
    [SerializeField] private List<Bed> beds = new List<Bed>();
    [SerializeField] private GameData gameData;

    /// <summary>
    /// The first instance becomes the singleton, and any later copy destroys its own GameObject.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            return;
        }
        Destroy(gameObject);
    }
    private void Start()
    {
        // The loop runs over the saved flags, so controllers past the end of purchasedHouses are
        // never checked.
        for (int i = 0; i < gameData.purchasedHouses.Count; i++)
        {
            housePurchasingControllers[i].Check(gameData.purchasedHouses[i]);
        }
    }

    public void Purchase(HousePurchasingController controller)
    {
        // The flag slot is the controller's position in the inspector list, so that list order is
        // what ties a house to its saved flag.
        int index = housePurchasingControllers.IndexOf(controller);
        gameData.purchasedHouses[index] = true;
    }

    public Transform GetCurrentBedPosition()
    {
        // currentBedId, which HousePurchasingController.Buy sets from houseIndex, picks the bed by
        // its position in beds.
        return beds[gameData.currentBedId].PlayerSpawnPoint;
    }

    public List<Vector3> GetHousePositions()
    {
        List<Vector3> vector3s = new List<Vector3>();
        foreach (var bed in beds)
        {
            vector3s.Add(bed.PlayerSpawnPoint.position);
        }

        return vector3s;
    }

    public void FixBeds()
    {
        foreach (var bed in beds)
        {
            bed.FixLayer();
        }
    }
    public void DeactiveBeds()
    {
        foreach (var bed in beds)
        {
            bed.DeActive();
        }
    }
}
