using System.Collections.Generic;
using System.Linq;
using Managers;
using ScriptableObjects;
using UnityEngine;

namespace Storage
{
    /// <summary>
    /// The player's storage at home: items register here while they lie inside its "Storage"
    /// trigger, are saved in the storage save text and are spawned back at their place on load.
    /// </summary>
    public class PersonalStorage : MonoBehaviour
    {
        public static PersonalStorage Instance;

        public List<StorableObject> _storableObjects = new List<StorableObject>();

        [SerializeField] private StorableObjectHolder storableObjectHolder;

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
            var saveText = SaveManager.Instance.GetPersonalStorageSave();

            if (!string.IsNullOrEmpty(saveText))
            {
                Load(saveText);
            }
        }

        public void AddObject(StorableObject storableObject)
        {
            if (!_storableObjects.Contains(storableObject))
            {
                _storableObjects.Add(storableObject);
            }
        }

        public void RemoveObject(StorableObject storableObject)
        {
            _storableObjects.Remove(storableObject);
        }

        public string GetSaveText()
        {
            var saveDatas = _storableObjects.Select(s => s.GetSaveData()).ToList();

            // An object whose container has left the storage is saved loose, since the save text
            // can only name a parent that is saved with it.
            foreach (var saveData in saveDatas)
            {
                if (saveData.parentStorageIndex != -1 &&
                    !saveDatas.Any(s => s.storableObject.HasThatContainer(saveData.parentStorage)))
                {
                    saveData.parentStorageIndex = -1;
                }
            }

            return Helpers.GetStorageSaveData(0, saveDatas);
        }

        /// <summary>
        /// Sells an item that fell out of the world at its base value while the day's quick sells
        /// last; with the valuable person skill (slot 9) the price gains its percentage.
        /// </summary>
        public bool QuickSell(Item item)
        {
            var gameData = SaveManager.Instance.GetGameData();

            if (gameData.quickSellCount <= 0)
                return false;

            gameData.quickSellCount--;

            var price = item.basePrice;

            if (gameData.charackterSkills[9])
            {
                price += price / 100f * SkillManager.Instance.characterUpgradesData.valueablePersonProfit;
            }

            MoneyManager.Instance.MoneyIncrease(price);

            var storableObject = FindObjectsOfType<StorableObject>().FirstOrDefault(s => s.ItemData == item);

            if (storableObject != null)
            {
                _storableObjects.Remove(storableObject);
                storableObject.DestroyObject();
            }

            return true;
        }

        /// <summary>
        /// An item sold on the web shop leaves the save and the storage.
        /// </summary>
        public void ObjectSold(Item item)
        {
            SaveManager.Instance.RemoveObject(item);

            var storableObject = _storableObjects.FirstOrDefault(s => s != null && s.Id == item.id);

            if (storableObject != null)
            {
                _storableObjects.Remove(storableObject);
                storableObject.DestroyObject();
            }
        }

        private void Load(string saveText)
        {
            // Each spawned object takes back its saved item: the one of the same name that was
            // saved nearest to its position.
            var items = SaveManager.Instance.GetGameData().items.ToList();
            var loadDatas = Helpers.GetLoadDatas(saveText);

            foreach (var loadData in loadDatas)
            {
                var spawnedObject = Instantiate(storableObjectHolder.GetSpecificStorableObject(loadData.prefabName))
                    .GetComponent<StorableObject>();

                var itemName = spawnedObject.StorableObjectData.itemData.name;
                var item = items.Where(i => i.name == itemName)
                    .OrderBy(i => Vector3.Distance(i.pos, loadData.position))
                    .FirstOrDefault();
                items.Remove(item);

                spawnedObject.Init(item);

                spawnedObject.transform.position = loadData.position;
                spawnedObject.transform.eulerAngles = loadData.rotation;

                loadData.storableObject = spawnedObject;

                if (spawnedObject.HasStorage())
                {
                    spawnedObject.InitStorages();
                }

                AddObject(spawnedObject);
            }

            // Every object exists before any is put back inside another.
            foreach (var loadData in loadDatas)
            {
                var parent = loadData.parentPrefabName == ""
                    ? null
                    : loadDatas.FirstOrDefault(x =>
                        x.prefabName == loadData.parentPrefabName && x.position == loadData.parentPosition);

                if (parent != null)
                {
                    parent.storableObject.PutInStorage(loadData.storableObject, loadData.parentStorageIndex);
                }
                else if (!loadData.storableObject.HasStorage())
                {
                    loadData.storableObject.DisableKinematic();
                }
            }
        }
    }
}
