// The town: the streets' waypoints and the pedestrians, the stations, the yard sale, the sound manager, the pause menu and the object pooler.
using System;
using System.Collections.Generic;
using System.IO;
using Managers;
using ScriptableObjects;
using Storage;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using YardSale;
using Object = UnityEngine.Object;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>The layer of the streets' waypoints, which the pedestrians' rays look for.</summary>
        public const int WayPointLayer = 9;
        /// <summary>The pedestrians' pool tags: NpcManager spawns them, and the yard sale's seller is one of them.</summary>
        public static readonly string[] PedestrianTags = { "PedestrianMan", "PedestrianWoman" };

        static ObjectPooler _pooler;

        /// <summary>The scene's ObjectPooler, made on first use; parts append their pools to it before the scene activates.</summary>
        public static ObjectPooler Pooler
        {
            get
            {
                if (_pooler) return _pooler;
                _pooler = Object.FindObjectOfType<ObjectPooler>(true) ?? AddManager<ObjectPooler>();
                _pooler.pools ??= new List<Pool>();
                return _pooler;
            }
        }

        [Serializable]
        class SoundClipNames
        {
            public List<string> wLaughSounds = new List<string>();
            public List<string> mLaughSounds = new List<string>();
        }

        [Serializable]
        class StationsData
        {
            public float travelFee;
            public List<StationData> stations = new List<StationData>();
        }

        [Serializable]
        class StationData
        {
            public string stationName;
            public Vector3 position;
            public Vector3 spawnPoint;
        }

        /// <summary>The text of data/name.json (values of a scene object's components).</summary>
        static string DataJson(string name) => File.ReadAllText(Path.Combine(DataAssets.DataPath, name + ".json"));

        static AudioClip Clip(string name) => (AudioClip)Placeholders.Blank(typeof(AudioClip), name, null);

        static partial void BuildTown()
        {
            // Prefabs: active roots under an inactive holder, so their copies come out active as from a prefab asset.
            var prefabs = Make("TownPrefabs");
            prefabs.SetActive(false);
            var canvas = Object.FindObjectOfType<MainCanvasManager>(true).transform;

            BuildSound();
            var npcManager = BuildPedestrians(prefabs.transform);
            BuildYardSale(npcManager);
            BuildStations(prefabs.transform, canvas);

            // The pause menu: Escape over the HUD opens it (MainCanvasManager), so it starts closed.
            var pauseMenu = BuildSettings("PauseMenu", canvas, GameData, null).gameObject;
            pauseMenu.SetActive(false);
            canvas.GetComponent<MainCanvasManager>().Set("pauseMenu", pauseMenu);
        }

        /// <summary>The one SoundManager: its sound list by Sound and the laugh lists from data/SoundManager.json, with blank clips.</summary>
        static void BuildSound()
        {
            var sound = Object.FindObjectOfType<SoundManager>(true);
            if (sound == null)
            {
                sound = AddManager<SoundManager>();
                sound.Set("audioSource", sound.gameObject.AddComponent<AudioSource>())
                    .Set("secondAudioSource", sound.gameObject.AddComponent<AudioSource>());
            }
            string json = DataJson("SoundManager");
            JsonUtility.FromJsonOverwrite(json, sound);
            foreach (var soundData in Field<Array>(sound, "soundDatas"))
                soundData.Set("clip", Clip(Field<Sound>(soundData, "sound").ToString()));
            var laughs = JsonUtility.FromJson<SoundClipNames>(json);
            sound.Set("announcerClip", Clip("Announcer"))
                .Set("wLaughSounds", laughs.wLaughSounds.ConvertAll(Clip))
                .Set("mLaughSounds", laughs.mLaughSounds.ConvertAll(Clip));
        }

        /// <summary>A 3 x 3 grid of street corners by the home, the pedestrians' pools, NpcManager and NpcDestroyer.</summary>
        static NpcManager BuildPedestrians(Transform prefabs)
        {
            foreach (var tag in PedestrianTags)
                Pooler.pools.Add(new Pool { tag = tag, prefab = Pedestrian(tag, prefabs), size = 5 });

            // Each corner faces +z, so its forward and right rays find the next corners along the streets; the car buyers'
            // walking points near the homes lie on these streets too.
            var streets = Make("Streets");
            var corners = new List<Transform>();
            for (int x = 0; x < 3; x++)
                for (int z = 0; z < 3; z++)
                {
                    var corner = Make("WayPoint" + x + z, streets.transform, typeof(BoxCollider));
                    corner.tag = "WayPoint";
                    corner.layer = WayPointLayer;
                    corner.transform.position = new Vector3(-10f + 20f * x, 0f, 10f + 25f * z);
                    var trigger = corner.GetComponent<BoxCollider>();
                    trigger.isTrigger = true;
                    trigger.size = new Vector3(2f, 2f, 2f);
                    corners.Add(corner.transform);
                }

            // The car buyers walk to the same points; the vehicles' part may have added the spawner already.
            var spawner = Object.FindObjectOfType<NpcSpawner>(true) ?? AddManager<NpcSpawner>();
            Field<List<Transform>>(spawner, "walkingPoints").AddRange(corners);

            var manager = AddManager<NpcManager>().Set("npcTags", new List<string>(PedestrianTags))
                .Set("maxNpcCount", 8).Set("spawnInterval", 1f);
            manager.npcDestroyDistance = 80f;
            manager.gameObject.AddComponent<NpcDestroyer>();
            return manager;
        }

        /// <summary>A pedestrian: a trigger body the agent walks, and a ragdoll of kinematic bones under the hips.</summary>
        static GameObject Pedestrian(string name, Transform prefabs)
        {
            var npc = Make(name, prefabs, typeof(BoxCollider), typeof(Rigidbody), typeof(NavMeshAgent), typeof(Animator));
            var body = npc.GetComponent<BoxCollider>();
            body.isTrigger = true;
            body.center = new Vector3(0f, 0.9f, 0f);
            body.size = new Vector3(0.6f, 1.8f, 0.6f);
            npc.GetComponent<Rigidbody>().isKinematic = true;

            var hips = Make("Hips", npc.transform, typeof(Rigidbody));
            hips.transform.localPosition = new Vector3(0f, 1f, 0f);
            Make("Spine", hips.transform, typeof(Rigidbody)).transform.localPosition = new Vector3(0f, 0.4f, 0f);
            Make("LeftLeg", hips.transform, typeof(Rigidbody)).transform.localPosition = new Vector3(-0.15f, -0.5f, 0f);
            Make("RightLeg", hips.transform, typeof(Rigidbody)).transform.localPosition = new Vector3(0.15f, -0.5f, 0f);
            foreach (var bone in hips.GetComponentsInChildren<Rigidbody>(true)) bone.isKinematic = true;

            var animator = npc.GetComponent<Animator>();
            npc.AddComponent<NpcController>().Set("agent", npc.GetComponent<NavMeshAgent>()).Set("animator", animator)
                .Set("child", hips.GetComponent<Rigidbody>()).Set("layer", (LayerMask)(1 << WayPointLayer));
            var living = npc.AddComponent<NpcSetupLiving>();
            living.animator = animator;
            living.hips = hips.GetComponent<Rigidbody>();
            return npc;
        }

        /// <summary>Two tables of two slots each, the seller's spot and data/YardSale*.json; NpcManager starts it.</summary>
        static void BuildYardSale(NpcManager npcManager)
        {
            var yard = Make("YardSale");
            yard.transform.position = new Vector3(60f, 0f, 30f);

            // A slot holds an item whose sides lie between the square roots of 70% of its area and of its area: the
            // chair-sized ones, a vase and a watch.
            float[] slotSides = { 0.55f, 0.55f, 0.22f, 0.11f };
            StoringPriority[] priorities = { StoringPriority.Second, StoringPriority.Second, StoringPriority.Third, StoringPriority.Third };
            var slots = new List<YardSaleSlot>();
            var tables = new GameObject[2];
            for (int t = 0; t < tables.Length; t++)
            {
                tables[t] = Make("Table" + t, yard.transform);
                tables[t].transform.localPosition = new Vector3(2.5f * t, 0f, 0f);
                for (int s = 0; s < 2; s++)
                {
                    int i = 2 * t + s;
                    var slot = Make("Slot" + i, tables[t].transform, typeof(MeshRenderer));
                    slot.transform.localPosition = new Vector3(0f, 0.8f, 0.6f * s - 0.3f);
                    var top = slot.GetComponent<MeshRenderer>();
                    top.localBounds = new Bounds(Vector3.zero, new Vector3(slotSides[i], 0.02f, slotSides[i]));
                    slots.Add(slot.AddComponent<YardSaleSlot>().Set("storingPriority", priorities[i]).Set("slotRenderer", top));
                }
            }
            var sellerSpot = Make("SellerSpawnPoint", yard.transform);
            sellerSpot.transform.localPosition = new Vector3(1.25f, 0f, 1.5f);
            sellerSpot.transform.localEulerAngles = new Vector3(0f, 180f, 0f);

            var seller = DataAssets.Load<SellerData>("YardSaleSellerData");
            seller.dialogueData = DataAssets.Load<DialogueData>("YardSaleDialogueData");

            // The yard sale sells what the units hold: the zones' items of the storages' catalogue (which the storage part
            // sets on PersonalStorage), with their bounds baked into their data by UpdateDatas, as the editor does.
            var storageCatalogue = Field<StorableObjectHolder>(Object.FindObjectOfType<PersonalStorage>(true), "storableObjectHolder");
            var items = new List<GameObject>();
            var itemDatas = new List<StorableObjectData>();
            foreach (var zone in new[] { StorageZone.First, StorageZone.Second, StorageZone.Third, StorageZone.Fourth })
                foreach (var item in storageCatalogue.GetObjectsForZone(zone))
                {
                    items.Add(item);
                    itemDatas.Add(storageCatalogue.GetStorableObjectData(item, zone));
                }
            var catalogue = ScriptableObject.CreateInstance<StorableObjectHolder>()
                .Set("storableObjects", items).Set("storableObjectDataContainer", itemDatas);
            catalogue.name = "YardSaleCatalogue";
            catalogue.UpdateDatas();

            var yardSale = yard.AddComponent<YardSaleController>().Set("yardSaleSlots", slots).Set("npcSpawnPoint", sellerSpot.transform)
                .Set("tables", tables).Set("storableObjectHolder", catalogue).Set("_seller", seller)
                .Set("mapIcon", Make("MapIcon", yard.transform));
            JsonUtility.FromJsonOverwrite(DataJson("YardSale"), yardSale);
            npcManager.Set("yardSaleController", yardSale);
        }

        /// <summary>The stations of data/Stations.json (clicked on the hand's layer), their travel list and its button prefab.</summary>
        static void BuildStations(Transform prefabs, Transform canvas)
        {
            const int InteractableLayer = 8;
            var data = JsonUtility.FromJson<StationsData>(DataJson("Stations"));
            var stations = new List<StationController>();
            foreach (var entry in data.stations)
            {
                var station = Make(entry.stationName, null, typeof(BoxCollider));
                station.layer = InteractableLayer;
                station.transform.position = entry.position;
                station.GetComponent<BoxCollider>().size = new Vector3(2f, 3f, 1f);
                var spawn = Make("SpawnPoint", station.transform);
                spawn.transform.position = entry.spawnPoint;
                spawn.transform.rotation = Quaternion.LookRotation(entry.spawnPoint - entry.position);
                stations.Add(station.AddComponent<StationController>().Set("stationName", entry.stationName).Set("spawnPoint", spawn.transform));
            }

            var button = Make("StationButton", prefabs, typeof(Image), typeof(Button)).GetComponent<Button>();
            button.targetGraphic = button.GetComponent<Image>();
            Make("Name", button.transform, typeof(Text));

            // ShowStations fills the list before it shows the panel, so the list sits beside the panel, not in it.
            var ui = Make("Stations", canvas);
            var panel = Make("StationsPanel", ui.transform);
            var list = Make("StationList", ui.transform, typeof(ScrollRect));
            var content = Make("Content", list.transform, typeof(HorizontalLayoutGroup));
            var confirmation = Make("ConfirmationPanel", panel.transform);
            var confirm = Make("ConfirmButton", confirmation.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
            var cancel = Make("CancelButton", confirmation.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
            var close = Make("CloseButton", panel.transform, typeof(Image), typeof(Button)).GetComponent<Button>();

            var manager = AddManager<StationManager>().Set("scrollRect", list.GetComponent<ScrollRect>()).Set("panel", panel)
                .Set("buttonsParent", content.transform).Set("buttonPrefab", button.gameObject).Set("confirmationPanel", confirmation)
                .Set("confirmButton", confirm).Set("travelFee", data.travelFee).Set("stationControllers", stations);
            confirm.onClick.AddPersistentListener(manager, "Confirm");
            cancel.onClick.AddPersistentListener(manager, "Cancel");
            close.onClick.AddPersistentListener(manager, "CloseStations");
            confirmation.SetActive(false);
            panel.SetActive(false);
        }
    }
}
