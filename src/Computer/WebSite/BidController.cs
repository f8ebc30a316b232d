/*
 * Runs one storage auction page. SelectBid builds the auction for the chosen storage, gives the AI
 * bidders names and pictures, loads the storage's snapshot image and sets up the quick-buy offer.
 * StartBid waits three seconds before the first round. Each RefreshBid round redraws the page,
 * asks the auction data which AI bidder answers the current leader, and starts that bidder's
 * delayed bid alongside a round timer. Any bid restarts the round. When the timer outlasts every
 * bid, BidDone settles the auction against the last leader and charges the player on a win.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.SimpleLocalization.Scripts;
using DG.Tweening;
using Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Computer.WebSite
{
    public class BidController : MonoBehaviour
    {
        [SerializeField] private GameObject warningWindow;
        
        [SerializeField] private Image storageImage;
        
        //Bid Increase Amount Data Holder
        [SerializeField] private ScriptableObjects.BidIncreaseAmountHolder bidIncreaseAmountHolder;

        [SerializeField] private BidListPageController bidListPageController;
        
        /// <summary>
        /// Length in seconds of every round. It is also the base that each AI bidder's BidSpeed
        /// scales to get that bidder's delay.
        /// </summary>
        [SerializeField] private float bidTime;
        
        [SerializeField] private Button quickBuyButton;
        [SerializeField] private Text quickBuyText;
        
        [SerializeField] private Button startBidButton;
        [SerializeField] private TextMeshProUGUI startBidText;
        
        [SerializeField] private GameObject timerParent;
        [SerializeField] private Image timerFillImage;
        [SerializeField] private TextMeshProUGUI timerText;
        [SerializeField] private Slider timerFillSlider;
        
        [SerializeField] private TextMeshProUGUI currentValueText;
        [SerializeField] private Button bidButton1x;
        [SerializeField] private TextMeshProUGUI bidButton1xText;
        [SerializeField] private Button bidButton2x;
        [SerializeField] private TextMeshProUGUI bidButton2xText;

        [SerializeField] private TextMeshProUGUI title;

        /// <summary>
        /// These bidder UI lists are indexed alongside the bidder list. Slot 4 always shows the
        /// player, and the last image starts enlarged.
        /// </summary>
        [SerializeField][Header("Bidder Ui(s)")] 
        private List<Text> nameTexts = new List<Text>();
        
        [SerializeField]
        private List<Image> bidderImages = new List<Image>();
        
        [SerializeField]
        private List<Text> bidderMoneyText = new List<Text>();

        /// <summary>
        /// Profiles are drawn without repeats for the AI bidders, so SelectBid needs at least as
        /// many profiles as there are bidders.
        /// </summary>
        [SerializeField] private List<BidderProfileData> bidderProfileDatas = new List<BidderProfileData>();

        [SerializeField] private GameObject startPanel;
        
        [SerializeField] private GameObject winPanel;
        [SerializeField] private GameObject losePanel;
        
        //Data
        private Storage.BidData _bidData;

        private List<Storage.BidderData> _bidders;
        private Storage.BidderData _playerBidderData;
        /// <summary>
        /// The leader: null before anyone bids, the player's record after a player bid, and
        /// otherwise the AI bidder who bid last.
        /// </summary>
        private Storage.BidderData _currentBidderData;
        
        /// <summary>
        /// Gates the player's bid buttons. It is true after the start or after an AI bid, and false
        /// right after a player bid, so the player cannot outbid themselves.
        /// </summary>
        private bool bidStart = false;
        /// <summary>
        /// Sprite built from the snapshot file, kept so that its texture and the sprite itself can
        /// be destroyed on the next opening.
        /// </summary>
        private Sprite _snapshotSprite;

        // Start is called before the first frame update
        private void Start()
        {
            // Clears listeners added to the start button from code; listeners assigned in the
            // inspector are persistent and stay.
            startBidButton.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// Closing the computer hides the page, which stops its rounds (and a round still to start
        /// could not run): a running auction goes on when the page shows again.
        /// </summary>
        private void OnEnable()
        {
            // timerParent is active only after StartBid, so an auction that never started is not
            // resumed; the round timer restarts from zero.
            if (_bidData != null && timerParent.activeSelf && !_bidData.IsBidDone)
                RefreshBid();
        }

        private void OnDisable()
        {
            // Drops any pending delayed RefreshBid call so that none stays queued while the page
            // is hidden.
            CancelInvoke("RefreshBid");
        }

        /// <summary>
        /// index counts only the zone's storages whose bidding is not yet done, as the rows of the
        /// bid list page do.
        /// </summary>
        public void SelectBid(int index, StorageZone zone)
        {
            // Resets the page to its state before the start: timer and bid buttons hidden, start
            // button shown, end panels closed.
            warningWindow.SetActive(false);
            timerParent.SetActive(false);
            bidButton1x.gameObject.SetActive(false);
            bidButton2x.gameObject.SetActive(false);
            startBidButton.gameObject.SetActive(true);
            
            
            CloseEndPanels();
            
            bidStart = false;
            var storageDatas = Storage.StorageManager.Instance.GetStorageDatas();
            
            // An index past the filtered count throws here.
            storageDatas = storageDatas.Where(s => s.BidDone == false && s.StorageZone == zone).ToList();
            
            _bidData = new Storage.BidData(storageDatas[index], bidIncreaseAmountHolder,40);
            
            _bidders = _bidData.GetBidders();

            // Works on a copy so that each profile serves at most one bidder in this auction,
            // while the serialized list keeps every entry.
            List<BidderProfileData> copyBidderProfileDatas = new List<BidderProfileData>();
            foreach (var bidderProfileData in bidderProfileDatas)
            {
                copyBidderProfileDatas.Add(bidderProfileData);
            }
            foreach (var bidder in _bidders)
            {
                BidderProfileData bidderProfileData = copyBidderProfileDatas[Random.Range(0, copyBidderProfileDatas.Count)];
                // The name is picked at random from the profile's names, and the picture is the
                // profile's single image.
                bidder.bidderName = bidderProfileData.profileName[Random.Range(0,bidderProfileData.profileName.Count)];
                bidder.bidderImage = bidderProfileData.profileImage;
                copyBidderProfileDatas.Remove(bidderProfileData);
                    
            }

            // A fresh player record for each auction, and the leader is cleared so that nobody
            // leads at the start.
            _playerBidderData = new Storage.BidderData(0, 0);
            _currentBidderData = null;

            // This switch expression has no default arm, so a zone outside the four listed cases
            // throws.
            var zoneKey = _bidData.Zone switch
            {
                StorageZone.First => "Storage1",
                StorageZone.Second => "Storage2",
                StorageZone.Third => "Storage3",
                StorageZone.Fourth => "Storage4"
            };
            
            title.text = LocalizationManager.Localize(zoneKey) + " : " + _bidData.StorageDataId;
            
            InitiateBid();
            
            ResetBidderUis();
            
            // Reads storage{id}_snap.png from the Snapshots folder under the persistent data path;
            // ReadAllBytes throws if the file is absent.
            var filePath = $"{Application.persistentDataPath}/{Path.DirectorySeparatorChar}/Snapshots/storage{_bidData.StorageDataId}_snap.png";

            // Read the screenshot data and create a texture
            var fileData = File.ReadAllBytes(filePath);
            // LoadImage replaces the 1x1 size with the image's own dimensions.
            var snapshotTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
            snapshotTexture.LoadImage(fileData);
            
            // Set the storage image's sprite to the screenshot texture; the last opening's is freed
            if (_snapshotSprite != null)
            {
                Destroy(_snapshotSprite.texture);
                Destroy(_snapshotSprite);
            }
            // A pivot of Vector2.zero puts the pivot at the sprite's bottom-left corner.
            storageImage.sprite = _snapshotSprite = Sprite.Create(snapshotTexture,
                new Rect(0, 0, snapshotTexture.width, snapshotTexture.height), Vector2.zero);


            //Quick Buy
            var data = SaveManager.Instance.GetGameData();
            
            // Quick buy appears only when the QuickBuy trade skill, indexed by the enum's integer
            // value, is owned.
            quickBuyButton.gameObject.SetActive(data.tradeSkills[(int)TradeSkillProperties.QuickBuy]);

            if (data.tradeSkills[(int)TradeSkillProperties.QuickBuy])
            {
                quickBuyText.text = LocalizationManager.Localize("Quick Buy") + " : $" + _bidData.QuickBuyValue.ToString("F0");
            }
            else
            {
                quickBuyText.text = LocalizationManager.Localize("Quick Buy") + " : ???";
            }
            
            // The button works only when the price is at most the current money; for example, a
            // price of 500 with 480 money disables it.
            quickBuyButton.interactable = _bidData.QuickBuyValue <= MoneyManager.Instance.GetMoney();
            quickBuyButton.onClick.RemoveAllListeners();
            quickBuyButton.onClick.AddListener(QuickBuy);
        }

        private void ResetBidderUis()
        {
            foreach (var mText in bidderMoneyText)
            {
                mText.text = "";
                mText.gameObject.SetActive(false);
            } 
            // The last image starts enlarged, matching UpdateBidderAllUI, which enlarges slot 4
            // when nobody leads.
            for (int i = 0; i < bidderImages.Count; i++)
            {
                var image = bidderImages[i];
                if (i == bidderImages.Count - 1)
                {
                    image.transform.localScale = Vector3.one * 1.2f;
                    continue;
                }
                image.transform.localScale = Vector3.one;
            }
        }
        
        private void InitiateBid()
        {
            RefreshUI();
            
            // Start is enabled only when the opening price is affordable.
            startBidButton.interactable = _bidData.StartValue <= MoneyManager.Instance.GetMoney();
        }

        public void StartBid()
        {
            // The first round begins three seconds later, while startPanel is shown; RefreshBid
            // then hides the panel.
            Invoke("RefreshBid", 3f);
            // Advances the tutorial when it is unfinished and at step 3.
            if (!SaveManager.Instance.GetGameData().tutorialPlayed && SaveManager.Instance.GetGameData().tutorialIndex == 3)
            {
                //Change the Tutorial!
                TutorialManagerScript.Instance.ChangeCurrentTutorialProgress();
            }
            
            // The bid buttons stay off until the first RefreshBid; bidStart being true then lets
            // RefreshUI enable them.
            bidStart = true;
            
            startPanel.SetActive(true);
            
            startBidButton.interactable = false;
            
            bidButton1x.interactable = false;
            bidButton2x.interactable = false;
            
            startBidButton.gameObject.SetActive(false);
            
            timerParent.SetActive(true);
            
            bidButton1x.gameObject.SetActive(true);
            bidButton2x.gameObject.SetActive(true);
        }

        private void RefreshBid()
        {
            startPanel.SetActive(false);
            // Stopping every coroutine ends the previous round's timer and any pending AI bid, so
            // each bid restarts the round from zero.
            StopAllCoroutines();
            RefreshUI();
            
            
            // CheckBidders picks the AI bidder that answers the current leader; null means no AI
            // bids this round and only the timer runs.
            var currentBidder = _bidData.CheckBidders(_currentBidderData);
            Debug.Log("bidder Data is null: " + (currentBidder == null));
            if (currentBidder != null)
            {
                StartCoroutine(AIBid(currentBidder));
            }

            StartCoroutine(UpdateTimer());
        }

        private void RefreshUI()
        {
            startBidText.text = "$"+_bidData.StartValue.ToString("F0");
            // The label shows the full round; UpdateBidTime counts it down with the slider.
            timerText.text = bidTime.ToString("F0") + "s";
            
            currentValueText.text = "$" + _bidData.CurrentValue.ToString("F0");
            
            // Listeners are replaced on every refresh so that each click runs once, using this
            // round's values.
            bidButton1x.onClick.RemoveAllListeners();
            // A player bid makes the player the leader and records the amount for the money label.
            // It then raises the auction value and restarts the round with the player's buttons
            // off.
            bidButton1x.onClick.AddListener(()=>
            {
                _currentBidderData = _playerBidderData;
                _playerBidderData.IsBidding(1, _bidData.Bix1XValue);

                _bidData.Bid1x();
                bidStart = false;
                RefreshBid();
            });
            bidButton1xText.text = "+$" + _bidData.Bix1XValue.ToString("F0");
            
            bidButton2x.onClick.RemoveAllListeners();
            bidButton2x.onClick.AddListener(()=>
            {
                _currentBidderData = _playerBidderData;
                _playerBidderData.IsBidding(1, _bidData.Bix1XValue * 2);

                _bidData.Bid2x();
                bidStart = false;
                RefreshBid();
            });
            bidButton2xText.text = "+$" + (_bidData.Bix1XValue*2).ToString("F0");
            
            // For example, with current value 1000, step 100 and money 1150, 1x needs 1100 and is
            // on, while 2x needs 1200 and is off. Both are off while bidStart is false.
            bidButton1x.interactable = _bidData.CurrentValue + _bidData.Bix1XValue <= MoneyManager.Instance.GetMoney() && bidStart;
            bidButton2x.interactable = _bidData.CurrentValue + _bidData.Bix1XValue*2 <= MoneyManager.Instance.GetMoney() && bidStart;
            // Money spent while the computer was closed can fall below the quick-buy price.
            quickBuyButton.interactable = _bidData.QuickBuyValue <= MoneyManager.Instance.GetMoney();
            
            UpdateBidderAllUI();
        }
        
        private void UpdateBidderAllUI()
        {
            // 30 marks that no AI bidder leads; the code then falls back to slot 4, the player's.
            int leaderIndex = 30;
            for (int i = 0; i < _bidders.Count; i++)
            {
                nameTexts[i].text = LocalizationManager.Localize(_bidders[i].bidderName);
                bidderImages[i].sprite = _bidders[i].bidderImage;
                
                if (_bidders[i] == _currentBidderData)
                {
                    leaderIndex = i;
                }
            }
            
            // Slot 4 is always labelled as the player, which overwrites any AI name the loop wrote
            // there.
            nameTexts[4].text = "YOU";
            
            // Both cases, the player leading and nobody having bid, end up here; the money label
            // shows only when a leader exists.
            if (leaderIndex == 30)
                leaderIndex = 4;
            
            for (int i = 0; i < bidderImages.Count; i++)
            {
                if (i == leaderIndex)
                {
                    // The leader's image tweens to scale 1.2 over 0.2 s; the others snap back to 1
                    // and hide their money labels.
                    bidderImages[i].transform.DOScale(1.2f, 0.2f);
                    
                    if (_currentBidderData != null)
                    {
                        bidderMoneyText[i].gameObject.SetActive(true);
                        bidderMoneyText[i].text = "+$" + _currentBidderData.BidAmount;
                    }
                    
                    continue;
                }
                bidderImages[i].transform.localScale = Vector3.one;
                bidderMoneyText[i].gameObject.SetActive(false);
            }
        }
        
        private void UpdateBidTime(float time)
        {
            // At time t the slider fills 1 - t/bidTime; with a 10 s round, 2.5 s in gives 0.75 and
            // the label reads 7.5s.
            timerFillSlider.value = 1 - time / bidTime;
            timerText.text = (bidTime - time).ToString("F1") + "s";
        }
        
        private IEnumerator AIBid(Storage.BidderData bidderData)
        {
            // BidSpeed scales the round length; for example, a 10 s round with speed 0.4 waits 4 s
            // before bidding.
            var waitTime = bidTime * bidderData.BidSpeed;
            
            float currentTime = 0;
            while (currentTime < waitTime)
            {
                currentTime += Time.deltaTime;
                yield return null;
            }
            
            // After the delay, the AI's bid is applied, that bidder becomes leader and the player
            // may bid again; RefreshBid then starts a new round.
            _bidData.Bid(bidderData.BidAmount);
            _currentBidderData = bidderData;
            bidStart = true;

            RefreshBid();
        }
        
        private IEnumerator UpdateTimer()
        {
            // Counts up by frame time; reaching bidTime with no bid in between ends the auction.
            float currentTime = 0;
            while (currentTime < bidTime)
            {
                currentTime += Time.deltaTime;
                UpdateBidTime(currentTime);
                yield return null;
            }
            
            BidDone();
        }

        private void BidDone()
        {
            bidButton1x.interactable = false;
            bidButton2x.interactable = false;
            startBidButton.interactable = false;
            quickBuyButton.interactable = false;
            
            // The storage counts as won only when the player leads; a null leader counts as a
            // loss.
            _bidData.BidDone(_currentBidderData == _playerBidderData);

            if (_currentBidderData == _playerBidderData)
            {
                // The winner pays the final auction value.
                MoneyManager.Instance.MoneyDiscount(_bidData.CurrentValue);

                winPanel.SetActive(true);
                // Awards experience for the zone, logged under a key per zone, then advances the
                // tutorial if it is at step 4.
                var levelUpEarn = _bidData.Zone switch
                {
                    StorageZone.First => LevelManager.instance.expData.firstStorageZoneBidWinExp,
                    StorageZone.Second => LevelManager.instance.expData.secondStorageZoneBidWinExp,
                    StorageZone.Third => LevelManager.instance.expData.secondStorageZoneBidWinExp,
                    StorageZone.Fourth => LevelManager.instance.expData.secondStorageZoneBidWinExp
                };
                var levelDataText = _bidData.Zone switch
                {
                    StorageZone.First => "WonStorage1",
                    StorageZone.Second => "WonStorage2",
                    StorageZone.Third => "WonStorage3",
                    StorageZone.Fourth => "WonStorage4"
                };
                LevelManager.instance.ExpEarned(levelDataText, levelUpEarn);

                if (!SaveManager.Instance.GetGameData().tutorialPlayed && SaveManager.Instance.GetGameData().tutorialIndex == 4)
                {
                    //Change the Tutorial!
                    TutorialManagerScript.Instance.ChangeCurrentTutorialProgress();
                }
            }
            else
            {
                losePanel.SetActive(true);
            }
            
            // Closes the page two seconds after the result is shown.
            Invoke("CloseThisPanel", 2);
        }

        private void QuickBuy()
        {
            // Marks the storage won and charges the quick-buy price with no win panel or
            // experience; the rounds stop, so the timer cannot settle it again.
            StopAllCoroutines();
            CancelInvoke("RefreshBid");
            _bidData.BidDone(true);
            MoneyManager.Instance.MoneyDiscount(_bidData.QuickBuyValue);
            
            bidButton1x.interactable = false;
            bidButton2x.interactable = false;
            startBidButton.interactable = false;
            quickBuyButton.interactable = false;
            
            
            Invoke("CloseThisPanel", 2);
        }
        
        private void CloseEndPanels()
        {
            losePanel.SetActive(false);
            winPanel.SetActive(false);
        }
        
        private void CloseThisPanel()
        {
            CloseEndPanels();
            // Goes back to the list through the list page controller.
            bidListPageController.CloseBidPage();
        }

        public void ClosePage()
        {
            // Leaving stops all rounds. An auction that was opened but not finished, started or
            // not, is settled as lost; a finished auction, or none, is left as it is.
            startPanel.SetActive(false);
            CancelInvoke("RefreshBid");
            StopAllCoroutines();
            
            if (_bidData == null)
            {
                return;
            }

            if (_bidData.IsBidDone)
            {
                return;
            }
            
            _bidData.BidDone(false);
        }

        public void BackPage()
        {
            // Back only shows the warning window; ContinuePage hides it again.
            warningWindow.SetActive(true);
        }

        public void ContinuePage()
        {
            warningWindow.SetActive(false);
        }
    }
}
