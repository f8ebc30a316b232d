/*
 * Sets up a yard sale. Awake hides the tables and map icon. Init then gives every slot a shared
 * copy of the seller's settings, stocks each slot with a random fitting item at a rarity-based
 * price, shows the tables and spawns the seller NPC from a pool. Each candidate prefab that gets
 * used is removed from a cached list. Slots therefore get different prefabs until the list is
 * reloaded, which happens when it runs empty or when no prefab fits.
 */
using System.Collections.Generic;
using System.Linq;
using ScriptableObjects;
using UnityEngine;
using UnityEngine.UI;

namespace YardSale
{
    public class YardSaleController : MonoBehaviour
    {
        public GameObject Npc => _npc;
        [SerializeField] private List<YardSaleSlot> yardSaleSlots = new();
        [SerializeField] private Transform npcSpawnPoint;
        [SerializeField] private GameObject[] tables;
        [SerializeField] private StorableObjectHolder storableObjectHolder;
        [SerializeField] private float minSizeRatio = 70;
        [SerializeField] private float minDiscount = 10;
        [SerializeField] private float maxDiscount = 50;
        [SerializeField] private List<Vector2> priceChangeScale = new();
        private List<GameObject> _storableObjects = new();
        [SerializeField] private SellerData _seller;
        private GameObject _npc;
        [SerializeField] private GameObject mapIcon;
        
        
        
        void Awake()
        {
            DisableTables();
        }

        public void Init(string npcTag)
        {
            InitYardSaleSlots();
            FillSlots();
            EnableTables();
            SpawnNpc(npcTag);
        }

        private void InitYardSaleSlots()
        {
            // One SellerData built at runtime is shared by every slot. Patience, generosity and
            // most dialogue fields are assigned straight from the serialized seller, while each
            // trade-message list is rebuilt into a new TradeMessages.
            SellerData initYardSaleData = ScriptableObject.CreateInstance<SellerData>();
            initYardSaleData.dialogueData = ScriptableObject.CreateInstance<DialogueData>();
            initYardSaleData.data.patience = _seller.data.patience;
            initYardSaleData.data.generosity = _seller.data.generosity;
            initYardSaleData.data.maxPatiencePriceDown = _seller.data.maxPatiencePriceDown;
            initYardSaleData.dialogueData.refuseToSellTexts = _seller.dialogueData.refuseToSellTexts;
            initYardSaleData.dialogueData.hateTheOffer = _seller.dialogueData.hateTheOffer;
            initYardSaleData.dialogueData.startMessages = _seller.dialogueData.startMessages;
            initYardSaleData.dialogueData.acceptOffer = _seller.dialogueData.acceptOffer;
            foreach (var tradeMessages in _seller.dialogueData.tradeMessages)
            {
                var tradeMessagesCopy = new TradeMessages();
                foreach (var message in tradeMessages.messages)
                {
                    tradeMessagesCopy.messages.Add(message);
                }
                initYardSaleData.dialogueData.tradeMessages.Add(tradeMessagesCopy);
            }
            foreach (var yardSaleSlot in yardSaleSlots)
            {
                yardSaleSlot.Init(initYardSaleData);
            }
            mapIcon.SetActive(true);
        }

        private void FillSlots()
        {
            foreach (var yardSaleSlot in yardSaleSlots)
            {
                float slotArea = yardSaleSlot.GetBoundsData().Area;
                // Slot area 4 with minSizeRatio 70 gives a minimum of 2.8, so an item's sides must
                // fall between about 1.67 and 2.
                float minArea = slotArea * minSizeRatio / 100;
                float maxArea = slotArea;
                StoringPriority storingPriority = yardSaleSlot.StoringPriority;

                StorableObject storableObject = FindStorableObject(minArea, maxArea, storingPriority);
                if (storableObject == null)
                {
                    Debug.LogError("No storable object found for yard sale slot");
                    // The slot is left empty, and stocking moves on to the next one.
                    continue;
                }

                // priceChangeScale needs an entry for each rarity index. Its x and y bound a
                // percentage of the base price, so a base price of 200 with a draw of 50 sells for
                // 100.
                float discount = Random.Range(priceChangeScale[(int)storableObject.ItemData.rarity].x,
                    priceChangeScale[(int)storableObject.ItemData.rarity].y);
                float price = storableObject.ItemData.basePrice * (discount / 100);
                yardSaleSlot.SetStorableObject(storableObject, price);
            }
        }

        private StorableObject FindStorableObject(float minArea, float maxArea, StoringPriority storingPriority)
        {
            // The candidate list is loaded lazily and refilled whenever it has run empty.
            if (_storableObjects.Count == 0)
            {
                _storableObjects = storableObjectHolder.GetAllStorableObjects();
            }

            // Sorting by a random key per item picks one fitting prefab at random, or null when
            // none fits.
            GameObject storableObjectPrefab = _storableObjects.Where(x =>
                {
                    // Only prefabs that have data for StorageZone.None, match the slot's storing
                    // priority and have no storage of their own qualify.
                    var storableObjectData =
                        storableObjectHolder.GetStorableObjectData(x, StorageZone.None);
                    if (storableObjectData == null)
                    {
                        return false;
                    }

                    if (storableObjectData.StoringPriority != storingPriority)
                    {
                        return false;
                    }

                    if (x.GetComponent<StorableObject>().HasStorage())
                    {
                        return false;
                    }

                    // Here width is the front edge and height is the back-left to front-left edge.
                    // Each must lie between the square roots of the area bounds.
                    var width = Vector3.Distance(storableObjectData.boundsData.FrontLeft,
                        storableObjectData.boundsData.FrontRight);
                    var height = Vector3.Distance(storableObjectData.boundsData.BackLeft,
                        storableObjectData.boundsData.FrontLeft);
                    return width >= Mathf.Sqrt(minArea) && width <= Mathf.Sqrt(maxArea) &&
                           height >= Mathf.Sqrt(minArea) && height <= Mathf.Sqrt(maxArea);

                }).ToList()
                .OrderBy(x => Random.Range(0, 100)).ToList().FirstOrDefault();

            if (storableObjectPrefab == null)
            {
                // On a miss the full list is reloaded, so later slots may draw prefabs already
                // used in this pass.
                _storableObjects = storableObjectHolder.GetAllStorableObjects();
                return null;
            }

            var storableObject = Instantiate(storableObjectPrefab).GetComponent<StorableObject>();
            storableObject.Init(null, false);
            // Removing the prefab keeps later slots from drawing it until the next reload.
            _storableObjects.Remove(storableObjectPrefab);

            return storableObject;
        }


        private void EnableTables()
        {
            foreach (var table in tables)
            {
                table.SetActive(true);
            }
        }

        private void DisableTables()
        {
            foreach (var table in tables)
            {
                table.SetActive(false);
            }

            if(mapIcon != null)
                mapIcon.SetActive(false);
        }

        private void SpawnNpc(string npcTag)
        {
            // The NPC appears one unit above the spawn point and takes the spawn point's rotation.
            _npc = ObjectPooler.instance.SpawnFromPool(npcTag, npcSpawnPoint.position + Vector3.up);
            _npc.transform.rotation = npcSpawnPoint.rotation;
            // A seller hit like any pedestrian goes back to its own pool.
            _npc.GetComponent<NpcController>()._tag = npcTag;
        }
    }
}
