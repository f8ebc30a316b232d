/*
 * Fills a storage unit with generated objects, or rebuilds it from saved text, then reports the
 * unit's value and item value through a callback. InitStorage reads the generated data and must
 * run before generation, because the counts, the car flag and the fill ratios all come from it.
 * Generation runs as a coroutine. Each fill ratio picks its objects, an optional car is placed,
 * objects are stored by priority with cardboard boxes after the first pass, and junk comes last.
 * ObjectsInstantiated then retries ratios left short and builds the save list. The door, light and
 * outline methods drive how the unit looks once it is shown, bought or opened.
 */
using DG.Tweening;
using Managers;
using ScriptableObjects;
using Storage.Interactables;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace Storage
{
    public class StorageController : StorageBase
    {
        // THIS SCRIPT STORES THE NPC SPAWN POINTS

        public List<Transform> npcSpawnPoints = new List<Transform>();

        public Transform lookPoint;

        [SerializeField] private float ratioRange = 50;
        [Range(0, 100)][SerializeField] private  float lowerRatioRange = 50;
        /// <summary>
        /// Given this unit's id and made visible in SnapshotDone, after the snapshot has been
        /// taken.
        /// </summary>
        [SerializeField] private BidStarter bidStarter;
        [SerializeField] private GameObject bidStarterObject;
        [SerializeField] private AuctionSignController auctionSignController;

        [SerializeField] private StorageGenerateDataHolder storageGenerateDataHolder;
        [SerializeField] private StorableObjectHolder storableObjectHolder;

        /// <summary>
        /// The bounds of this renderer set up the placement grid in Init, so this must be assigned
        /// before anything is stored.
        /// </summary>
        [SerializeField] private MeshRenderer areaCube;

        // CARDBOARD BOXES THE STORAGE SPAWNED
        private readonly List<StorableObject> _cardBoardBoxes = new List<StorableObject>();
        
        //OTHER STORABLE OBJECTS (FOOD COCONUTS, BOOKS ETC) THE STORAGE SPAWNED
        [SerializeField] private List<StorableObject> _storableObjects = new List<StorableObject>();
        
        /// <summary>
        /// Stored objects that can hold others, in the order they were added. The TryToStore
        /// methods walk this list front to back, so earlier containers fill first. At the end of
        /// generation their contents are transferred and their save data comes first.
        /// </summary>
        private readonly List<StorableObject> _objectsThatCanContainOtherObjects = new List<StorableObject>();
        /// <summary>
        /// Objects placed directly in the unit rather than inside a container. At the end of
        /// generation or loading each one is released for a second.
        /// </summary>
        private readonly List<StorableObject> _objectsInStorageLayingAround = new List<StorableObject>();

        private List<GameObject> _objectSpawnOrder = new List<GameObject>();

        private StorageFillRatioHolder _storageFillRatioHolder;

        private float _storageValue;           //MAX VALUE POSSIBLE FOR THIS STORAGE (BUILDING PRICE)
        private float _storageItemValue;       //THE VALUE OF THE ITEMS THAT WERE STORED.
        
        /// <summary>
        /// Set by GenerateStorage and invoked once: right away on the load path, or from
        /// ObjectsInstantiated when the generation coroutine ends.
        /// </summary>
        private Action<StorageData> _storageFinishedCallback;

        [SerializeField]private Rarity rarity;
        /// <summary>
        /// Shown on the unit's label and passed to the save text, the bid starter and the snapshot
        /// manager.
        /// </summary>
        [SerializeField] private int id;
        [SerializeField] private StorageZone storageZone;
        public int Id=> id;

        private List<StorageFillRatio> _ratios = new List<StorageFillRatio>();
        /// <summary>
        /// Rebuilt at the end of generation and at the end of Load. GetSaveText serialises this
        /// list and RemoveFromSaveData drops entries from it.
        /// </summary>
        private List<StorableObjectSaveData> _saveDatas = new List<StorableObjectSaveData>();

        [SerializeField] private Text idText;

        [SerializeField] private DoorWithAnimation doorWithAnimation;

        [SerializeField] private GameObject unitLight;
        private Transform playerTransform;
        private int _cardBoardBoxCount;

        private int _junkObjectCount;
        private bool _mayContainCar;
        /// <summary>
        /// Set only when a real car is spawned, not the junk car. OpenStorage compares it with
        /// string.Empty to decide whether to hand the car to the player.
        /// </summary>
        private string _carName = string.Empty;
        /// <summary>
        /// Added to both the storage value and the item value in ObjectsInstantiated when the car
        /// flag is on.
        /// </summary>
        private float _spawnedCarPrice;
        private GameObject _car;

        private void Awake()
        {
            // The light stays off until the unit is shown, bought, opened or lit through
            // LightsActive.
            unitLight.SetActive(false);
        }

        private void Start()
        {
            // For id 7 the label reads "No : 7".
            idText.text = $"No : {id}";
            doorWithAnimation.Init();
        }

        public void InitStorage()
        {
            // FOR INFORMATION READ THE StorageGenerateData SCRIPT

            var storageGenerateData = storageGenerateDataHolder.GetStorageGenerateData();

            _storageValue = storageGenerateData.storageValue;
            _storageFillRatioHolder = storageGenerateData.storageFillRatioHolder;

            // These three values from the fill ratio holder drive the box pass, the junk pass and
            // the car branch of FindObjectsToStore.
            _cardBoardBoxCount = _storageFillRatioHolder.CardBoardBoxCount;
            _junkObjectCount = _storageFillRatioHolder.JunkObjectCount;
            _mayContainCar = _storageFillRatioHolder.mayContainCar;
            // Runs after the fields above are set, so the grid is ready before GenerateStorage
            // stores anything.
            Init();
        }


        internal override void Init()
        {
            base.Init();
            // The grid controller from the base class is sized from the area cube's bounds.
            var areaData = Helpers.GetBoundsData(areaCube);
            _gridController.Init(areaData);
        }

        /// <summary>
        /// Used to get all of the storable objects save data. Uses Helpers.GetStorageSaveData.
        /// </summary>
        /// <returns>A string that contains serialized version of all of the objects stored in this storage.</returns>
        public string GetSaveText()
        {
            // Serialises whatever _saveDatas holds right now, so objects removed through
            // RemoveFromSaveData are left out.
            return Helpers.GetStorageSaveData(id, _saveDatas);
        }

        /// <summary>
        /// Calls when storage is generated. Initializes the storage with needed properties (if any)
        /// </summary>
        /// <param name="storageFinishedCallback">Callback that is called after the storage is finished generating</param>
        /// <param name="saveText">Save text. If this parameter is entered the controller will generate the storage from the save text.</param>
        public void GenerateStorage(Action<StorageData> storageFinishedCallback, string saveText = "")
        {
            _storageFinishedCallback = storageFinishedCallback;

            // Any non-empty save text takes the load path; the empty default generates a new unit.
            // Loading invokes the callback before this method returns, but generation invokes it
            // only after the coroutine has finished over later frames.
            if (saveText != "")
            {
                Load(saveText);
                FullyOpenStorage();
                // Load does not touch the two value fields, so the callback gets whatever they
                // already hold.
                _storageFinishedCallback?.Invoke(new StorageData(_storageValue, _storageItemValue, OpenStorage, rarity,
                    id, storageZone, this));
            }

            else
            {
                var ratios = GetRatios();
                _ratios = ratios;
                // Runs over several frames; the result arrives through ObjectsInstantiated when it
                // ends.
                StartCoroutine(FindObjectsToStore(ratios, storageZone));
            }
        }

        
        public void RemoveFromSaveData(StorableObject storableObject)
        {
            // Only the first entry that refers to this object is removed; if there is no such
            // entry, nothing changes.
            var storableObjectSaveData =
                _saveDatas.Where(s => s.storableObject == storableObject).FirstOrDefault();
                
            if (storableObjectSaveData != null)
            {
                _saveDatas.Remove(storableObjectSaveData);
            }
        }

        /// <summary>
        /// Called when snapshot is finished (used to initiate bid starter object)
        /// </summary>
        public void SnapshotDone()
        {
            // Turns the door back on after TakeSnapshot switched it off, so the door is hidden
            // only while the picture is taken.
            doorWithAnimation.SetActiveDoor(true);
            bidStarterObject.SetActive(true);
            bidStarter.SetProperties(id);
        }

        /// <summary>
        /// Used to notify AuctionSignController of this storage that it's available to bid
        /// </summary>
        /// <param name="plan">call to inform controller about auction status</param>
        public void SetAuctionProperties(Vector2 plan)
        {
            // The x and y components are passed to the sign controller as two separate numbers,
            // together with this unit's zone.
            auctionSignController.CheckAuction(plan.x, plan.y, storageZone);
        }

        /// <summary>
        /// Used to initiate the screeshot of the storage
        /// </summary>
        public void TakeSnapshot()
        {
            // The door is hidden before the shot is requested; SnapshotDone is expected afterwards
            // to bring it back and show the bid starter.
            doorWithAnimation.SetActiveDoor(false);
            StorageSnapShotManager.Instance.CallTakeShot(id,transform);
        }

        private void ObjectsInstantiated(List<StorageFillRatio> ratios)
        {
            // Must run before the StorageData is built, because the retries store more objects and
            // add to _storageItemValue.
            CheckAllRatios(ratios);

            if (_mayContainCar)
            {
                // With a storage value of 1000 and a car price of 300, both values become 1300. If
                // the flag is on but nothing set the price, it adds 0.
                _storageValue += _spawnedCarPrice;
                _storageItemValue += _spawnedCarPrice;
            }

            var storageData = new StorageData(_storageValue, _storageItemValue, OpenStorage, rarity,
                id, storageZone, this);

            // The callback fires before container contents are transferred and before the save
            // list is built.
            _storageFinishedCallback?.Invoke(storageData);

            foreach (var objectsThatCanContainOtherObject in _objectsThatCanContainOtherObjects)
            {
                if(objectsThatCanContainOtherObject.HasStorage())
                    objectsThatCanContainOtherObject.TransferObjects();
            }
           // A fresh list replaces the earlier one. Containers are added first, then the other
           // stored objects.
           _saveDatas = new List<StorableObjectSaveData>();


           foreach (var storableObject in _objectsThatCanContainOtherObjects)
               _saveDatas.Add(storableObject.GetSaveData());

           foreach (var storableObject in _storableObjects)
               _saveDatas.Add(storableObject.GetSaveData());

           foreach (var storableObject in _objectsInStorageLayingAround)
           {
               // Each floor object goes through these three calls in this order.
               storableObject.CallRemoveObject();
               storableObject.RemoveObject();
               storableObject.ReleaseForASecond();
           }
        }

        /// <summary>
        /// Generates the storage
        /// </summary>
        /// <param name="ratios">Ratios that will be used for storing</param>
        /// <param name="storageZone">Storage zone that this storage is in</param>
        /// <returns></returns>
        private IEnumerator FindObjectsToStore(List<StorageFillRatio> ratios, StorageZone storageZone)
        {
            // One zone object list is fetched once and shared by every ratio's picking coroutine.
            var objectList = storableObjectHolder.GetObjectsForZone(storageZone);

            // Ratios are picked one at a time. Each ratio's picking coroutine is started, and this
            // loop polls its finish checker once per frame, so the next ratio starts only after
            // the previous one has finished.
            foreach (var ratio in ratios)
            {
                float timer = 0;
                CoroutineFinishChecker finishChecker = new CoroutineFinishChecker();

                StartCoroutine(ratio.FindObjectsToStore(storableObjectHolder, objectList, finishChecker, storageZone));

                while (!finishChecker.Finished)
                {
                    timer += Time.deltaTime;
                    yield return null;
                }
            }

            if (_mayContainCar)
            {
                var cars = storableObjectHolder.GetCars();
                // The integer Random.Range excludes its maximum, so the index runs from 0 to
                // cars.Count - 1. The car list must not be empty here, or cars[randValue] throws.
                var randValue = Random.Range(0, cars.Count);
                
                StorableObject carStorableObject = new StorableObject();
                // Random.Range(0, 2) returns 0 or 1, an even chance. The junk car takes the price
                // of the randomly picked real car but leaves _carName empty, so OpenStorage grants
                // no vehicle for it.
                if (Random.Range(0, 2) == 0)
                {
                    _car = Instantiate(storableObjectHolder.GetCarJunk());
                    carStorableObject = _car.GetComponent<StorableObject>();
                    _spawnedCarPrice = cars[randValue].GetComponent<StorableObject>().StorableObjectData.itemData.basePrice;
                }
                else
                {
                    _car = Instantiate(cars[randValue]);
                    carStorableObject = _car.GetComponent<StorableObject>();
                    // Only a real car gets its map icon closed and its identifier initialised.
                    _car.GetComponent<VehicleUseController>().CloseMapIcon();
                    _car.GetComponent<CarIdentifier>().Init();
                    _carName = carStorableObject.StorableObjectData.itemData.name;
                    _spawnedCarPrice = carStorableObject.StorableObjectData.itemData.basePrice;
                } 
                    // The car is placed at the unit's origin before storing.
                    _car.transform.SetParent(transform);
                    _car.transform.localPosition = Vector3.zero;
                    carStorableObject.Init();
                    
                    // The result of Store is not checked; the car joins the floor list either way.
                    Store(carStorableObject, false, true);
                    _objectsInStorageLayingAround.Add(carStorableObject);
                    yield return null;
            }
        
            // Cardboard boxes are spawned once, right after the first ratio's first-priority
            // objects.
            var boxesSpawned = false;

            foreach (var ratio in ratios)
            {
                var storableObjectsToStore = ratio.GetStorableObjectsToStore(StoringPriority.First, storableObjectHolder);

                foreach (var storableObject in storableObjectsToStore)
                {
                    var objectTransform = storableObject.transform;
                    // Random.Range(0, 4) gives a yaw of 0, 90, 180 or 270 degrees. The steps below
                    // then parent the object, set its local yaw to 0 and unparent it, so its final
                    // world yaw matches the unit's yaw, while the x and z angles are kept.
                    objectTransform.eulerAngles = new Vector3(0, 90 * Random.Range(0, 4), 0);
                    objectTransform.SetParent(transform);
                    var localAngles = objectTransform.localEulerAngles;
                    localAngles.y = 0;
                    objectTransform.localEulerAngles = localAngles;
                    objectTransform.parent = null;
                    // A failed store is reported to the ratio with the flag set to true; only
                    // stored objects add value.
                    if (!Store(storableObject, false, true))
                    {
                        ratio.ObjectCouldNotBeStored(storableObject, true);
                    }
                    else
                    {
                        _objectsInStorageLayingAround.Add(storableObject);
                        ratio.ObjectStored(storableObject);
                        _storageItemValue += ratio.GetObjectValue(storableObject);
                        // A stored container is initialised and registered here, so the second and
                        // third priority objects can go inside it.
                        if (storableObject.HasStorage())
                        {
                            storableObject.InitStorages();
                            _objectsThatCanContainOtherObjects.Add(storableObject);
                        }

                        // One frame passes for each stored object, which spreads the work over
                        // frames.
                        yield return null;
                    }
                }

                if (!boxesSpawned)
                {
                    // Builds _cardBoardBoxCount boxes with the same alignment steps as above. A
                    // box that cannot be stored is destroyed at once, and a box with storage joins
                    // the container list.
                    for (var i = 0; i < _cardBoardBoxCount; i++)
                    {
                        var cardBoardBox = Instantiate(storableObjectHolder.GetCardBoardBox());
                        var cardBoardBoxStorableObject = cardBoardBox.GetComponent<StorableObject>();
                        cardBoardBoxStorableObject.Init();
                        var cardBoardBoxTransform = cardBoardBox.transform;
                        cardBoardBoxTransform.eulerAngles = new Vector3(0, 0, 0);
                        cardBoardBoxTransform.SetParent(transform);
                        var localAngles = cardBoardBoxTransform.localEulerAngles;
                        localAngles.y = 0;
                        cardBoardBoxTransform.localEulerAngles = localAngles;
                        cardBoardBoxTransform.parent = null;
                        if (!Store(cardBoardBoxStorableObject, false, true))
                        {
                            Destroy(cardBoardBox);
                        }
                        else
                        {
                            _objectsInStorageLayingAround.Add(cardBoardBoxStorableObject);
                            if (cardBoardBoxStorableObject.HasStorage())
                            {
                                cardBoardBoxStorableObject.InitStorages();
                                _objectsThatCanContainOtherObjects.Add(cardBoardBoxStorableObject);
                            }

                            yield return null;
                        }
                    }

                    boxesSpawned = true;
                }

                // Second-priority objects try every container first and the floor only after that.
                // Objects that end up on the floor are also added to the floor list.
                var validStorableObjects = ratio.GetStorableObjectsToStore(StoringPriority.Second, storableObjectHolder).ToList();

                foreach (var storableObject in validStorableObjects)
                {
                    var inside = TryToStoreInAllObjectsThatCanContainOtherObjects(storableObject);

                    if (!inside)
                    {
                        inside = Store(storableObject, false, true);

                        if (inside)
                        {
                            _objectsInStorageLayingAround.Add(storableObject);
                        }
                    }

                    // An object that fits nowhere gets a random quarter-turn yaw and stays
                    // parented to the unit before being reported.
                    if (!inside)
                    {
                        var objectTransform = storableObject.transform;
                        objectTransform.eulerAngles = new Vector3(0, 90 * Random.Range(0, 4), 0);
                        objectTransform.SetParent(transform);

                        ratio.ObjectCouldNotBeStored(storableObject, true);
                    }
                    else
                    {
                        ratio.ObjectStored(storableObject);

                        // A stored container is registered for later objects; anything else goes
                        // to _storableObjects, which feeds the save list.
                        if (storableObject.HasStorage())
                        {
                            storableObject.InitStorages();
                            _objectsThatCanContainOtherObjects.Add(storableObject);
                        }
                        else
                        {
                            _storableObjects.Add(storableObject);
                        }

                        _storageItemValue += ratio.GetObjectValue(storableObject);
                        yield return null;
                    }
                }

                // Third-priority objects get their random yaw and parent before the floor attempt,
                // where second-priority objects get them only after every attempt has failed.
                validStorableObjects = ratio.GetStorableObjectsToStore(StoringPriority.Third, storableObjectHolder).ToList();

                foreach (var storableObject in validStorableObjects)
                {
                    var inside = TryToStoreInAllObjectsThatCanContainOtherObjects(storableObject);

                    if (!inside)
                    {
                        var objectTransform = storableObject.transform;
                        objectTransform.eulerAngles = new Vector3(0, 90 * Random.Range(0, 4), 0);
                        objectTransform.SetParent(transform);
                        
                        inside = Store(storableObject, false, true);
                        
                        if (inside)
                        {
                            _objectsInStorageLayingAround.Add(storableObject);
                        }
                    }

                    if (!inside)
                    {
                        ratio.ObjectCouldNotBeStored(storableObject, true);
                    }
                    else
                    {
                        ratio.ObjectStored(storableObject);

                        // Every stored third-priority object goes to _storableObjects, and no
                        // container check is made for it.
                        _storableObjects.Add(storableObject);

                        _storageItemValue += ratio.GetObjectValue(storableObject);
                        yield return null;
                    }
                }

                // A frame also passes between ratios.
                yield return null;
            }

            // Junk is stored after all ratios, with the same alignment and destroy-on-failure
            // steps as the boxes.
            for (var i = 0; i < _junkObjectCount; i++)
            {
                var junk = Instantiate(storableObjectHolder.GetJunkObject());
                var junkStorableObject = junk.GetComponent<StorableObject>();
                junkStorableObject.Init();
                var junkTransform = junk.transform;
                junkTransform.eulerAngles = new Vector3(0, 0, 0);
                junkTransform.SetParent(transform);
                var localAngles = junkTransform.localEulerAngles;
                localAngles.y = 0;
                junkTransform.localEulerAngles = localAngles;
                junkTransform.parent = null;
                if (!Store(junkStorableObject, false, true))
                {
                    Destroy(junk);
                }
                else
                {
                    _objectsInStorageLayingAround.Add(junkStorableObject);
                    
                    if (junkStorableObject.HasStorage())
                    {
                        junkStorableObject.InitStorages();
                        _objectsThatCanContainOtherObjects.Add(junkStorableObject);
                    }

                    yield return null;
                }
            }
        
            // Gets a copy of the ratio list, so changes to that list do not reach the caller's
            // list.
            ObjectsInstantiated(ratios.ToList());
        }


        /// <summary>
        /// Works like the first-priority pass of FindObjectsToStore, but with no random yaw and a
        /// fixed three boxes spawned after the first ratio. The boxes stored here are not added to
        /// the floor list. When it ends it signals the finish checker, so a caller polling it can
        /// move on.
        /// </summary>
        private IEnumerator StoreFirstPriorityObjectsRoutine(IEnumerable<StorageFillRatio> ratios, CoroutineFinishChecker coroutineFinishChecker)
        {
            bool boxesSpawned = false;

            foreach (var ratio in ratios)
            {
                var storableObjectsToStore = ratio.GetStorableObjectsToStore(StoringPriority.First, storableObjectHolder);

                foreach (var storableObject in storableObjectsToStore)
                {
                    var objectTransform = storableObject.transform;
                    objectTransform.eulerAngles = new Vector3(0, 0, 0);
                    objectTransform.SetParent(transform);
                    var localAngles = objectTransform.localEulerAngles;
                    localAngles.y = 0;
                    objectTransform.localEulerAngles = localAngles;
                    objectTransform.parent = null;
                    if (!Store(storableObject, false, true))
                    {
                        ratio.ObjectCouldNotBeStored(storableObject, true);
                    }
                    else
                    {
                        _objectsInStorageLayingAround.Add(storableObject);
                        ratio.ObjectStored(storableObject);
                        _storageItemValue += ratio.GetObjectValue(storableObject);
                        if (storableObject.HasStorage())
                        {
                            storableObject.InitStorages();
                            _objectsThatCanContainOtherObjects.Add(storableObject);
                        }

                        yield return null;
                    }
                }

                if (!boxesSpawned)
                {
                    for (var i = 0; i < 3; i++)
                    {
                        var cardBoardBox = Instantiate(storableObjectHolder.GetCardBoardBox());
                        var cardBoardBoxStorableObject = cardBoardBox.GetComponent<StorableObject>();
                        cardBoardBoxStorableObject.Init();
                        var cardBoardBoxTransform = cardBoardBox.transform;
                        cardBoardBoxTransform.eulerAngles = new Vector3(0, 0, 0);
                        cardBoardBoxTransform.SetParent(transform);
                        var localAngles = cardBoardBoxTransform.localEulerAngles;
                        localAngles.y = 0;
                        cardBoardBoxTransform.localEulerAngles = localAngles;
                        cardBoardBoxTransform.parent = null;
                        if (!Store(cardBoardBoxStorableObject, false, true))
                        {
                            Destroy(cardBoardBox);
                        }
                        else
                        {
                            if (cardBoardBoxStorableObject.HasStorage())
                            {
                                cardBoardBoxStorableObject.InitStorages();
                                _objectsThatCanContainOtherObjects.Add(cardBoardBoxStorableObject);
                            }

                            yield return null;
                        }
                    }

                    boxesSpawned = true;
                }
            }

            coroutineFinishChecker.CoroutineFinished();
        }


        private void FillRatio(StorageFillRatio ratio, StorageFillRatio nextFillRatio)
        {
        }


        /// <summary>
        /// Instantiates each prefab in _objectSpawnOrder and sorts it into the container list or
        /// the plain object list by HasStorage. It then creates eight cardboard boxes and adds them
        /// to _cardBoardBoxes without storing them.
        /// </summary>
        private void InstantiateObjects()
        {
            foreach (var gameObject in _objectSpawnOrder)
            {
                var spawnedObject = Instantiate(gameObject).GetComponent<StorableObject>();

                spawnedObject.Init();

                if (spawnedObject.HasStorage())
                {
                    _objectsThatCanContainOtherObjects.Add(spawnedObject);
                }
                else
                {
                    _storableObjects.Add(spawnedObject);
                }
            }

            var boxCount = 8;

            for (var i = 0; i < boxCount; i++)
            {
                var instantiate = Instantiate(storableObjectHolder.GetCardBoardBox());

                var cardBoardBox = instantiate.GetComponent<StorableObject>();

                cardBoardBox.Init();

                _cardBoardBoxes.Add(cardBoardBox);
            }

        }

        /// <summary>
        /// A frame-free first-priority pass used by CheckAllRatios. Every stored object has its
        /// storages initialised and is registered as a container whether or not it reports storage,
        /// and a failed object is reported and skipped.
        /// </summary>
        private void StoreFirstPriorityObjects(IEnumerable<StorageFillRatio> ratios)
        {
            foreach (var storageFillRatio in ratios)
            {
                var validStorableObjects = storageFillRatio.GetStorableObjectsToStore(StoringPriority.First, storableObjectHolder);

                foreach (var storableObject in validStorableObjects)
                {
                    var inside = Store(storableObject, false, true);

                    if (!inside)
                    {
                        storageFillRatio.ObjectCouldNotBeStored(storableObject, true);
                        continue;
                    }
                
                    storableObject.InitStorages();

                    storageFillRatio.ObjectStored(storableObject);
                    
                    _objectsThatCanContainOtherObjects.Add(storableObject);

                    _storageItemValue += storageFillRatio.GetObjectValue(storableObject);
                }
            }
        }

        /// <summary>
        /// Tries to place up to three boxes, first inside the registered containers and then on the
        /// floor. The first box that fits nowhere is destroyed and ends the method, so any
        /// remaining boxes are not created.
        /// </summary>
        private void StoreSomeCardBoardBoxes()
        {
            var boxAmount = 3;

            for (var i = 0; i < boxAmount; i++)
            {
                var instantiate = Instantiate(storableObjectHolder.GetCardBoardBox());

                var cardBoardBox = instantiate.GetComponent<StorableObject>();

                cardBoardBox.Init();

                var inside = TryToStoreInObjectsThatCanContainOtherObjects(cardBoardBox);

                if (!inside)
                {
                    inside = Store(cardBoardBox, false, true);
                }

                if (!inside)
                {
                    Destroy(cardBoardBox.gameObject);
                    return;
                }

                _cardBoardBoxes.Add(cardBoardBox);

                cardBoardBox.InitStorages();
            }
        }

        /// <summary>
        /// A frame-free second-priority pass. An object tries the containers and the boxes first,
        /// then the floor, and each stored object adds its value and joins _storableObjects.
        /// </summary>
        private void StoreSecondPriorityObjects(IEnumerable<StorageFillRatio> ratios)
        {
            foreach (var fillRatio in ratios)
            {
                var validStorableObjects = fillRatio.GetStorableObjectsToStore(StoringPriority.Second, storableObjectHolder);

                foreach (var storableObject in validStorableObjects)
                {
                    var inside = TryToStoreInAllObjectsThatCanContainOtherObjects(storableObject);

                    if (!inside)
                    {
                        inside = Store(storableObject, false, true);
                    }

                    if (!inside)
                    {
                        fillRatio.ObjectCouldNotBeStored(storableObject, true);
                        continue;
                    }

                    fillRatio.ObjectStored(storableObject);

                    _storableObjects.Add(storableObject);

                    _storageItemValue += fillRatio.GetObjectValue(storableObject);
                }
            }
        }

        /// <summary>
        /// The same steps as the second-priority pass, for third-priority objects.
        /// </summary>
        private void StoreThirdPriorityObjects(IEnumerable<StorageFillRatio> ratios)
        {
            foreach (var ratio in ratios)
            {
                var validStorableObjects = ratio.GetStorableObjectsToStore(StoringPriority.Third, storableObjectHolder);

                foreach (var storableObject in validStorableObjects)
                {
                    var inside = TryToStoreInAllObjectsThatCanContainOtherObjects(storableObject);

                    if (!inside)
                    {
                        inside = Store(storableObject, false, true);
                    }

                    if (!inside)
                    {
                        ratio.ObjectCouldNotBeStored(storableObject, true);
                        continue;
                    }

                    ratio.ObjectStored(storableObject);

                    _storableObjects.Add(storableObject);

                    _storageItemValue += ratio.GetObjectValue(storableObject);
                }
            }
        }

        private void CheckAllRatios(List<StorageFillRatio> ratios)
        {
            // Ratios left short by objects that could not be stored are retried; if all are full
            // nothing else happens.
            var allRatios = ratios.Where(r => r.GetStoredObjects().Count < r.RequiredAmount).ToList();

            if (!allRatios.Any()) return;

            RemoveEmptyCardBoardBoxes();

            // The pass counter goes up after each pass and the method stops once it exceeds 100,
            // so at most 101 passes run before the error is logged.
            var endlessLoopMaxCount = 0;
            var stillContinue = true;

            while (stillContinue)
            {
                // Each short ratio picks its replacements to the end before they are stored below.
                foreach (var ratio in allRatios)
                {
                    var picking = ratio.FindObjectsToStore(storableObjectHolder, storableObjectHolder.GetObjectsForZone(storageZone), new CoroutineFinishChecker(), storageZone);
                    // Driving the enumerator by hand completes it inside this call instead of over
                    // frames, and the fresh finish checker is not waited on.
                    while (picking.MoveNext()) { }
                }

                StoreFirstPriorityObjects(allRatios);
                StoreSecondPriorityObjects(allRatios);
                StoreThirdPriorityObjects(allRatios);

                // The loop condition checks every ratio, not only the short ones that are being
                // refilled.
                stillContinue = ratios.Any(r => !r.AllObjectsStored());

                endlessLoopMaxCount++;

                if (endlessLoopMaxCount > 100)
                {
                    Debug.LogError("While count exceeded 100");
                    return;
                }
            }
        }

        private void RemoveEmptyCardBoardBoxes()
        {
            var emptyBoxes = _cardBoardBoxes.Where(x => x.IsEmpty()).ToList();

            while (_cardBoardBoxes.Count > 0)
            {
                var storableObject = _cardBoardBoxes[0];
                storableObject.RemoveObject();
                storableObject.DestroyObject();
                _cardBoardBoxes.Remove(storableObject);
            }
        }

        /// <summary>
        /// Returns on the first container that accepts the object, and returns false when the
        /// container list is empty or none accepts it. Cardboard boxes are not tried here.
        /// </summary>
        private bool TryToStoreInObjectsThatCanContainOtherObjects(StorableObject storableObject)
        {
            var inside = false;

            foreach (var objectsThatCanContainOtherObject in _objectsThatCanContainOtherObjects)
            {
                inside = objectsThatCanContainOtherObject.StoreInside(storableObject);

                if (inside) break;
            }

            return inside;
        }

        private bool TryToStoreInAllObjectsThatCanContainOtherObjects(StorableObject storableObject)
        {
            // The containers are tried before the cardboard boxes. Concat is lazy, so the lists
            // are read while the loop runs.
            var concat = _objectsThatCanContainOtherObjects.Concat(_cardBoardBoxes);

            var inside = false;

            foreach (var objectsThatCanContainOtherObject in concat)
            {
                inside = objectsThatCanContainOtherObject.StoreInside(storableObject);

                if (inside) break;
            }

            return inside;
        }

        private List<StorageFillRatio> GetRatios()
        {
            // SetCostValues only clears each ratio's picks and count; the building price and
            // ranges passed to it are not used.
            var storageFillRatios = _storageFillRatioHolder.GetStorageFillRatios();

            foreach (var ratio in storageFillRatios)
                ratio.SetCostValues(_storageValue, ratioRange, lowerRatioRange);

            return storageFillRatios;
        }

        /// <summary>
        /// Creates eight boxes and stores each one on the floor without checking the result of
        /// Store. Every box is added to _cardBoardBoxes and has its storages initialised.
        /// </summary>
        private void SpawnCardBoardBoxes()
        {
            var boxCount = 8;

            for (var i = 0; i < boxCount; i++)
            {
                var instantiate = Instantiate(storableObjectHolder.GetCardBoardBox());

                var cardBoardBox = instantiate.GetComponent<StorableObject>();

                _cardBoardBoxes.Add(cardBoardBox);

                cardBoardBox.Init();

                Store(cardBoardBox, false, true);
                cardBoardBox.InitStorages();
            }
        }

        /// <summary>
        /// Makes 300 attempts. Each attempt picks holder index 4 or 3 with equal chance and tries
        /// the cardboard boxes first, then the floor. An object that fits nowhere is left as
        /// instantiated and is not tracked.
        /// </summary>
        private void SpawnSomeObjects()
        {
            int objectCount = 300;

            for (var i = 0; i < objectCount; i++)
            {
                var objectOrder = Random.Range(0, 2);

                int index = objectOrder == 0 ? 4 : 3;

                var instantiate = Instantiate(storableObjectHolder.GetStorableObject(index));

                var freeObject = instantiate.GetComponent<StorableObject>();

                freeObject.Init();

                var inside = TryStoringInCardBoardBoxes(freeObject);

                if (!inside)
                {
                    inside = Store(freeObject, false, true);
                }

                if (!inside)
                {
                    continue;
                }

                _storableObjects.Add(freeObject);
            }
        }

        /// <summary>
        /// Stops at the first box that accepts the object; returns false if there are no boxes.
        /// </summary>
        private bool TryStoringInCardBoardBoxes(StorableObject storableObject)
        {
            var inside = false;

            foreach (var cardboardBox in _cardBoardBoxes)
            {
                inside = cardboardBox.StoreInside(storableObject);

                if (inside) break;
            }

            return inside;
        }

        /// <summary>
        /// Only objects in _storableObjects are released; containers and floor-only objects are
        /// not.
        /// </summary>
        private void ReleaseObjectsForASecond()
        {
            foreach (var storableObject in _storableObjects)
                storableObject.ReleaseForASecond();
        }

        public void OpenStorage()
        {
            doorWithAnimation.EnableDoor(this);
            unitLight.SetActive(true);

            // The tutorial marker is moved to this unit only while the tutorial is unplayed and at
            // step 4.
            if (!SaveManager.Instance.GetGameData().tutorialPlayed && SaveManager.Instance.GetGameData().tutorialIndex== 4)
            {
                TutorialManagerScript.Instance.SetPositionForTutorial(transform.position);
            }
            // Read before CheckDoor starts, because that coroutine measures the distance to this
            // transform.
            playerTransform = PlayerController.instance.transform;
            // A real car becomes an owned vehicle. Its StorableObject component is destroyed, and
            // an Item with the car's name is added to the saved vehicles.
            if (_carName != string.Empty)
            {
                var item = new Item();
                item.name= _carName;
                item.isPurchased = true;
                Destroy(_car.GetComponent<StorableObject>());
                SaveManager.Instance.GetGameData().ownedVehicles.Add(item);
                SaveManager.Instance.GetGameData().vehicleWasOwned = true;
                VehicleManager.Instance.AddCarToOwnedVehicles(_car);
            }
            // The handle is kept so StopCoroutine can end the distance check.
            _coroutine = StartCoroutine(CheckDoor());
        }

        public void ShowStorage()
        {
            doorWithAnimation.OpenDoorForShow();
            unitLight.SetActive(true);
        }

        public void CloseStorageDoor()
        {
            doorWithAnimation.CloseDoorForShow();
            unitLight.SetActive(false);
        }

        public void StoragePurchased()
        {
            doorWithAnimation.Interact();
            unitLight.SetActive(true);
        }


        public void FullyOpenStorage()
        {
            doorWithAnimation.EnableDoor(this);
            doorWithAnimation.Interact();
            unitLight.SetActive(true);
        }

        public void LightsActive()
        {
            unitLight.SetActive(true);
        }

        Coroutine _coroutine;
        IEnumerator CheckDoor()
        {
            // The outline appears within 40 units and goes away only beyond 45. The 5-unit gap
            // stops it from flickering when the player stands near the edge; for example, at 42
            // units after being shown it stays visible.
            yield return new WaitUntil(() => (transform.position - playerTransform.position).magnitude <= 40);
            doorWithAnimation.ShowOutline();
            yield return new WaitUntil(() => (transform.position - playerTransform.position).magnitude > 45);
            doorWithAnimation.HideOutline();
            // Starts itself again and keeps the new handle in _coroutine, so StopCoroutine always
            // targets the current run.
            _coroutine = StartCoroutine(CheckDoor());
        }

        /// <summary>
        /// Calls the MonoBehaviour overload with the stored handle, and does nothing if no check
        /// has started yet.
        /// </summary>
        public void StopCoroutine()
        {
            if(_coroutine!=null)
                StopCoroutine(_coroutine);
        }

        public void Load(string saveText)
        {
            // Loading has two passes. Every object is spawned before any parent is looked up, so a
            // child listed before its parent still finds it.
            _saveDatas.Clear();
            var loadDatas = Helpers.GetLoadDatas(saveText);


            foreach (var loadData in loadDatas)
            {
                var spawnedObject = Instantiate(storableObjectHolder.GetSpecificStorableObject(loadData.prefabName))
                    .GetComponent<StorableObject>();

                spawnedObject.Init();

                spawnedObject.transform.position = loadData.position;
                spawnedObject.transform.eulerAngles = loadData.rotation;

                // Keeping the spawned instance on its load entry lets the second pass reach the
                // parent's instance.
                loadData.storableObject = spawnedObject;

                if (spawnedObject.HasStorage())
                {
                    spawnedObject.InitStorages();
                    _objectsThatCanContainOtherObjects.Add(spawnedObject);
                }
                else
                {
                    _storableObjects.Add(spawnedObject);
                }
            }

            foreach (var loadData in loadDatas)
            {
                if (loadData.parentPrefabName != "")
                {
                    // A parent is the first entry with the same prefab name and exactly the saved
                    // parent position. For example, a book whose parent is a box at (1, 0, 2) goes
                    // into the first box saved at (1, 0, 2), into the storage slot given by its
                    // parentStorageIndex.
                    var parent = loadDatas.FirstOrDefault(x =>
                        x.prefabName == loadData.parentPrefabName && x.position == loadData.parentPosition);

                    if (parent != null)
                    {
                        parent.storableObject.PutInStorage(loadData.storableObject, loadData.parentStorageIndex);
                    }
                    else
                    {
                        // An entry whose parent cannot be found is treated like an object with no
                        // parent and left on the floor.
                        _objectsInStorageLayingAround.Add(loadData.storableObject);
                    }
                }
                else
                {
                    _objectsInStorageLayingAround.Add(loadData.storableObject);
                }
            }
            // The save list is rebuilt with plain objects first and containers second, the reverse
            // of the order used after generation.
            _saveDatas.Clear();
            foreach (var storableObject in _storableObjects)
                _saveDatas.Add(storableObject.GetSaveData());

            foreach (var storableObject in _objectsThatCanContainOtherObjects)
                _saveDatas.Add(storableObject.GetSaveData());

            foreach (var storableObject in _objectsInStorageLayingAround)
                storableObject.ReleaseForASecond();
        }
    }
}
