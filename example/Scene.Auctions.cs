// The storage auctions: the website's auction page, the live auction's canvas and camera, the bidder characters and the
// auctioneer, the bidders' profiles and the floating bid price's pool.
using System.Collections.Generic;
using Cinemachine;
using Computer.WebSite;
using Managers;
using ScriptableObjects;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>The bidders' profiles, data/BidderProfileData1..4.json; the live auction's characters take them in this order.</summary>
        public static readonly string[] BidderProfiles = { "BidderProfileData1", "BidderProfileData2", "BidderProfileData3", "BidderProfileData4" };

        static partial void BuildAuctions()
        {
            var amountHolder = DataAssets.Load<BidIncreaseAmountHolder>("BidIncreaseAmountHolder");
            var profiles = new List<BidderProfileData>();
            foreach (var name in BidderProfiles) profiles.Add(DataAssets.Load<BidderProfileData>(name));

            // Prefabs: active roots under an inactive holder, so their copies come out active as from a prefab asset.
            var prefabs = Make("AuctionPrefabs");
            prefabs.SetActive(false);

            // The price that rises over a bidder when it bids, from the pool.
            var price = Make("BidPriceUi", prefabs.transform, typeof(Canvas)).AddComponent<BidPriceUi>();
            price.Set("valueText", Make("Value", price.transform, typeof(Text)).GetComponent<Text>());
            Pooler.pools.Add(new Pool { tag = "BidPriceUi", prefab = price.gameObject, size = 4 });

            // The bidder characters: the animated model is a child (its animation events go to the controller), the name tag
            // and the message box float above. Bidders 1 and 3 are women; any other sound than Wlaugh laughs as a man.
            var bidderNpcs = new List<GameObject>();
            for (int i = 0; i < profiles.Count; i++)
            {
                var npc = Make("Bidder" + (i + 1), prefabs.transform);
                var model = Make("Model", npc.transform, typeof(Animator), typeof(BidderNpcAnimationEvent));
                var nameTag = Make("NameTag", npc.transform, typeof(Canvas));
                nameTag.transform.localPosition = new Vector3(0f, 2.1f, 0f);
                var box = Make("MessageBox", nameTag.transform, typeof(Image));
                box.transform.localPosition = new Vector3(0f, 60f, 0f);
                var controller = npc.AddComponent<BidderNpcController>().Set("animator", model.GetComponent<Animator>())
                    .Set("laughSound", i % 2 == 0 ? Sound.Wlaugh : Sound.BidTick)
                    .Set("_textMeshPro", Make("Name", nameTag.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>())
                    .Set("messageText", Make("Message", box.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>())
                    .Set("messageBox", box);
                controller.profileData = profiles[i];
                bidderNpcs.Add(npc);
            }

            // The auctioneer: its model's animation event turns it back (AnnouncerAnimator.FixRotation).
            var announcer = Make("Announcer", prefabs.transform).AddComponent<Announcer>();
            var announcerModel = Make("Model", announcer.transform, typeof(Animator));
            announcerModel.AddComponent<AnnouncerAnimator>().Set("announcer", announcer);
            announcer.Set("animator", announcerModel.GetComponent<Animator>());

            // The website's auction page, opened by the rows of the storage part's auction list.
            var list = Object.FindObjectOfType<BidListPageController>(true);
            var page = Make("AuctionPage", ComputerCanvas.transform).AddComponent<BidController>()
                .Set("bidIncreaseAmountHolder", amountHolder).Set("bidListPageController", list).Set("bidTime", 5f)
                .Set("bidderProfileDatas", new List<BidderProfileData>(profiles));
            BidderCards(page, Make("Bidders", page.transform).transform);
            var warning = Make("WarningWindow", page.transform);
            page.Set("warningWindow", warning);
            Placeholders.Fill(page.gameObject);
            Click(page, "startBidButton", "StartBid");
            Make("BackButton", page.transform, typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddPersistentListener(page, "BackPage");
            Make("StayButton", warning.transform, typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddPersistentListener(page, "ContinuePage");
            Make("LeaveButton", warning.transform, typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddPersistentListener(list, "CloseBidPage");
            list.Set("bidPage", page.gameObject).Set("bidController", page);
            page.gameObject.SetActive(false);

            // The live auction: its canvas on the main canvas, and the camera that shows the unit until the bidding starts.
            var mainCanvas = Object.FindObjectOfType<MainCanvasManager>(true);
            var auctionCamera = Make("AuctionCamera", null, typeof(CinemachineVirtualCamera)).GetComponent<CinemachineVirtualCamera>();
            auctionCamera.Priority = 20;
            auctionCamera.gameObject.SetActive(false);
            var bidCanvas = Make("BidCanvas", mainCanvas.transform);
            var f2f = bidCanvas.AddComponent<F2FBidController>().Set("gameData", GameData).Set("virtualCam", auctionCamera)
                .Set("bidIncreaseAmountHolder", amountHolder).Set("bidListPageController", list).Set("bidTime", 5f)
                .Set("bidderNpcs", bidderNpcs).Set("announcer", announcer.gameObject);
            var biddersUi = Make("Bidders", bidCanvas.transform);
            BidderCards(f2f, biddersUi.transform);
            var starter = Make("BidStarterButton", bidCanvas.transform);
            var startButton = Make("StartBidButton", starter.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
            var f2fWarning = Make("WarningWindow", bidCanvas.transform);
            f2f.Set("biddersUisParent", biddersUi).Set("bidStarterButton", starter).Set("startBidButton", startButton)
                .Set("startBidText", Make("Price", startButton.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>())
                .Set("warningWindow", f2fWarning);
            Placeholders.Fill(bidCanvas);
            Click(f2f, "startBidButton", "StartToBid");
            Make("BackButton", bidCanvas.transform, typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddPersistentListener(f2f, "BackPage");
            Make("StayButton", f2fWarning.transform, typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddPersistentListener(f2f, "ContinuePage");
            Make("LeaveButton", f2fWarning.transform, typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddPersistentListener(f2f, "ClosePage");
            mainCanvas.Set("bidCanvas", bidCanvas).Set("f2FBidController", f2f);
        }

        /// <summary>Four bidders' cards and the player's, each a picture, a name and the amount bid; the player's picture sits
        /// in a frame inside its card, which the live auction scales.</summary>
        static void BidderCards(Component auction, Transform parent)
        {
            var names = new List<Text>();
            var images = new List<Image>();
            var amounts = new List<Text>();
            for (int i = 0; i < 5; i++)
            {
                var card = Make(i < 4 ? "Bidder" + i : "Player", parent);
                var image = i < 4 ? card.AddComponent<Image>() : Make("Image", Make("Frame", card.transform).transform, typeof(Image)).GetComponent<Image>();
                images.Add(image);
                names.Add(Make("Name", card.transform, typeof(Text)).GetComponent<Text>());
                amounts.Add(Make("Amount", card.transform, typeof(Text)).GetComponent<Text>());
            }
            auction.Set("nameTexts", names).Set("bidderImages", images).Set("bidderMoneyText", amounts);
        }
    }
}
