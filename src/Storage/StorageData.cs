/*
 * Describes one storage lot: its value, item value, rarity, id and zone, an action that opens it,
 * and the bid outcome. BidData reads StorageValue for its prices and calls SetBidDone and
 * OpenStorage when an auction ends.
 */
using Managers;
using ScriptableObjects;
using System;
using UnityEngine;

namespace Storage
{
    [Serializable]
    public class StorageData
    {
        private float _storageValue;
        private float _storageItemValue;
        private Action _openStorageAction;
        private Rarity _rarity;
        private int _id;
        private StorageZone _storageZone;
        private bool _bidDone = false;
        private bool _purchased = false;
        public StorageController StorageController;
        private GameData _gameData;

        /// <summary>
        /// Game data is fetched from SaveManager on the first call and kept. When tradeSkills[5] is
        /// true, the value drops to two thirds, so 900 becomes 600.
        /// </summary>
        public float StorageValue()
        {
            if (_gameData == null)
            {
                _gameData = SaveManager.Instance.GetGameData();
            }
            if (_gameData.tradeSkills[5] == true)
            { 
                return _storageValue / 3 * 2;
            }
            return _storageValue;
        }

        public float StorageItemValue => _storageItemValue;
        public Rarity Rarity => _rarity;
        public int Id => _id;
        public StorageZone StorageZone => _storageZone;
        public bool BidDone => _bidDone;
        public bool Purchased => _purchased;

        public StorageData(float storageValue, float storageItemValue, Action openStorageAction, Rarity rarity, int id, StorageZone storageZone, StorageController storageController)
        {
            StorageController = storageController;
            _storageValue = storageValue;
            _storageItemValue = storageItemValue;
            _openStorageAction = openStorageAction;
            _rarity = rarity;
            _id = id;
            _storageZone = storageZone;
            _bidDone = false;
            _purchased = false;
        }

        public void SetBidDone(bool purchased)
        {
            // The auction counts as done whether or not the player bought the lot.
            _bidDone = true;
            _purchased = purchased;
        }

        public void OpenStorage()
        {
            // Does nothing when no open action was given.
            _openStorageAction?.Invoke();
        }
    }
}
