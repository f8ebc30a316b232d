// Items in the world: the tools in the player's hand and their manager, the hover card, the key prompts on the items, the
// twin-door cupboard, the home's personal storage area and the catcher of items that fall out of the world.
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using ScriptableObjects;
using Storage;
using Storage.Interactables;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>The home's personal storage (a trigger tagged "Storage") and the yard beyond its door (tagged "OutSide").</summary>
        public static readonly Bounds PersonalStorageArea = new Bounds(new Vector3(-8f, 1.5f, 0f), new Vector3(6f, 3f, 6f));
        public static readonly Bounds OutSideArea = new Bounds(new Vector3(-16f, 1.5f, 0f), new Vector3(8f, 3f, 12f));

        static partial void BuildItems()
        {
            const int ItemLayer = 6;
            var prefabs = Make("ItemsPrefabs");
            prefabs.SetActive(false);

            AddManager<ItemScannerManager>();

            // The tools ride in front of the player's camera: each is shown at its equip point while in hand.
            var pickup = Object.FindObjectOfType<ItemPickupController>(true);
            var view = pickup.GetComponentInChildren<CinemachineVirtualCamera>(true).transform;
            Transform Point(string name, Vector3 localPosition)
            {
                var point = Make(name, view).transform;
                point.localPosition = localPosition;
                return point;
            }
            GameObject Model(string name, Transform parent)
            {
                var model = Make(name, parent, typeof(MeshRenderer));
                model.SetActive(false);
                return model;
            }

            var scanner = Make("PriceScanner", view).AddComponent<PriceScannerController>();
            var scannerModel = Model("ScannerModel", scanner.transform);
            var beam = Make("ScanBeam", scannerModel.transform);
            beam.SetActive(false);
            var sparks = new List<GameObject>();
            for (int i = 0; i < 3; i++)
            {
                sparks.Add(Make("ScanSpark" + i, scanner.transform));
                sparks[i].SetActive(false);
            }
            scanner.Set("ItemPickupController", pickup).Set("toolObject", scannerModel.transform)
                .Set("equipTarget", Point("ScannerEquipPoint", new Vector3(0.3f, -0.25f, 0.5f)))
                .Set("unEquipTarget", Point("ScannerStowPoint", new Vector3(0.3f, -0.8f, 0.3f)))
                .Set("scannerText", Make("ScannerScreen", scannerModel.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>())
                .Set("effectObjectTransform", beam.transform).Set("effectObjects", sparks).Set("layerMask", (LayerMask)(1 << ItemLayer));

            var repairTool = Make("RepairTool", view).AddComponent<RepairToolController>();
            var repairModel = Model("RepairToolModel", repairTool.transform);
            repairTool.Set("ItemPickupController", pickup).Set("toolObject", repairModel.transform)
                .Set("equipTarget", Point("RepairToolEquipPoint", new Vector3(0.3f, -0.25f, 0.5f)))
                .Set("unEquipTarget", Point("RepairToolStowPoint", new Vector3(0.3f, -0.8f, 0.3f)))
                .Set("animator", repairModel.AddComponent<Animator>()).Set("layerMask", (LayerMask)(1 << ItemLayer));

            AddManager<UserToolManager>().Set("priceScannerController", scanner).Set("repairToolController", repairTool);

            // The hover card: rarity and condition colours tell the lines apart (a broken item's price takes the bad colour).
            var canvas = Object.FindObjectOfType<MainCanvasManager>(true).transform;
            var hover = Make("HoverInfo", canvas).AddComponent<HoverInfoController>();
            var panel = Make("HoverInfoPanel", hover.transform);
            hover.Set("panel", panel)
                .Set("commonColor", Color.white).Set("rareColor", new Color(0.2f, 0.5f, 1f)).Set("epicColor", new Color(0.6f, 0.2f, 0.9f))
                .Set("legendaryColor", new Color(1f, 0.6f, 0f)).Set("badColor", Color.red).Set("middleColor", Color.yellow).Set("goodColor", Color.green);
            foreach (var field in new[] { "nameText", "rarityText", "descriptionText", "typeText", "conditionText", "basePriceText" })
                hover.Set(field, Make(field, panel.transform, typeof(Text)).GetComponent<Text>());

            // The catalogue's general list holds the cupboard with twin doors, so the personal storage can spawn it back; the
            // second zone's list holds it too, so the units hold it.
            var holder = Field<StorableObjectHolder>(Object.FindObjectOfType<PersonalStorage>(true), "storableObjectHolder");
            var cupboardData = DataAssets.Load<StorableObjectData>("Cupboard");
            var cupboard = MakeCupboard(prefabs.transform, cupboardData, new Vector3(1f, 1.6f, 0.5f));
            Field<List<GameObject>>(holder, "storableObjects").Add(cupboard);
            Field<List<StorableObjectData>>(holder, "storableObjectDataContainer").Add(cupboardData);
            Field<List<GameObject>>(holder, "zone2Objects").Add(cupboard);
            Field<List<StorableObjectData>>(holder, "zone2ObjectDataContainer").Add(cupboardData);

            // The key prompts: the mouse picks an item up, E opens a drawer or door, sells junk and uses a box.
            var items = new List<GameObject>(holder.GetAllStorableObjects());
            foreach (var zone in new[] { StorageZone.First, StorageZone.Second, StorageZone.Third, StorageZone.Fourth })
                items.AddRange(holder.GetObjectsForZone(zone));
            items.AddRange(holder.GetAllBoxes());
            items.AddRange(holder.GetJunkObjects());
            foreach (var item in items.Distinct())
            {
                var info = item.AddComponent<InteractInfo>();
                if (item.GetComponent<Junk>()) info.Set("key", KeyCode.E).Set("info", "to sell");
                else info.Set("info", "to pick up").Set("isbox", item.GetComponent<StorableObject>().StorableObjectData.itemData.itemType == ItemType.Box);
                foreach (var opener in item.GetComponentsInChildren<InteractableBase>(true))
                {
                    if (opener.gameObject == item) continue;
                    // A hit names the object of the collider's body: a drawer or door is reached by E through a body of its own.
                    if (!opener.GetComponent<Rigidbody>()) opener.gameObject.AddComponent<Rigidbody>().isKinematic = true;
                    opener.gameObject.AddComponent<InteractInfo>().Set("key", KeyCode.E).Set("info", "to open");
                }
            }

            // The home's storage room and the yard beyond its door.
            var home = Object.FindObjectOfType<ComputerController>(true).transform.parent;
            void Area(string name, string tag, Bounds bounds)
            {
                var area = Make(name, home, typeof(BoxCollider));
                area.tag = tag;
                area.transform.position = bounds.center;
                area.GetComponent<BoxCollider>().size = bounds.size;
                area.GetComponent<BoxCollider>().isTrigger = true;
            }
            Area("PersonalStorageArea", "Storage", PersonalStorageArea);
            Area("OutSide", "OutSide", OutSideArea);

            // Below the world: an item that falls here is quick sold or lost.
            var catcher = Make("FallenItemsCatcher", null, typeof(BoxCollider));
            catcher.transform.position = new Vector3(0f, -30f, 0f);
            catcher.GetComponent<BoxCollider>().size = new Vector3(2000f, 10f, 2000f);
            catcher.GetComponent<BoxCollider>().isTrigger = true;
            catcher.AddComponent<ItemDestroyerForFallenObjects>();
        }

        /// <summary>A cupboard whose two doors swing open together (TwinDoor) over its one storage.</summary>
        static GameObject MakeCupboard(Transform prefabs, StorableObjectData data, Vector3 size)
        {
            const int InteractableLayer = 8;
            var go = MakeItemBody(data.itemData.name, prefabs, size, out var bounds);
            var collider = go.GetComponent<BoxCollider>();

            var inner = size * 0.9f;
            var container = Make("Container", go.transform, typeof(GridController), typeof(DynamicContainer));
            container.transform.localPosition = collider.center;
            container.GetComponent<GridController>().Set("horizontalGrids", Mathf.RoundToInt(inner.z / 0.1f));
            var volume = Make("Volume", container.transform, typeof(MeshRenderer));
            volume.transform.localScale = inner;
            var storage = Make("Storage", go.transform, typeof(BoxCollider));
            storage.tag = "Basic Storage";
            storage.transform.localPosition = collider.center;
            storage.GetComponent<BoxCollider>().size = inner;
            storage.GetComponent<BoxCollider>().isTrigger = true;

            // The doors' frame takes E; each leaf hangs at its outer edge.
            var doors = Make("Doors", go.transform, typeof(BoxCollider));
            doors.layer = InteractableLayer;
            doors.transform.localPosition = new Vector3(0f, size.y / 2f, size.z / 2f);
            doors.GetComponent<BoxCollider>().size = new Vector3(size.x, size.y, 0.05f);
            Transform Leaf(string name, float x)
            {
                var hinge = Make(name, doors.transform).transform;
                hinge.localPosition = new Vector3(x, 0f, 0f);
                Make("Panel", hinge, typeof(MeshRenderer)).transform.localPosition = new Vector3(-x / 2f, 0f, 0f);
                return hinge;
            }
            var twinDoor = doors.AddComponent<TwinDoor>()
                .Set("door1", Leaf("LeftDoor", -size.x / 2f)).Set("door1OpenedRotation", new Vector3(0f, -100f, 0f))
                .Set("door2", Leaf("RightDoor", size.x / 2f)).Set("door2OpenedRotation", new Vector3(0f, 100f, 0f));

            go.AddComponent<StorableObject>().Set("storableObjectData", data).Set("boundsMeshRenderer", bounds)
                .Set("dynamicContainers", new List<DynamicContainer> { container.GetComponent<DynamicContainer>() })
                .Set("basicStorages", new List<BasicStorage> { storage.AddComponent<BasicStorage>() })
                .Set("interactables", new List<InteractableBase> { twinDoor });
            go.AddComponent<ObjectGrabbable>();
            return go;
        }
    }
}
