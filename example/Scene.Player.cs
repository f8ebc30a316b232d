// The player: the body with its camera rig and tablet, the main camera, the input manager, the computer desk, and the houses with their beds.
using System.Collections.Generic;
using Cinemachine;
using Managers;
using UnityEngine;

namespace Example
{
    public static partial class Scenes
    {
        static partial void BuildPlayer()
        {
            // The layers the scripts use: 6 for the items, 8 for the bed while it can be used and for the things E acts on.
            const int ItemLayer = 6, InteractableLayer = 8;

            // A bed (on the layer the hand clicks) with the spawn point in front of it, facing +z.
            Bed MakeBed(int id, Transform parent, Vector3 position)
            {
                var bed = Make("Bed" + id, parent, typeof(BoxCollider));
                bed.layer = InteractableLayer;
                bed.transform.position = position;
                var spawn = Make("PlayerSpawnPoint", bed.transform);
                spawn.transform.position = position + new Vector3(0f, 0.6f, 1.5f);
                return bed.AddComponent<Bed>().Set("_id", id).Set("playerSpawnPoint", spawn.transform);
            }

            AddManager<InputManager>();

            // The camera follows the live virtual camera (the player's, or an auction's while it shows).
            var mainCamera = Make("Main Camera", null, typeof(Camera), typeof(CinemachineBrain), typeof(AudioListener));
            mainCamera.tag = "MainCamera";

            // PlayerController pitches child 0 (the rig) and hides it at the computer; the head bob moves the holder.
            var player = Make("Player", null, typeof(CharacterController));
            var rig = Make("CameraRig", player.transform);
            rig.transform.localPosition = new Vector3(0f, 0.6f, 0f);
            var holder = Make("CameraHolder", rig.transform);
            var vcam = Make("PlayerCamera", holder.transform).AddComponent<CinemachineVirtualCamera>();
            vcam.m_Lens.FieldOfView = 65f;
            var cameraFov = vcam.gameObject.AddComponent<CameraFov>();
            vcam.gameObject.AddComponent<CameraShake>();
            Make("Noise", vcam.transform).AddComponent<CinemachineBasicMultiChannelPerlin>();
            var grabPoint = Make("ObjectGrabPoint", vcam.transform);
            grabPoint.transform.localPosition = new Vector3(0f, 0f, 1.5f);

            // The tablet rests below the view; Tablet slides it up in front of the camera.
            var tab = Make("TabletModel", vcam.transform);
            tab.transform.localPosition = new Vector3(0f, -0.45f, 0.25f);
            tab.transform.localEulerAngles = new Vector3(70f, 0f, 0f);
            Make("TabletCanvas", tab.transform, typeof(Canvas));

            var headBob = player.AddComponent<HeadBobController>().Set("cameraHolder", holder.transform);
            var controller = player.AddComponent<PlayerController>().Set("cameraFov", cameraFov).Set("headBobController", headBob);
            var pickup = player.AddComponent<ItemPickupController>().Set("objectGrabPointTransform", grabPoint.transform)
                .Set("pickUpLayerMask", (LayerMask)((1 << ItemLayer) | (1 << InteractableLayer)))
                .Set("interactableLayerMask", (LayerMask)(1 << InteractableLayer));
            player.AddComponent<Tablet>().Set("tab", tab.transform).Set("player", controller).Set("pickupController", pickup);

            // The home: the first bed and the computer desk, whose trigger (tagged "Finish") lets F open the computer.
            var houses = Make("Houses");
            var home = Make("Home", houses.transform);
            var beds = new List<Bed> { MakeBed(0, home.transform, new Vector3(0f, 0.5f, -4f)) };
            var desk = Make("ComputerDesk", home.transform, typeof(BoxCollider));
            desk.tag = "Finish";
            desk.transform.position = new Vector3(0f, 1f, 6f);
            var deskTrigger = desk.GetComponent<BoxCollider>();
            deskTrigger.isTrigger = true;
            deskTrigger.size = new Vector3(3f, 2f, 3f);
            var pivot = Make("CameraPivot", desk.transform);
            pivot.transform.localPosition = new Vector3(0f, 0.7f, 0.4f);
            desk.AddComponent<ComputerController>().cameraPivot = pivot.transform;

            // The houses for sale, in the order of GameData.purchasedHouses; each one's bed follows the home's in the bed list.
            var manager = AddManager<HousePurchasingManager>().Set("gameData", GameData);
            var sales = new List<HousePurchasingController>();
            float[] prices = { 15000f, 40000f };
            for (int i = 0; i < prices.Length; i++)
            {
                var house = Make("House" + (i + 1), houses.transform);
                house.transform.position = new Vector3(i == 0 ? 40f : -40f, 0f, 0f);
                beds.Add(MakeBed(i + 1, house.transform, house.transform.position + new Vector3(0f, 0.5f, -4f)));
                var sale = Make("ForSale", house.transform, typeof(BoxCollider));
                sale.layer = InteractableLayer;
                sale.transform.localPosition = new Vector3(0f, 1f, 5f);
                // The locked door is solid, between the sign and the bed, and keeps the player out until the house is bought.
                var lockedDoor = Make("LockedDoor", house.transform, typeof(BoxCollider));
                lockedDoor.transform.localPosition = new Vector3(0f, 1.1f, 1.5f);
                lockedDoor.GetComponent<BoxCollider>().size = new Vector3(1.2f, 2.2f, 0.1f);
                // The walls around the bed (blank art), whose front leaves the door the only way in.
                foreach (var (x, z, width, depth) in new[] { (-1.8f, 1.5f, 2.4f, 0.1f), (1.8f, 1.5f, 2.4f, 0.1f), (0f, -6f, 6.1f, 0.1f), (-3f, -2.25f, 0.1f, 7.6f), (3f, -2.25f, 0.1f, 7.6f) })
                {
                    var wall = Make("Wall", house.transform, typeof(BoxCollider));
                    wall.transform.localPosition = new Vector3(x, 1.5f, z);
                    wall.GetComponent<BoxCollider>().size = new Vector3(width, 3f, depth);
                }
                var unlockedDoor = Make("UnlockedDoor", house.transform);
                sales.Add(sale.AddComponent<HousePurchasingController>().Set("manager", manager).Set("gameData", GameData)
                    .Set("price", prices[i]).Set("houseIndex", i + 1).Set("collider", sale.GetComponent<BoxCollider>())
                    .Set("sign", Make("Sign", sale.transform))
                    .Set("lockedDoors", new List<GameObject> { lockedDoor }).Set("unlockedDoors", new List<GameObject> { unlockedDoor }));
            }
            manager.Set("housePurchasingControllers", sales).Set("beds", beds);
        }
    }
}
