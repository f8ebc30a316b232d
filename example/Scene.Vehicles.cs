// The cars: the garage's car prefabs (one per model of GameData.cars), the two sale areas with their signs and the car
// buyers, the car chat, the dealership, and the buyers' spawn and walking points.
using System.Collections.Generic;
using Cinemachine;
using ScriptableObjects;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// Builds the car side of the scene, car prefabs first, because the vehicle manager and the
        /// dealership both take the one carPrefabs list made here. The sale areas and the chat
        /// share the single sale manager and trade manager made along the way.
        /// </summary>
        static partial void BuildVehicles()
        {
            // The doors, buyers, signs and gallery cars go on this layer. The town's stations use
            // the same number, so both parts' clickable objects share one layer.
            const int InteractableLayer = 8;

            // Makes an Image and Button child and adds target's method, given by name, as a
            // persistent onClick listener, so the string must match a method on target.
            void AddButton(string name, Transform parent, Component target, string method)
                => Make(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddPersistentListener(target, method);

            // A car: its body (rigidbody, box, tag "Car") is what a sale area's trigger and a buyer it runs into see; the
            // doors E opens carry their own kinematic body, so that the ray's hit is the door and not the car.
            GameObject MakeCar(StorableObjectData data, Transform parent, string name)
            {
                // The car's own Rigidbody keeps its default, non-kinematic, unlike the doors'
                // bodies below.
                var car = Make(name, parent, typeof(Rigidbody), typeof(BoxCollider));
                car.tag = "Car";
                var body = car.GetComponent<BoxCollider>();
                // A centre at half the height puts the box's bottom at the car's origin: 0.75 -
                // 1.5 / 2 = 0.
                body.center = new Vector3(0f, 0.75f, 0f);
                body.size = new Vector3(2f, 1.5f, 4.5f);
                // StorableObject and CarIdentifier both point at the one data asset the caller
                // loaded, so the sale and the garage see the same model.
                car.AddComponent<StorableObject>().Set("isCar", true).Set("storableObjectData", data);
                car.AddComponent<VehicleUseController>().Set("mapIcon", Make("MapIcon", car.transform));
                car.AddComponent<CarIdentifier>().carData = data;
                car.AddComponent<car>();
                (string name, Vector3 position, bool left, bool right)[] doors =
                {
                    ("DoorLeft", new Vector3(-1f, 0.75f, 0.5f), true, false),
                    ("DoorRight", new Vector3(1f, 0.75f, 0.5f), false, true),
                    ("Trunk", new Vector3(0f, 1f, -2.2f), false, false),
                };
                // The side doors at x = -1 and +1 lie on the body's sides (half width 1). The
                // trunk at z = -2.2 lies just inside the back face at -2.25. Only the side doors
                // set a left or right flag; the trunk has both false.
                foreach (var (doorName, position, left, right) in doors)
                {
                    var door = Make(doorName, car.transform, typeof(BoxCollider), typeof(Rigidbody));
                    door.layer = InteractableLayer;
                    door.transform.localPosition = position;
                    door.GetComponent<Rigidbody>().isKinematic = true;
                    // A thin slab, 0.2 across x, standing 1 high and 1 long.
                    door.GetComponent<BoxCollider>().size = new Vector3(0.2f, 1f, 1f);
                    door.AddComponent<CarDoor>().Set("isLeftDoor", left).Set("isRightDoor", right);
                }
                return car;
            }

            // Prefabs: active roots under an inactive holder, so their copies come out active as from a prefab asset.
            var prefabs = Make("VehiclePrefabs");
            prefabs.SetActive(false);

            // models and carPrefabs are filled in the same pass over GameData.cars, so index i of
            // each is the same car. The dealership below relies on that pairing.
            var models = new List<StorableObjectData>();
            var carPrefabs = new List<GameObject>();
            foreach (var item in GameData.cars)
            {
                // Each entry of GameData.cars needs a StorableObjectData asset of its name. The
                // prefab takes that name too.
                var data = DataAssets.Load<StorableObjectData>(item.name);
                models.Add(data);
                carPrefabs.Add(MakeCar(data, prefabs.transform, item.name));
            }

            // The garage: the owned cars are placed from the save; the car that came to a unit waits at the auction point.
            var auctionCarPoint = Make("AuctionCarPoint");
            auctionCarPoint.transform.position = new Vector3(150f, 0f, 60f);
            // The VehicleManager is found under Managers, inactive ones included; this part does
            // not add one, so it must already be there.
            Managers.GetComponentInChildren<VehicleManager>(true)
                .Set("carPrefabs", carPrefabs).Set("auctionCarPoint", auctionCarPoint.transform);

            // The buyers' spawn points (their height is the agent's, one above the ground) and the walking points they leave to.
            var spawner = AddManager<NpcSpawner>();
            var spawnPoints = new List<Transform>();
            var walkingPoints = new List<Transform>();
            // Buyers spawn around z = -28 to -30, pass the sale areas' standing points at z =
            // -42.5 (area z -40 plus local -2.5), and leave toward z = -62 to -65.
            foreach (var position in new[] { new Vector3(226f, 1f, -28f), new Vector3(238f, 1f, -30f), new Vector3(214f, 1f, -30f) })
            {
                var point = Make("BuyerSpawnPoint", spawner.transform);
                point.transform.position = position;
                spawnPoints.Add(point.transform);
            }
            foreach (var position in new[] { new Vector3(226f, 0f, -62f), new Vector3(240f, 0f, -65f), new Vector3(210f, 0f, -65f) })
            {
                var point = Make("WalkingPoint", spawner.transform);
                point.transform.position = position;
                walkingPoints.Add(point.transform);
            }
            // Both point lists hang under the spawner's transform, so they stay with it in the
            // hierarchy.
            spawner.Set("spawnPoints", spawnPoints).Set("walkingPoints", walkingPoints);

            // The car buyers: one prefab per buyer's data, all with data/CarBuyerDialogueData.json.
            var dialogueData = DataAssets.Load<DialogueData>("CarBuyerDialogueData");
            var buyers = new List<GameObject>();
            // Two buyer prefabs, both named "CarBuyer" and sharing one DialogueData; only their
            // customerData tells them apart.
            foreach (var name in new[] { "CarBuyerData1", "CarBuyerData2" })
            {
                var customer = DataAssets.Load<CustomerData>(name);
                customer.dialogueData = dialogueData;
                var buyer = Make("CarBuyer", prefabs.transform, typeof(BoxCollider), typeof(NavMeshAgent), typeof(Animator));
                buyer.layer = InteractableLayer;
                // The clickable box is a trigger with no Rigidbody on the root; the only body is
                // the Ragdoll child's, which the controller gets as child and which, unlike the
                // pedestrians' bones, is not made kinematic here.
                buyer.GetComponent<BoxCollider>().isTrigger = true;
                buyer.GetComponent<BoxCollider>().size = new Vector3(0.6f, 2f, 0.6f);
                var ragdoll = Make("Ragdoll", buyer.transform, typeof(Rigidbody));
                // The same InteractInfo, with its "to talk" text, is handed to the controller.
                var info = buyer.AddComponent<InteractInfo>().Set("info", "to talk");
                buyer.AddComponent<CarSaleNpcController>().Set("interactInfo", info).Set("animator", buyer.GetComponent<Animator>())
                    .Set("child", ragdoll.GetComponent<Rigidbody>()).Set("customerData", customer);
                buyers.Add(buyer);
            }
            var saleManager = AddManager<CarSaleManager>().Set("npcs", buyers);
            // Four multipliers, from 2 up to 4.
            saleManager.priceMultipliers = new List<float> { 2f, 2.5f, 3f, 4f };

            // The car chat: the website's chat page with a car buyer's controller, on its own canvas and camera.
            var customerBubble = Make("CarCustomerMessageBox", prefabs.transform);
            // The message box templates live under the inactive prefab holder. The customer's has
            // only a Text; the seller's has an Avatar image and a Text.
            Make("Text", customerBubble.transform, typeof(Text));
            var sellerBubble = Make("CarSellerMessageBox", prefabs.transform);
            Make("Avatar", sellerBubble.transform, typeof(Image));
            Make("Text", sellerBubble.transform, typeof(Text));
            var haggleCanvas = Make("CarHaggleCanvas", null, typeof(Canvas));
            var haggleCam = Make("CarHaggleCamera", null, typeof(CinemachineVirtualCamera));
            // The trade manager gets the chat page last, once the page and its parts exist.
            var tradeManager = AddManager<CarSaleTradeManager>().Set("haggleCanvas", haggleCanvas).Set("haggleCam", haggleCam);
            var chat = Make("CarChat", haggleCanvas.transform).AddComponent<CarSaleMessagePageController>();
            var dialogue = chat.gameObject.AddComponent<DialogueController>()
                .Set("customerMessageBox", customerBubble).Set("sellerMessageBox", sellerBubble)
                .Set("thinkingMessageBox", Make("CarThinkingMessageBox", prefabs.transform, typeof(Image)))
                .Set("parentOfMassageBoxes", Make("Messages", chat.transform).transform);
            var carCustomer = chat.gameObject.AddComponent<CarCustomerController>()
                .Set("messagePageController", chat).Set("possibilities", new List<float> { 40f, 25f, 10f });
            var haggleButtons = Make("HaggleButtons", chat.transform);
            // Offer and Accept call the chat page and sit in HaggleButtons, which the page is
            // given as one group. Close calls the trade manager's FinishHaggle and sits outside
            // that group.
            AddButton("OfferButton", haggleButtons.transform, chat, "SendOffer");
            AddButton("AcceptButton", haggleButtons.transform, chat, "Accept");
            AddButton("CloseButton", chat.transform, tradeManager, "FinishHaggle");
            var offer = Make("OfferInput", chat.transform, typeof(Image)).AddComponent<TMP_InputField>();
            // DecimalNumber limits the offer field to numbers with an optional decimal point.
            offer.contentType = TMP_InputField.ContentType.DecimalNumber;
            chat.Set("dialogueController", dialogue).Set("carCustomerController", carCustomer).Set("haggleButtons", haggleButtons).Set("offerInput", offer);
            tradeManager.Set("messagePageController", chat);

            // The sale areas: a car parked in the trigger drops the sign; the buyers stand on the three points beside it.
            var saleAreas = Make("CarSaleAreas");
            // Two areas 8 apart along x: id 0 at x = 230, id 1 at x = 222. The loop index becomes
            // the area's id.
            for (int id = 0; id < 2; id++)
            {
                var position = new Vector3(230f - 8f * id, 0f, -40f);
                var areaObject = Make("CarSaleArea" + id, saleAreas.transform, typeof(BoxCollider));
                areaObject.transform.position = position;
                var trigger = areaObject.GetComponent<BoxCollider>();
                trigger.isTrigger = true;
                trigger.center = new Vector3(0f, 1f, 0f);
                // Centred at y = 1, the trigger spans y from -0.5 to 2.5, x by ±3 and z by ±2.
                trigger.size = new Vector3(6f, 3f, 4f);
                var area = areaObject.AddComponent<CarSaleAreaController>();
                var marking = Make("Area", areaObject.transform);
                var frame = Make("Frame", marking.transform);
                var npcPoints = new List<Transform>();
                for (int i = 0; i < 3; i++)
                {
                    var point = Make("NpcPoint" + i, areaObject.transform);
                    // Points at x = -2, 0 and 2, z = -2.5: just past the trigger's near edge at z
                    // = -2, on the side away from the sign.
                    point.transform.localPosition = new Vector3(-2f + 2f * i, 0f, -2.5f);
                    npcPoints.Add(point.transform);
                }

                var signObject = Make("Sign", areaObject.transform, typeof(BoxCollider));
                signObject.layer = InteractableLayer;
                // At z = 3, beyond the trigger's far edge at z = 2.
                signObject.transform.localPosition = new Vector3(0f, 0f, 3f);
                signObject.GetComponent<BoxCollider>().center = new Vector3(0f, 1f, 0f);
                signObject.GetComponent<BoxCollider>().size = new Vector3(1f, 2f, 0.2f);
                var sign = signObject.AddComponent<CarSaleSignController>().Set("carSaleAreaController", area);
                var signCam = Make("SignCamera", signObject.transform, typeof(CinemachineVirtualCamera));
                // The sign camera stands 1.5 out on the sign's +z side at 1.2 high.
                signCam.transform.localPosition = new Vector3(0f, 1.2f, 1.5f);
                var warning = Make("LastCarWarning", signObject.transform);
                AddButton("AcceptButton", warning.transform, sign, "Accept");
                AddButton("CancelButton", warning.transform, sign, "BackSign");
                sign.Set("signCam", signCam).Set("warningUi", warning);
                // Placeholders.Fill comes before the wiring below, because that wiring reads the
                // sign's onSaleButton, removeFromSaleButton, backButton and signText, which this
                // code never sets itself.
                Placeholders.Fill(signObject);
                // Both sale buttons call OnSale: true puts the car on sale, false takes it off.
                Click(sign, "onSaleButton", "OnSale", true);
                Click(sign, "removeFromSaleButton", "OnSale", false);
                Click(sign, "backButton", "BackSign");
                Field<InputField>(sign, "signText").onValueChanged.AddPersistentListener(sign, "OnValueChange");

                // Every area shares the one sale manager; its id and parts are set last, after the
                // sign exists.
                area.Set("carSaleManager", saleManager).Set("id", id).Set("area", marking).Set("areaFrame", frame.transform)
                    .Set("sign", sign).Set("npcPoints", npcPoints);
            }

            // The dealership: one gallery car per model; a bought one is delivered where it stood.
            var galleryObject = Make("AutoGallery");
            var galleryCars = new List<AutoGalleryCar>();
            // One gallery car per model; carPrefabs[i] and models[i] are the same car by the
            // pairing above.
            for (int i = 0; i < models.Count; i++)
            {
                var galleryCar = Make("GalleryCar" + i, galleryObject.transform, typeof(BoxCollider));
                galleryCar.layer = InteractableLayer;
                // Six apart along x: 260, 266, 272 and so on.
                galleryCar.transform.position = new Vector3(260f + 6f * i, 0f, -10f);
                galleryCar.GetComponent<BoxCollider>().center = new Vector3(0f, 0.75f, 0f);
                galleryCar.GetComponent<BoxCollider>().size = new Vector3(2f, 1.5f, 4.5f);
                galleryCar.AddComponent<InteractInfo>().Set("info", "to buy");
                var gallery = galleryCar.AddComponent<AutoGalleryCar>().Set("carPrefab", carPrefabs[i]);
                gallery.data = models[i];
                galleryCars.Add(gallery);
            }
            // The dealership gets the same carPrefabs list as the vehicle manager, along with
            // GameData.
            galleryObject.AddComponent<AutoGalleryManager>().Set("gameData", GameData).Set("galleryCars", galleryCars)
                .Set("carPrefabs", carPrefabs);
        }
    }
}
