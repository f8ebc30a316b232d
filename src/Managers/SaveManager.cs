/*
 * Keeps one GameData asset in step with a save file in the persistent data folder, stored as JSON
 * scrambled with a repeating XOR key. Awake loads the file or creates it from the asset's current
 * values, and outside the menu scene it then has StorageManager generate storages one frame later.
 * Saving copies each personal storage item's live position and rotation into its record, has
 * VehicleManager save the cars, stores the personal storage text and, unless sleeping, the storage
 * saves, and then writes the file. ResetData rewrites the asset to new-game values and writes it
 * at once.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Assets.SimpleLocalization.Scripts;
using Storage;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Managers
{
    public class SaveManager : MonoBehaviour
    {
        public static SaveManager Instance;

        [SerializeField] private GameData gameData;
        /// <summary>
        /// XOR key for EncryptDecrypt, repeated along the text; if it changes, existing save files
        /// no longer decode to the JSON they were written from.
        /// </summary>
        private static readonly string cilingir = "4672037";

        /// <summary>
        /// Order matters: stale snapshot data is cleared first, then the save is loaded (its vsync
        /// applied), and only then is the saved language applied, or filled in when none was saved.
        /// </summary>
        private void Awake()
        {
            if (Instance == null)
                Instance = this;
            else
                Destroy(gameObject);

            // The last session's snapshots are stale: the units are generated and shot again.
            string path = $"{Application.persistentDataPath}/{Path.DirectorySeparatorChar}/Snapshots";
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }

            LoadData();
            QualitySettings.vSyncCount = gameData.vsync;

            // A null or empty language means no language was saved, so one is picked from the
            // system language.
            if (gameData.language == null || gameData.language == "")
            {
                LocalizationManager.Read();
                switch (Application.systemLanguage)
                {
                    case SystemLanguage.English:
                        LocalizationManager.Language = "English";
                        break;
                    case SystemLanguage.Turkish:
                        LocalizationManager.Language = "Turkish";
                        break;
                    case SystemLanguage.German:
                        LocalizationManager.Language = "German";
                        break;
                    case SystemLanguage.Chinese:
                        LocalizationManager.Language = "Chinese";
                        break;
                    case SystemLanguage.French:
                        LocalizationManager.Language = "French";
                        break;
                    case SystemLanguage.Russian:
                        LocalizationManager.Language = "Russian";
                        break;
                    case SystemLanguage.Japanese:
                        LocalizationManager.Language = "Japanese";
                        break;
                    case SystemLanguage.Korean:
                        LocalizationManager.Language = "Korean";
                        break;
                    case SystemLanguage.Spanish:
                        // The sheet has no Spanish column, so Spanish falls back to English too.
                        LocalizationManager.Language = "English";
                        break;
                    default:
                        LocalizationManager.Language = "English";
                        break;
                }

                // Stored on the asset so that the picked language reaches the file with the next
                // write.
                gameData.language = LocalizationManager.Language;
            }
            else
            {
                LocalizationManager.Language = gameData.language;
            }
        }

        /// <summary>
        /// Waiting one frame lets every scene object run Awake and Start before storages are
        /// generated.
        /// </summary>
        IEnumerator LoadCorotunie()
        {
            yield return null;

            StorageManager.Instance.GenerateStorages();
        }

        void Start()
        {
            // Autosaves every 300 seconds, with the first save after 300 seconds, only outside
            // scene 0 (the main menu holds no items, cars or storages to save).
            if (SceneManager.GetActiveScene().buildIndex != 0)
            {
                // The method is found by its name string, so renaming SavePosAndRotOfItems needs
                // this string changed too.
                InvokeRepeating("SavePosAndRotOfItems", 300f, 300f);
            }
        }

        public void SaveObject(Item item)
        {
            gameData.SaveObject(item);
        }

        public void RemoveObject(Item item)
        {
            gameData.RemoveObject(item);
        }

        public GameData GetGameData()
        {
            return gameData;
        }

        /// <summary>
        /// Deletes the save file, sets the asset back to new-game values, then writes a fresh file
        /// through WriteData. Lists are cleared before they are refilled, so repeated resets never
        /// make them grow.
        /// </summary>
        public void ResetData()
        {
            if (File.Exists(Application.persistentDataPath +
                            Path.DirectorySeparatorChar + "GameData.txt"))
                File.Delete(Application.persistentDataPath +
                            Path.DirectorySeparatorChar + "GameData.txt");

            gameData.items.Clear();

            // Every car goes back to unpurchased, price 0, the description key built from its
            // name, and away from the garage.
            foreach (var car in gameData.cars)
            {
                car.isPurchased = false;
                car.price = 0;
                car.description = "Desc_" + car.name;
                car.state = ItemState.FarFromGarrage;
            }
            
            // The first car becomes the owned starting car at a fixed spawn position and facing,
            // so cars must hold at least one entry.
            gameData.cars[0].isPurchased = true;
            gameData.cars[0].pos = new Vector3(238f, -0.1414022f, -24f);
            gameData.cars[0].rot = Vector3.up * -90f;
            gameData.ownedVehicles.Clear();
            gameData.vehicleWasOwned = false;

            gameData.purchasedHouses.Clear();
            for (var i = 0; i < 2; i++)
            {
                gameData.purchasedHouses.Add(false);
            }

            gameData.money = 750f;
            gameData.day = 0;

            // Clears both the saves for generated storages and the personal storage save.
            ClearStorageSaves();
            gameData.ClearPersonalStorageSave();
            gameData.scannedItemsList.Clear();
            gameData.currentBedId = 0;
            gameData.tutorialPlayed = false;
            gameData.tutorialIndex = 0;

            gameData.loanIsActive = false;
            gameData.loan = 0f;
            gameData.loanDay = 0;
            gameData.currentLoan = 0f;

            gameData.skillPoints = 0;
            gameData.playerLevel = 0;
            gameData.currentExp = 0f;

            gameData.charackterSkills.Clear();
            for (var i = 0; i < 10; i++)
            {
                gameData.charackterSkills.Add(false);
            }

            gameData.tradeSkills.Clear();
            for (var i = 0; i < 10; i++)
            {
                gameData.tradeSkills.Add(false);
            }

            gameData.autoSell = false;

            gameData.quickSellCount = 0;

            gameData.spendings = 0.0f;
            gameData.eanings = 0.0f;

            gameData.repairToolLevel = 0;
            gameData.scannerToolLevel = 0;

            gameData.demoDayCount = 0;

            // WriteData rather than SaveData, so no live scene objects are gathered back into the
            // reset data.
            WriteData();
        }

        /// <summary>
        /// Restarting the timer on each save keeps the next autosave 300 seconds after the latest
        /// save: a manual save at 250 seconds moves the next autosave from 300 to 550.
        /// </summary>
        public void SavePosAndRotOfItems()
        {
            CancelInvoke("SavePosAndRotOfItems");
            InvokeRepeating("SavePosAndRotOfItems", 300f, 300f);

            // Destroyed items compare equal to null; they are gathered here and removed after the
            // loop, because removing from the list while it is being enumerated would throw.
            List<StorableObject> nullItemsList = new List<StorableObject>();

            foreach (var item in PersonalStorage.Instance._storableObjects)
            {
                if (item != null)
                {
                    // Copies the live transform into the item's record before it is written.
                    item.ItemData.pos = item.transform.position;
                    item.ItemData.rot = item.transform.eulerAngles;
                }
                else
                {
                    nullItemsList.Add(item);
                }
            }

            foreach (var item in nullItemsList)
            {
                PersonalStorage.Instance._storableObjects.Remove(item);
            }

            VehicleManager.Instance.SaveCars();
            SaveData();

            MainCanvasManager.Instance.ShowSaveAnim();
        }

        /// <summary>
        /// Same gathering as the autosave, but the autosave timer is cancelled and not restarted,
        /// and sleep goes on to SaveData.
        /// </summary>
        public void SavePosAndRotOfItems(bool sleep)
        {
            CancelInvoke("SavePosAndRotOfItems");
            
            List<StorableObject> nullItemsList = new List<StorableObject>();

            foreach (var item in PersonalStorage.Instance._storableObjects)
            {
                if (item != null)
                {
                    item.ItemData.pos = item.transform.position;
                    item.ItemData.rot = item.transform.eulerAngles;
                }
                else
                {
                    nullItemsList.Add(item);
                }
            }

            foreach (var item in nullItemsList)
            {
                PersonalStorage.Instance._storableObjects.Remove(item);
            }

            VehicleManager.Instance.SaveCars();
            SaveData(sleep);
            
            MainCanvasManager.Instance.ShowSaveAnim();
        }

        public void SaveData(bool sleep = false)
        {
            // With no items, the personal storage save is set empty instead of asking
            // PersonalStorage for its text.
            if (gameData.items.Count == 0)
            {
                SetPersonalStorageSave("");
            }
            else
            {
                string saveText = PersonalStorage.Instance.GetSaveText();
                SetPersonalStorageSave(saveText);
            }

            // A sleep save leaves the storage saves as they stand.
            if (!sleep)
            {
                gameData.SaveStorages();
            }

            WriteData();
        } 

        /// <summary>
        /// Writes gameData to the save file as it stands: the end of every save, and the main
        /// menu's save of the settings changed there, which the game scene would otherwise read the
        /// file over (the menu holds no items or storages to gather).
        /// </summary>
        public void WriteData()
        {
            string data = EncryptDecrypt(JsonUtility.ToJson(gameData));
            File.WriteAllText(Application.persistentDataPath +
                                      Path.DirectorySeparatorChar + "GameData.txt", data);
        }
        
        /// <summary>
        /// XORs each character with the key character at index i modulo the key length; index 9
        /// with a 7-character key uses key index 2. XOR undoes itself, so this one function both
        /// scrambles and unscrambles.
        /// </summary>
        private static string EncryptDecrypt(string data)
        {
            string modifiedData = "";
            for (int i = 0; i < data.Length; i++)
            {
                modifiedData += (char) (data[i] ^ cilingir[i % cilingir.Length]);
            }

            return modifiedData;
        }

        /// <summary>
        /// Reads the file into the asset if it exists, otherwise writes the asset's current values
        /// as the first save. Either way it then drops far-from-garage items, and in any scene but
        /// the menu it starts storage generation.
        /// </summary>
        public void LoadData()
        {
            if (File.Exists(Application.persistentDataPath + Path.DirectorySeparatorChar + "GameData.txt"))
            {
                // FromJsonOverwrite replaces only the fields found in the JSON; fields missing
                // from an older file keep the asset's current values.
                JsonUtility.FromJsonOverwrite(EncryptDecrypt(File.ReadAllText(Application.persistentDataPath +
                                              Path.DirectorySeparatorChar + "GameData.txt")), gameData);
            }
            else
            {
                // Pretty-printed JSON here, compact in WriteData; both decode through the same
                // function.
                string data = EncryptDecrypt(JsonUtility.ToJson(gameData, true));

                File.WriteAllText(Application.persistentDataPath +
                                  Path.DirectorySeparatorChar + "GameData.txt", data);
            }

            gameData.RemoveFarFromGarageItems();

            // With no items left, the personal storage save is emptied so no stale text is
            // restored later.
            if (gameData.items.Count == 0)
            {
                SetPersonalStorageSave("");
            }

            // Scene 0 is the menu, where no storages are generated.
            if (SceneManager.GetActiveScene().buildIndex != 0)
            {
                StartCoroutine(LoadCorotunie());
            }
        }

        #region Storage Save

        public List<string> GetStorageSaves()
        {
            return gameData.GetStorageSaves();
        }

        public void ClearStorageSaves()
        {
            gameData.ClearStorageSaves();
        }

        // Personal Storage

        public string GetPersonalStorageSave()
        {
            return gameData.PersonalStorageSave;
        }

        public void SetPersonalStorageSave(string saveText)
        {
            gameData.SavePersonalStorage(saveText);
        }

        #endregion

        /// <summary>
        /// Matches the car's own record: one in the cars list is marked unpurchased and the call
        /// returns true; one in ownedVehicles is removed and the call returns false. Returning
        /// right after Remove keeps the loop from going on over a changed list.
        /// </summary>
        public bool RemoveCar(Item itemData)
        {
            foreach (var item in gameData.cars)
            {
                if (item == itemData)
                {
                    item.isPurchased = false;
                    itemData.state = ItemState.FarFromGarrage;
                    return true;
                }
            }
            
            foreach (var item in gameData.ownedVehicles)
            {
                if (item == itemData)
                {
                    gameData.ownedVehicles.Remove(item);
                    return false;
                }
            }

            return false;
        }
    }
}
