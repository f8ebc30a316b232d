using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Managers;
using UnityEngine;

namespace Storage
{
    /// <summary>
    /// Generates the scene's storage units, takes their snapshots one at a time, and keeps their
    /// auction signs on their planned hours.
    /// </summary>
    public class StorageManager : MonoBehaviour
    {
        public static StorageManager Instance;

        [SerializeField] private List<StorageController> storageControllers = new List<StorageController>();

        private readonly List<StorageData> _storageDatas = new List<StorageData>();

        private bool _storagesGenerated;
        private int _checkedHour = -1;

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

        private void Update()
        {
            // The plans are in whole hours, so the signs change only when the hour does.
            if (!_storagesGenerated || Mathf.FloorToInt(Clock.time) == _checkedHour)
                return;

            CheckAuctions();
        }

        public void GenerateStorages()
        {
            StartCoroutine(GenerateStoragesRoutine());
        }

        /// <summary>
        /// Returns the live list: the bid pages mark these same entries done.
        /// </summary>
        public List<StorageData> GetStorageDatas()
        {
            return _storageDatas;
        }

        /// <summary>
        /// Only bought units are saved: a unit rebuilt from its save text comes back open.
        /// </summary>
        public List<string> GetStorageSaves()
        {
            return _storageDatas.Where(s => s.Purchased).Select(s => s.StorageController.GetSaveText()).ToList();
        }

        private IEnumerator GenerateStoragesRoutine()
        {
            var saves = SaveManager.Instance.GetStorageSaves();

            foreach (var storageController in storageControllers)
            {
                storageController.InitStorage();

                var saveText = saves.FirstOrDefault(s => Helpers.GetStorageIdFromSave(s) == storageController.Id);

                if (saveText != null)
                {
                    storageController.GenerateStorage(StorageLoaded, saveText);
                }
                else
                {
                    storageController.GenerateStorage(StorageGenerated);
                }
            }

            yield return new WaitUntil(() => _storageDatas.Count == storageControllers.Count);

            _storagesGenerated = true;
            CheckAuctions();

            // One snapshot camera serves every unit: each shot is written at the end of the frame
            // after it is called, then the unit's bid starter appears.
            foreach (var storageData in _storageDatas.Where(s => !s.BidDone).ToList())
            {
                storageData.StorageController.TakeSnapshot();

                yield return null;
                yield return null;

                storageData.StorageController.SnapshotDone();
            }
        }

        private void StorageGenerated(StorageData storageData)
        {
            _storageDatas.Add(storageData);
        }

        private void StorageLoaded(StorageData storageData)
        {
            storageData.SetBidDone(true);
            _storageDatas.Add(storageData);
        }

        private void CheckAuctions()
        {
            _checkedHour = Mathf.FloorToInt(Clock.time);

            var plans = StorageAuctionPlanner.Instance.GetPlans();

            foreach (var storageData in _storageDatas.Where(s => !s.BidDone))
            {
                var plan = plans.First(p => p._storageId == storageData.Id);
                storageData.StorageController.SetAuctionProperties(plan._time);
            }
        }
    }
}
