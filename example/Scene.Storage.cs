// The storage units: the item catalogue and its prefabs, the units with their doors, signs and bid starters, the auction
// plan, the snapshots, the day clock, the website's auction list, the map pointer and the player's level.
using System;
using System.Collections.Generic;
using System.IO;
using Managers;
using ScriptableObjects;
using Storage;
using Storage.Interactables;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>The units: id, zone, rarity, whether the fixed generate data fills it, and where it stands (facing +z).</summary>
        public static readonly (int id, StorageZone zone, Rarity rarity, bool fixedData, Vector3 position)[] StorageUnits =
        {
            (1, StorageZone.First, Rarity.Common, true, new Vector3(60f, 0f, 60f)),
            (2, StorageZone.First, Rarity.Common, false, new Vector3(68f, 0f, 60f)),
            (3, StorageZone.Second, Rarity.Rare, false, new Vector3(120f, 0f, 60f)),
            (4, StorageZone.Third, Rarity.Epic, false, new Vector3(180f, 0f, 60f)),
            (5, StorageZone.Fourth, Rarity.Legendary, false, new Vector3(240f, 0f, 60f)),
        };

        /// <summary>A unit's floor (x wide, z deep) and height: a found car must fit.</summary>
        static readonly Vector3 StorageAreaSize = new Vector3(5f, 3f, 6f);

        // data/StorableObjectHolder.json: the holder's data lists by field name, each entry a StorableObjectData's
        // fields plus what its prefab is made of; "cars" names the cars' own data assets.
        [Serializable]
        class StorableObjectEntry
        {
            public Vector3 size;
            public int storages;
            public string opener;
            public float junkValue;
            public float expValue;
            public int storingPriority;
            public float baseValue;
            public Item itemData;
        }

        [Serializable]
        class StorableObjectCatalogue
        {
            public List<StorableObjectEntry> zone1ObjectDataContainer;
            public List<StorableObjectEntry> zone2ObjectDataContainer;
            public List<StorableObjectEntry> zone3ObjectDataContainer;
            public List<StorableObjectEntry> zone4ObjectDataContainer;
            public List<StorableObjectEntry> cardBoardBoxDataContainer;
            public List<StorableObjectEntry> junkObjectDataContainer;
            public List<string> cars;
            public StorableObjectEntry carJunk;
        }

        /// <summary>An item's body on the item layer: a rigidbody, a box collider of the given size standing on its origin, and its bounds renderer.</summary>
        static GameObject MakeItemBody(string name, Transform parent, Vector3 size, out MeshRenderer bounds)
        {
            var go = Make(name, parent, typeof(Rigidbody), typeof(BoxCollider));
            go.layer = 6;
            go.GetComponent<Rigidbody>().drag = 5f;
            var collider = go.GetComponent<BoxCollider>();
            collider.size = size;
            collider.center = new Vector3(0f, size.y / 2f, 0f);
            bounds = Make("Bounds", go.transform, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
            bounds.transform.localPosition = collider.center;
            bounds.transform.localScale = size;
            return go;
        }

        static partial void BuildStorage()
        {
            const int ItemLayer = 6, InteractableLayer = 8;
            var bidIncreaseAmountHolder = DataAssets.Load<BidIncreaseAmountHolder>("BidIncreaseAmountHolder");

            // Prefabs: active roots under an inactive holder, so their copies come out active as from a prefab asset.
            var prefabs = Make("StoragePrefabs");
            prefabs.SetActive(false);

            StorableObjectData Data(StorableObjectEntry entry)
            {
                var data = ScriptableObject.CreateInstance<StorableObjectData>();
                data.name = entry.itemData.name;
                JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(entry), data);
                return data;
            }

            // An item: body and collider, its bounds renderer, and a compartment (a container that fills it while the unit
            // is generated, and the storage that holds it afterwards) for each storage, behind a drawer each or one door; a box's
            // compartment has no door and no storage, and its container takes what is dropped in with E.
            GameObject MakeItem(string name, StorableObjectData data, Vector3 size, int storages = 0, string opener = null)
            {
                var go = MakeItemBody(name, prefabs.transform, size, out var bounds);

                var dynamicContainers = new List<DynamicContainer>();
                var basicStorages = new List<BasicStorage>();
                var interactables = new List<InteractableBase>();
                var inner = new Vector3(size.x * 0.9f, size.y * 0.9f / Math.Max(1, storages), size.z * 0.9f);
                for (int i = 0; i < storages; i++)
                {
                    var center = new Vector3(0f, size.y * (i + 0.5f) / storages, 0f);
                    var container = Make("Container" + i, go.transform, typeof(GridController), typeof(DynamicContainer));
                    container.transform.localPosition = center;
                    container.GetComponent<GridController>().Set("horizontalGrids", Mathf.Max(1, Mathf.RoundToInt(inner.z / 0.1f)));
                    var volume = Make("Volume", container.transform, typeof(MeshRenderer));
                    volume.transform.localScale = inner;
                    dynamicContainers.Add(container.GetComponent<DynamicContainer>().Set("rend", volume.GetComponent<MeshRenderer>()));
                    if (string.IsNullOrEmpty(opener))
                    {
                        var trigger = container.AddComponent<BoxCollider>();
                        trigger.size = inner;
                        trigger.isTrigger = true;
                        continue;
                    }

                    var holder = go.transform;
                    if (opener == "Drawer")
                    {
                        var drawer = Make("Drawer" + i, go.transform, typeof(BoxCollider));
                        drawer.layer = InteractableLayer;
                        drawer.transform.localPosition = center;
                        drawer.GetComponent<BoxCollider>().size = inner;
                        interactables.Add(drawer.AddComponent<Drawer>().Set("openedPosition", center + new Vector3(0f, 0f, size.z * 0.6f)));
                        holder = drawer.transform;
                    }
                    var storage = Make("Storage" + i, holder, typeof(BoxCollider));
                    storage.tag = "Basic Storage";
                    storage.transform.position = container.transform.position;
                    storage.GetComponent<BoxCollider>().size = inner;
                    storage.GetComponent<BoxCollider>().isTrigger = true;
                    basicStorages.Add(storage.AddComponent<BasicStorage>());
                    if (opener == "Drawer") ((Drawer)interactables[i]).Set("basicStorage", basicStorages[i]);
                }
                if (opener == "Door")
                {
                    var door = Make("Door", go.transform, typeof(BoxCollider));
                    door.layer = InteractableLayer;
                    door.transform.localPosition = new Vector3(0f, size.y / 2f, size.z / 2f);
                    door.GetComponent<BoxCollider>().size = new Vector3(size.x, size.y, 0.05f);
                    interactables.Add(door.AddComponent<Door>().Set("openedRotation", new Vector3(0f, -100f, 0f)));
                }

                go.AddComponent<StorableObject>().Set("storableObjectData", data).Set("boundsMeshRenderer", bounds)
                    .Set("dynamicContainers", dynamicContainers).Set("basicStorages", basicStorages).Set("interactables", interactables);
                return go;
            }

            GameObject MakeCatalogueItem(StorableObjectEntry entry, StorableObjectData data)
            {
                var go = MakeItem(entry.itemData.name, data, entry.size, entry.storages, entry.opener);
                if (entry.itemData.itemType == ItemType.Junk && entry.junkValue > 0f)
                {
                    // Junk is sold where it lies with E, not picked up.
                    go.layer = InteractableLayer;
                    var junk = go.AddComponent<Junk>().Set("junkValue", entry.junkValue).Set("expValue", entry.expValue).Set("expInfoKey", "JunkSold");
                    go.GetComponent<StorableObject>().Set("interactables", new List<InteractableBase> { junk });
                }
                else go.AddComponent<ObjectGrabbable>();
                return go;
            }

            // A covered car: the body rests frozen without its collider until the cover, a body of its own, is clicked away
            // (CarMystBlankedController).
            void Cover(GameObject car, VehicleUseController vehicleUseController, Collider junkCollider)
            {
                var size = car.GetComponent<BoxCollider>().size;
                var cover = Make("Cover", car.transform, typeof(BoxCollider), typeof(Rigidbody));
                cover.layer = ItemLayer;
                cover.GetComponent<Rigidbody>().isKinematic = true;
                cover.transform.localPosition = car.GetComponent<BoxCollider>().center;
                cover.GetComponent<BoxCollider>().size = size + Vector3.one * 0.1f;
                cover.AddComponent<CarMystBlankedController>().Set("vehicleUseController", vehicleUseController).Set("junkCollider", junkCollider);
            }

            // The catalogue and its prefabs.
            var catalogue = JsonUtility.FromJson<StorableObjectCatalogue>(File.ReadAllText(Path.Combine(DataAssets.DataPath, "StorableObjectHolder.json")));
            var storableObjectHolder = DataAssets.Load<StorableObjectHolder>("StorableObjectHolder");
            void Fill(string prefabField, string dataField, List<StorableObjectEntry> entries)
            {
                var prefabList = new List<GameObject>();
                var dataList = new List<StorableObjectData>();
                foreach (var entry in entries)
                {
                    dataList.Add(Data(entry));
                    prefabList.Add(MakeCatalogueItem(entry, dataList[dataList.Count - 1]));
                }
                storableObjectHolder.Set(prefabField, prefabList).Set(dataField, dataList);
            }
            // The asset outlives the scene: every list is set anew with this scene's prefabs (the general list starts empty).
            storableObjectHolder.Set("storableObjects", new List<GameObject>()).Set("storableObjectDataContainer", new List<StorableObjectData>());
            Fill("zone1Objects", "zone1ObjectDataContainer", catalogue.zone1ObjectDataContainer);
            Fill("zone2Objects", "zone2ObjectDataContainer", catalogue.zone2ObjectDataContainer);
            Fill("zone3Objects", "zone3ObjectDataContainer", catalogue.zone3ObjectDataContainer);
            Fill("zone4Objects", "zone4ObjectDataContainer", catalogue.zone4ObjectDataContainer);
            Fill("cardBoardBoxes", "cardBoardBoxDataContainer", catalogue.cardBoardBoxDataContainer);
            Fill("junkObjects", "junkObjectDataContainer", catalogue.junkObjectDataContainer);

            // The cars found in units: plain cars of the models whose data the garage uses (data/<name>.json).
            var cars = new List<GameObject>();
            foreach (var carName in catalogue.cars)
            {
                var carData = DataAssets.Load<StorableObjectData>(carName);
                var b = carData.boundsData;
                var size = new Vector3(Mathf.Abs(b.FrontRight.x - b.BackLeft.x), b.Height, Mathf.Abs(b.FrontRight.z - b.BackLeft.z));
                var car = MakeItem(carName, carData, size);
                car.tag = "Car";
                car.GetComponent<StorableObject>().Set("isCar", true);
                car.AddComponent<car>();
                car.AddComponent<CarIdentifier>().carData = carData;
                var use = car.AddComponent<VehicleUseController>();
                Cover(car, use, car.GetComponent<BoxCollider>());
                cars.Add(car);
            }
            var carJunk = MakeItem(catalogue.carJunk.itemData.name, Data(catalogue.carJunk), catalogue.carJunk.size);
            Cover(carJunk, null, carJunk.GetComponent<BoxCollider>());
            storableObjectHolder.Set("cars", cars).Set("carJunk", carJunk);

            var fillRatioHolder = DataAssets.Load<StorageFillRatioHolder>("StorageFillRatioHolder");
            var fixedData = DataAssets.Load<FixedStorageGenerateDataHolder>("FixedStorageGenerateDataHolder")
                .Set("storageFillRatioHolder", fillRatioHolder);
            var dynamicData = DataAssets.Load<DynamicStorageGenerateDataHolder>("DynamicStorageGenerateDataHolder")
                .Set("storageFillRatioHolders", new List<StorageFillRatioHolder> { fillRatioHolder, DataAssets.Load<StorageFillRatioHolder>("StorageFillRatioHolderCar") });

            // The units.
            var town = Make("StorageUnits");
            var controllers = new List<StorageController>();
            foreach (var unit in StorageUnits)
            {
                var go = Make("StorageUnit" + unit.id, town.transform, typeof(GridController));
                go.transform.position = unit.position;
                go.GetComponent<GridController>().Set("horizontalGrids", 12); // half-metre cells
                var area = Make("AreaCube", go.transform, typeof(MeshRenderer));
                area.transform.localPosition = new Vector3(0f, StorageAreaSize.y / 2f, 0f);
                area.transform.localScale = StorageAreaSize;

                // The roll-up door: its mesh is child 0; E on it opens a won unit.
                var door = Make("Door", go.transform, typeof(BoxCollider), typeof(Animator), typeof(Outline), typeof(InteractInfo));
                door.layer = InteractableLayer;
                door.GetComponent<InteractInfo>().Set("key", KeyCode.E);
                door.transform.localPosition = new Vector3(0f, StorageAreaSize.y / 2f, StorageAreaSize.z / 2f + 0.2f);
                door.GetComponent<BoxCollider>().size = new Vector3(StorageAreaSize.x, StorageAreaSize.y, 0.1f);
                Make("DoorMesh", door.transform, typeof(MeshRenderer)).transform.localScale = new Vector3(StorageAreaSize.x, StorageAreaSize.y, 0.05f);
                // The closed front, just behind the door and clear of the area (a car's cover reaches 0.05 past its front edge),
                // stops the hand's rays to the unit's contents; a won unit's door, in front of it, still takes E.
                var front = Make("FrontStorageCollider", go.transform, typeof(BoxCollider));
                front.layer = InteractableLayer;
                front.transform.localPosition = door.transform.localPosition - new Vector3(0f, 0f, 0.1f);
                front.GetComponent<BoxCollider>().size = new Vector3(StorageAreaSize.x, StorageAreaSize.y, 0.1f);
                var doorWithAnimation = door.AddComponent<DoorWithAnimation>().Set("animator", door.GetComponent<Animator>())
                    .Set("openStorageInfo", door.GetComponent<Outline>()).Set("interactInfo", door.GetComponent<InteractInfo>())
                    .Set("frontStorageCollider", front);

                var sign = Make("AuctionSign", go.transform).AddComponent<AuctionSignController>();
                sign.transform.localPosition = new Vector3(StorageAreaSize.x / 2f + 0.5f, 2f, StorageAreaSize.z / 2f + 0.5f);
                var activeObject = Make("Active", sign.transform);
                activeObject.transform.position = go.transform.position; // the live auction is staged from the bid starter's parent
                sign.Set("activeObject", activeObject);

                // The bid starter in front of the door, shown once the unit's snapshot is taken, under the sign's active
                // object: it is reached only in the auction's hours and in an open zone.
                var bidStarterObject = Make("BidStarter", activeObject.transform, typeof(BoxCollider));
                bidStarterObject.layer = InteractableLayer;
                bidStarterObject.transform.position = go.transform.position + new Vector3(0f, 1f, StorageAreaSize.z / 2f + 1.5f);
                var bidStarter = bidStarterObject.AddComponent<BidStarter>().Set("amountHolder", bidIncreaseAmountHolder).Set("parent", bidStarterObject);
                bidStarterObject.SetActive(false);

                // Where the live auction's four bidders and the auctioneer (the middle point, 2) stand, and what they look at.
                var spawnPoints = new List<Transform>();
                for (int i = 0; i < 5; i++)
                {
                    var point = Make("NpcSpawnPoint" + i, go.transform);
                    point.transform.localPosition = new Vector3(-4f + 2f * i, 0f, StorageAreaSize.z / 2f + 4f);
                    spawnPoints.Add(point.transform);
                }
                var lookPoint = Make("LookPoint", go.transform);
                lookPoint.transform.localPosition = new Vector3(0f, 1.5f, StorageAreaSize.z / 2f);

                var controller = go.AddComponent<StorageController>().Set("id", unit.id).Set("storageZone", unit.zone).Set("rarity", unit.rarity)
                    .Set("storageGenerateDataHolder", unit.fixedData ? fixedData : dynamicData).Set("storableObjectHolder", storableObjectHolder)
                    .Set("areaCube", area.GetComponent<MeshRenderer>()).Set("doorWithAnimation", doorWithAnimation)
                    .Set("auctionSignController", sign).Set("bidStarter", bidStarter).Set("bidStarterObject", bidStarterObject);
                controller.npcSpawnPoints = spawnPoints;
                controller.lookPoint = lookPoint.transform;
                controllers.Add(controller);
            }
            Managers.GetComponentInChildren<StorageManager>(true).Set("storageControllers", controllers);
            Managers.GetComponentInChildren<PersonalStorage>(true).Set("storableObjectHolder", storableObjectHolder);
            AddManager<StorageAuctionPlanner>();
            var snapshots = AddManager<StorageSnapShotManager>();
            snapshots.Set("snapshotCam", Make("SnapshotCamera", snapshots.transform, typeof(Camera)).GetComponent<Camera>());

            // The player's level.
            var levels = AddManager<LevelManager>().Set("playerLevelData", DataAssets.Load<PlayerLevelData>("PlayerLevelData"));
            levels.expData = DataAssets.Load<ExpData>("ExpData");

            // The day clock: the sun and the night grading.
            var profile = ScriptableObject.CreateInstance<VolumeProfile>();
            profile.Add<LiftGammaGain>();
            var sun = Make("Sun", null, typeof(Light)).GetComponent<Light>();
            sun.type = LightType.Directional;
            Make("Lighting").AddComponent<LightingManager>().Set("DirectionalLight", sun).Set("Preset", DataAssets.Load<LightingPreset>("LightingPreset"))
                .Set("profile", profile).Set("oneDayTime", 1440f);

            // The minimap's route target and the on-screen pointer to it.
            var canvas = UnityEngine.Object.FindObjectOfType<MainCanvasManager>(true).transform;
            Make("Minimap", canvas).AddComponent<Minimap>().Set("destinationIcon", Make("DestinationIcon", canvas).transform);
            var pointer = Make("MapPointer", canvas).AddComponent<MapPointerManager>().Set("gameData", GameData);
            var dot = Make("Dot", pointer.transform, typeof(Image));
            dot.SetActive(false);
            pointer.Set("dotImg", dot.GetComponent<Image>());

            // The website's auction list: a row a unit, whose route button points the map at the unit.
            var row = Make("StorageRow", prefabs.transform).AddComponent<BidRowController>();
            Make("RouteButton", row.transform, typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddPersistentListener(row, "SetDestination");
            var available = Make("Available", row.transform);
            row.Set("availableObject", available);
            Make("OpenButton", available.transform, typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddPersistentListener(row, "OpenBidPageButton");
            var list = Make("AuctionListPage", ComputerCanvas.transform).AddComponent<BidListPageController>()
                .Set("storageRowPrefab", row.gameObject).Set("bidIncreaseAmountHolder", bidIncreaseAmountHolder);
            list.Set("storageRowParent", Make("Rows", list.transform).transform);
            Make("BackButton", list.transform, typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddPersistentListener(list, "ClosePage");
            list.gameObject.SetActive(false);
            // The website's zone buttons: each loads its zone's auctions and shows the list.
            var zones = Make("AuctionZones", ComputerCanvas.transform);
            for (int zone = 1; zone <= 4; zone++)
            {
                var onClick = Make("Zone" + zone + "Button", zones.transform, typeof(Image), typeof(Button)).GetComponent<Button>().onClick;
                onClick.AddPersistentListener(list, "LoadAuctions", zone);
                onClick.AddPersistentListener(list.gameObject, "SetActive", true);
            }
        }
    }
}
