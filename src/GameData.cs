/*
 * ScriptableObject holding the player's progress and settings. Items are merged by id through
 * SaveObject and RemoveObject. Storage saves are strings keyed by an id that Helpers extracts.
 * SaveStorages pulls the current saves from StorageManager and replaces any stored save with the
 * same id.
 */
using Managers;
using Storage;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "GameData", menuName = "Data/Game Data")]
public class GameData : ScriptableObject
{
    public float money;

    public int currentBedId;

    public int playerLevel;
    public float currentExp;

    public List<Item> items;
    public List<string> scannedItemsList = new List<string>();

    public List<Item> cars = new List<Item>();
    public bool vehicleWasOwned;

    public List<Item> ownedVehicles = new();

    public List<bool> charackterSkills = new List<bool>();
    public List<bool> tradeSkills = new List<bool>();
    public bool autoSell;
    public int quickSellCount;
    public float skillPoints;
    public int day;

    [Header("Settings Elements")]
    public float mouseSensitivity = 1;
    public float carCamSensitivity = 1;
    public int vsync = 1;

    [Header("Tools Elements")]
    public int repairToolLevel;
    public int scannerToolLevel;

    [Header("House Elements")]
    public List<bool> purchasedHouses = new List<bool>();

    [Header("Bank elements")]
    public bool loanIsActive;
    public float loan;
    public float currentLoan;
    public int loanDay;

    [Header("Daily Report Elements")]
    public float spendings;
    public float eanings;

    [SerializeField]
    private string _personalStorageSave;
    public string PersonalStorageSave => _personalStorageSave;

    public void SavePersonalStorage(string save)
    {
        _personalStorageSave = save;
    }

    public void ClearPersonalStorageSave()
    {
        _personalStorageSave = "";
    }

    public void SaveObject(Item item)
    {
        // Matching is by id only. An existing entry keeps its other fields and takes only the
        // incoming state, while an unknown id appends the passed object itself.
        Item _item = items.FirstOrDefault(x => x.id == item.id);

        if (_item != null)
        {
            _item.state = item.state;
        }
        else
        {
            items.Add(item);
        }
    }

    public void RemoveObject(Item item)
    {
        // A different Item instance with the same id removes the stored entry, and an absent id
        // does nothing.
        Item _item = items.FirstOrDefault(x => x.id == item.id);

        if (_item != null)
        {
            items.Remove(_item);
        }
    }

    [SerializeField] private List<string> _storageSaves = new List<string>();

    public void ClearStorageSaves()
    {
        _storageSaves.Clear();
    }

    public void SaveStorages()
    {
        var storageSaves = StorageManager.Instance.GetStorageSaves();
        foreach (var save in storageSaves)
        {
            var saveId = Helpers.GetStorageIdFromSave(save);
            // Each incoming save replaces the stored one whose extracted id matches by removing it
            // and appending again, so it moves to the end; stored saves with ids not in the
            // incoming set stay.
            var _save = _storageSaves.FirstOrDefault(x => Helpers.GetStorageIdFromSave(x) == saveId);

            if (_save != null)
            {
                _storageSaves.Remove(_save);
            }

            _storageSaves.Add(save);
        }
    }

    public List<string> GetStorageSaves()
    {
        // Returns a new list, so callers can't add or remove stored saves through it.
        return _storageSaves.ToList();
    }

    public void RemoveFarFromGarageItems()
    {
        // The loop walks a ToList copy, so Remove can change items without invalidating the
        // enumerator.
        foreach (var item in items.ToList().Where(item => item.state == ItemState.FarFromGarrage))
        {
            items.Remove(item);
        }
    }

    public string language = "";

    public bool tutorialPlayed = false;
    public int tutorialIndex = 0;

    public int demoDayCount;
    public bool sleepWarningDontShowAgain;
}
