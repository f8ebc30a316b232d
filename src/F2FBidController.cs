/*
 * Runs one face-to-face storage auction from setup to settlement. SelectBid stages the camera, the
 * player and randomly chosen rival prefabs, and SpawnNpcs places them a second later. StartToBid
 * begins a round after a three-second intro. In each round RefreshBid stops every coroutine,
 * redraws the UI, lets one rival answer through AIBid and restarts the UpdateTimer countdown, so a
 * full bidTime with no new bid ends in BidDone. QuickBuy and ClosePage can settle the auction
 * early, CloseThisPanel destroys everything spawned, and _bidData, _bidders and _currentBidderData
 * carry the state through all these steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using DG.Tweening;
using Managers;
using ScriptableObjects;
using Storage;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class F2FBidController : MonoBehaviour
{
    /// <summary>
    /// Inspector-assigned data that RefreshUI reads for its tutorial-step check; SelectBid reads
    /// SaveManager's data through a local of the same name instead.
    /// </summary>
    [SerializeField] private GameData gameData;
    [Header("F2F Bid items")]
    [SerializeField] private CinemachineVirtualCamera virtualCam;
    [SerializeField][Space] private GameObject warningWindow;
    [SerializeField] private Image storageImage;
    [SerializeField] private BidIncreaseAmountHolder bidIncreaseAmountHolder;
    [SerializeField] private BidListPageController bidListPageController;
    /// <summary>
    /// Length of one round in seconds; every new bid restarts the countdown from zero, and rival
    /// wait times are fractions of it.
    /// </summary>
    [SerializeField] private float bidTime;
    [SerializeField] private Button quickBuyButton;
    [SerializeField] private GameObject quickBuyParent;
    [SerializeField] private Text quickBuyText;
    [SerializeField] private Button startBidButton;
    [SerializeField] private TextMeshProUGUI startBidText;
    [SerializeField] private GameObject timerParent;
    [SerializeField] private Image timerFillImage;
    [SerializeField] private TextMeshProUGUI timerText;
    [SerializeField] private Slider timerFillSlider;
    [SerializeField] private TextMeshProUGUI currentValueText;
    [SerializeField] private Button bidButton1x;
    [SerializeField] private GameObject bidButton1xHighligt;
    [SerializeField] private TextMeshProUGUI bidButton1xText;
    [SerializeField] private Button bidButton2x;
    [SerializeField] private GameObject bidButton2xHighligt;
    [SerializeField] private TextMeshProUGUI bidButton2xText;
    [SerializeField] private TextMeshProUGUI title;
    [SerializeField] private GameObject startPanel;
    [SerializeField] private GameObject winPanel;
    [SerializeField] private GameObject losePanel;
    [SerializeField] private GameObject bidStarterButton;
    
    
    [Header("Bidder Ui(s)")]
    [SerializeField] private GameObject winnerBg;
    [SerializeField] private TextMeshProUGUI winnerText;
    [SerializeField] private GameObject biddersUisParent;
    [SerializeField] private List<GameObject> npcs = new List<GameObject>();
    [SerializeField] private List<Transform> npcSpawnPoints = new List<Transform>();
    /// <summary>
    /// Every object SpawnNpcs places, the announcer included; CloseThisPanel destroys and clears
    /// them, and an empty list tells StartToBid that the spawn has not run yet.
    /// </summary>
    [SerializeField] private List<GameObject> spawnedNpcs = new List<GameObject>();
    /// <summary>
    /// Cards are indexed like _bidders, with slot 4 kept for the player.
    /// </summary>
    [SerializeField] private List<Text> nameTexts = new List<Text>();
    [SerializeField] private List<Image> bidderImages = new List<Image>();
    [SerializeField] private List<Text> bidderMoneyText = new List<Text>();
    [SerializeField] private List<TextMeshProUGUI> bidderMessageTexts = new List<TextMeshProUGUI>();
    /// <summary>
    /// Rival prefab pool; SelectBid copies it and draws one prefab per bidder without repeats.
    /// </summary>
    [SerializeField] private List<GameObject> bidderNpcs = new List<GameObject>();
    
    
    private StorageData storageData;
    private BidData _bidData;
    private List<BidderData> _bidders;
    private BidderData _playerBidderData;
    /// <summary>
    /// The current leader: null before anyone bids, _playerBidderData when the player leads,
    /// otherwise one of _bidders.
    /// </summary>
    private BidderData _currentBidderData;
    /// <summary>
    /// Gates the bid buttons: it is set when the intro ends or a rival bids, and cleared by the
    /// player's own bid so the player can't raise over themselves.
    /// </summary>
    private bool bidStart;
    /// <summary>
    /// Copy of bidTime taken in Start; the countdown text shows baseTimer minus the elapsed time.
    /// </summary>
    private float baseTimer;
    
    
    private void Start()
    {
        baseTimer = bidTime;
        startBidButton.onClick.RemoveAllListeners();
    }
    public void SelectBid(BidData bidData, Transform _storageTransform, StorageData _storageData)
    {
        // Tutorial step 6 advances when the player opens an auction.
        if (!SaveManager.Instance.GetGameData().tutorialPlayed && SaveManager.Instance.GetGameData().tutorialIndex ==6){
            TutorialManagerScript.Instance.ChangeCurrentTutorialProgress();
        }
        quickBuyParent.SetActive(false);
        winnerBg.SetActive(false);
        VehicleManager.Instance.ChangeCarPosForAuction(_storageData.StorageController.transform);
        Transform playerTr = PlayerController.instance.transform;
        bidButton1xHighligt.SetActive(false);
        bidButton2xHighligt.SetActive(false);
        
        storageData = _storageData;
        warningWindow.SetActive(false);
        timerParent.SetActive(false);
        bidButton1x.gameObject.SetActive(false);
        bidButton2x.gameObject.SetActive(false);
        // The last auction hid the start button and the bidder cards; StartBid shows the timer.
        startBidButton.gameObject.SetActive(true);
        biddersUisParent.SetActive(true);
        CloseEndPanels();

        // The auction camera sits one unit from the storage along its negative forward and looks
        // at it.
        virtualCam.transform.position = _storageTransform.position - _storageTransform.forward * 1f;
        virtualCam.transform.LookAt(_storageTransform);
        virtualCam.gameObject.SetActive(true);
        // Places the player 0.4 units out from the storage but keeps the player's own height,
        // since the storage's y is subtracted and the player's y is added back.
        PlayerController.instance.SetPosition(_storageTransform.position - _storageTransform.forward * .4f - _storageTransform.position.y * Vector3.up + playerTr.position.y*Vector3.up);
        playerTr.LookAt(_storageData.StorageController.lookPoint);
        PlayerController.instance.ResetCam();
        bidStart = false;
        _bidData = bidData;
        _bidders = _bidData.GetBidders();
        
        // Works on a copy so drawn prefabs can be removed without touching bidderNpcs; each bidder
        // gets a different prefab.
        List<GameObject> freeNpcs = new List<GameObject>();
        foreach (var item in bidderNpcs)
        {
            freeNpcs.Add(item);
        }
        foreach (var bidder in _bidders)
        {
            int x = Random.Range(0, freeNpcs.Count);
            var npc = freeNpcs[x];

            var bidderProfileData = npc.GetComponent<BidderNpcController>().profileData;
            
            // Random name from the prefab's profile; the same name is stored on the instance's
            // controller below.
            bidder.bidderName = bidderProfileData.profileName[Random.Range(0, bidderProfileData.profileName.Count)];
            bidder.bidderImage = bidderProfileData.profileImage;

            // The bidder keeps an inactive instance, not the prefab; SetPosAndRotNpc activates it
            // once it has a spot.
            npc = Instantiate(npc);
            npc.SetActive(false);
            bidder.npc = npc;
            bidder.npcController = bidder.npc.GetComponent<BidderNpcController>();
            bidder.npcController.currentName = bidder.bidderName;
            freeNpcs.Remove(freeNpcs[x]);
        }

        // Resets to a leaderless state: the player's bidder data starts fresh, and no one leads
        // until a bid lands.
        _playerBidderData = new BidderData(0,0);
        _currentBidderData = null;

        // Maps the zone to a localization key, so the title reads, for example, the localized
        // Storage2 text, a colon and the storage id.
        string localizeStr = _bidData.Zone switch
        {
            StorageZone.First => "Storage1",
            StorageZone.Second => "Storage2",
            StorageZone.Third => "Storage3",
            StorageZone.Fourth => "Storage4"
        };
        title.text = $"{Assets.SimpleLocalization.Scripts.LocalizationManager.Localize(localizeStr)} : {_bidData.StorageDataId.ToString()}";
        
        InitiateBid();
        ResetBidderUis();
        var gameData = SaveManager.Instance.GetGameData();
        // Quick buy needs the QuickBuy trade skill and enough money; for example, a QuickBuyValue
        // of 500 with 450 money leaves the button off.
        quickBuyButton.interactable = gameData.tradeSkills[(int)TradeSkillProperties.QuickBuy] && _bidData.QuickBuyValue <= gameData.money;
        // Without the skill the price is hidden as ???.
        if (gameData.tradeSkills[(int)TradeSkillProperties.QuickBuy])
        {
            quickBuyText.text = $"{Assets.SimpleLocalization.Scripts.LocalizationManager.Localize("Quick Buy")} : ${_bidData.QuickBuyValue.ToString("F0")}";
        }
        else
        {
             quickBuyText.text = 
                 $"{Assets.SimpleLocalization.Scripts.LocalizationManager.Localize("Quick Buy")} : {"???"}";
        }
        
        
            // Listeners are cleared first so repeated auctions don't stack QuickBuy calls.
            quickBuyButton.onClick.RemoveAllListeners();
            quickBuyButton.onClick.AddListener(QuickBuy);
        bidStarterButton.SetActive(true);
        // Rivals appear after one second unless StartToBid spawns them first.
        Invoke(nameof(SpawnNpcs), 1f);
    }

    [SerializeField] private GameObject announcer;
    private GameObject _announcer;
    private void SpawnNpcs()
    {
        // Spawn points come from the storage being auctioned and replace the inspector list.
        npcSpawnPoints = storageData.StorageController.npcSpawnPoints;
        _announcer = Instantiate(announcer);
        // Slot 2 takes the announcer, slots 0 and 1 take bidders 0 and 1, and each slot from 3 on
        // takes bidder i-1, so slot 4 holds bidder 3; _bidders therefore needs at least one entry
        // fewer than there are spawn points.
        for (int i = npcSpawnPoints.Count-1; i >= 0; i--)
        {
            GameObject npc = i>=2 ?(i==2?_announcer:_bidders[i-1].npc):_bidders[i].npc;
            SetPosAndRotNpc(npc, npcSpawnPoints[i].position);
        }
    }

    private void SetPosAndRotNpc(GameObject npc, Vector3 pos)
    {
        // Height is pinned to 1 whatever the spawn point's y.
        pos.y = 1;
        npc.transform.position = pos;
        npc.transform.LookAt(storageData.StorageController.lookPoint);

        // Only objects with a BidderNpcController get profile data pointed at the player.
        if( npc.TryGetComponent(out BidderNpcController script) )
        {
            script.SetProfileData(PlayerController.instance.transform);
        }
        spawnedNpcs.Add(npc);
        npc.SetActive(true);
    }

    private void CloseCam()
    {
        StartBid();
    }
    public void StartToBid()
    {
        bidStarterButton.SetActive(false);
        // If the player starts inside the one-second delay, the pending spawn is cancelled and run
        // now, so _announcer and the bidders exist before any bid uses them.
        if (spawnedNpcs.Count ==0)
        {
            CancelInvoke(nameof(SpawnNpcs));
            SpawnNpcs();
        }
        CloseCam();
    }

    void ResetBidderUis()
    {
        foreach (Text text in bidderMoneyText)
        {
            text.text = "";
            text.gameObject.SetActive(false);
        }
        for (int i = 0; i < bidderImages.Count; i++)
        {
            Image image = bidderImages[i];
            // The last card is scaled through its grandparent, the same rule UpdateBidderAllUI
            // follows.
            if (i!=bidderImages.Count-1)
            {
                image.transform.localScale = Vector3.one;
            }
            else
            {
                image.transform.parent.parent.localScale = Vector3.one;
            }
        }
    }

    void InitiateBid()
    {
        RefreshUI();
        // Starting is allowed only when the opening value is affordable.
        startBidButton.interactable = _bidData.StartValue <= MoneyManager.Instance.GetMoney();
    }

    public void StartBid()
    {
        // The intro lasts three seconds: startPanel shows and every bid button stays off until
        // RefreshBid opens the first round.
        virtualCam.gameObject.SetActive(false);
        Invoke(nameof(RefreshBid), 3);
        Invoke(nameof(PlaySound), 3);
        
        // Set so the first RefreshUI in RefreshBid can enable the affordable bid buttons.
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

    void PlaySound()
    {
        SoundManager.Instance.StartAuctionSound();
    }

    void RefreshBid()
    {
        startPanel.SetActive(false);
        winnerBg.SetActive(true);
        quickBuyParent.SetActive(true);
        // Stopping the previous AIBid and UpdateTimer is what resets the countdown, so each bid
        // starts a full new bidTime.
        StopAllCoroutines();
        RefreshUI();
        
        // A non-null result is the rival whose bid AIBid will place; with null only the timer
        // runs, and it ends in BidDone unless the player bids.
        var bidderData = _bidData.CheckBidders(_currentBidderData);
        
        Debug.Log($"bidder Data is null: {bidderData == null}");

        if (bidderData != null)
        {
            StartCoroutine(AIBid(bidderData));
        }
            
        StartCoroutine(UpdateTimer());
    }

    void RefreshUI()
    {
        startBidText.text = $"${_bidData.StartValue.ToString("F0")}";
        timerText.text = bidTime.ToString("F0") + "s";
        currentValueText.text = $"${_bidData.CurrentValue.ToString("F0")}";
        // Listeners are rebuilt on every refresh; removing the old ones keeps one click from
        // bidding more than once.
        bidButton1x.onClick.RemoveAllListeners();
        bidButton1x.onClick.AddListener(() =>
        {
            _currentBidderData = _playerBidderData;
            _playerBidderData.IsBidding(1, _bidData.Bix1XValue);
            _bidData.Bid1x();
            // Clearing bidStart disables both bid buttons in the next RefreshUI, so the player
            // can't outbid themselves until a rival bids and sets it again.
            bidStart = false;
            
            _announcer.GetComponent<Announcer>().SignCharacter(PlayerController.instance.transform.position);
            
            foreach (var bidder in _bidders)
            {
                if(bidder.npcController)
                {
                    bidder.npcController.NotOldBidder();
                }
            }
            RefreshBid();
        });
        bidButton1xText.text = "+$"+_bidData.Bix1XValue.ToString("F0");
        bidButton2x.onClick.RemoveAllListeners();
        bidButton2x.onClick.AddListener(() =>
        {
            _currentBidderData = _playerBidderData;
            // Same flow as the 1x button, with twice the increment.
            _playerBidderData.IsBidding(1, _bidData.Bix1XValue*2);
            _bidData.Bid2x();
            bidStart = false;
            foreach (var bidder in _bidders)
            {
                if(bidder.npcController)
                {
                    bidder.npcController.NotOldBidder();
                }
            }
            
            _announcer.GetComponent<Announcer>().SignCharacter(PlayerController.instance.transform.position);
            RefreshBid();
        });
        bidButton2xText.text = "+$"+(_bidData.Bix1XValue*2).ToString("F0");
        // A button is live only if the new total is affordable and bidding is open; for example,
        // with current 100, increment 10 and money 115, 1x (110) is on and 2x (120) is off.
        bidButton1x.interactable = _bidData.CurrentValue + _bidData.Bix1XValue <= MoneyManager.Instance.GetMoney() && bidStart;
        // During tutorial step 7 the affordable buttons are highlighted.
        if (!gameData.tutorialPlayed && gameData.tutorialIndex==7)
        {
            bidButton1xHighligt.SetActive(_bidData.CurrentValue + _bidData.Bix1XValue <= MoneyManager.Instance.GetMoney() && bidStart);
            bidButton2xHighligt.SetActive(_bidData.CurrentValue + _bidData.Bix1XValue *2 <= MoneyManager.Instance.GetMoney() && bidStart);
        }
        bidButton2x.interactable = _bidData.CurrentValue + _bidData.Bix1XValue*2 <= MoneyManager.Instance.GetMoney() && bidStart;
        UpdateBidderAllUI();
    }

    private void UpdateBidderAllUI()
    {
        // 30 marks that no rival leads; it then falls back to 4, the player's card, which is
        // therefore also highlighted before anyone bids.
        var leaderIndex = 30;
        
        for (int i = 0; i < _bidders.Count; i++)
        {
            nameTexts[i].text = Assets.SimpleLocalization.Scripts.LocalizationManager.Localize(_bidders[i].bidderName);
            bidderImages[i].sprite = _bidders[i].bidderImage;

            if (_bidders[i] == _currentBidderData)
            {
                leaderIndex = i;
            }
        }
        // Slot 4 is the player's card, filled from the profile.
        nameTexts[4].text = MainCanvasManager.Instance.profileName;
        bidderImages[4].sprite = MainCanvasManager.Instance.profileImage;
        if (leaderIndex == 30)
        {
            leaderIndex = 4;
        }
        
        for (int i = 0; i < bidderImages.Count; i++)
        {
            if (i == leaderIndex)
            {
                if (i!=bidderImages.Count-1)
                {
                    bidderImages[i].transform.DOScale(1.2f, .2f);
                }
                else
                {
                    bidderImages[i].transform.parent.parent.DOScale(1.2f,.2f);
                }
                // The +$ amount and the NPC message appear only once someone has bid, and only a
                // leader with a controller gets a message.
                if (_currentBidderData != null)
                {
                    bidderMoneyText[i].text = $"+${_currentBidderData.BidAmount}";
                    bidderMoneyText[i].gameObject.SetActive(true);

                    
                    if (_currentBidderData.npcController)
                    {
                        _currentBidderData.npcController.GetMessage();
                    }
                }
            }
            else
            {
                if (i!=bidderImages.Count-1)
                {
                    bidderImages[i].transform.localScale = Vector3.one;
                }
                else
                {
                    bidderImages[i].transform.parent.parent.localScale = Vector3.one;
                }
                bidderMoneyText[i].gameObject.SetActive(false);
            }
        }

        // Winner line: a rival's localized name, the player's profile name, or dashes when no one
        // has bid.
        if (_currentBidderData != null && leaderIndex!=4)
        {
            winnerText.text=(Assets.SimpleLocalization.Scripts.LocalizationManager.Localize("Winner") + " : " +Assets.SimpleLocalization.Scripts.LocalizationManager.Localize(_currentBidderData.bidderName));
        }
        else if (_currentBidderData != null && leaderIndex == 4)
        {
            winnerText.text=( Assets.SimpleLocalization.Scripts.LocalizationManager.Localize("Winner") + " : "+ MainCanvasManager.Instance.profileName);
        }
        else
        {
            winnerText.text = (Assets.SimpleLocalization.Scripts.LocalizationManager.Localize("Winner") + " : " +"--------");
        }
    }

    void UpdateBidTime(float time)
    {
        // The slider drains from 1 to 0 while the text counts down; for example, with bidTime 10
        // and 2.5 s elapsed, the slider is 0.75 and the text reads 7.5s.
        timerFillSlider.value = 1 - time / bidTime;
        timerText.text = (baseTimer - time).ToString("F1") + "s";
    }

    IEnumerator AIBid(BidderData bidderData)
    {
        // The rival waits a BidSpeed fraction of bidTime, for example 10 × 0.3 = 3 s, and the wait
        // starts over if RefreshBid stops this coroutine first.
        float waitTime = bidTime * bidderData.BidSpeed;
        float currentTime = 0;
        while (currentTime < waitTime)
        {
            currentTime += Time.deltaTime;
            yield return null;
        }
        _bidData.Bid(bidderData.BidAmount);
        bidderData.npcController.CurrentBidder(_bidData.CurrentValue);
        _announcer.GetComponent<Announcer>().SignCharacter(bidderData.npc.transform.position);
        _currentBidderData = bidderData;
        
        foreach (var bidder in _bidders)
        {
            if (bidder.npcController && bidder != bidderData)
            {
                bidder.npcController.NotOldBidder();
            }
        }

        // Reopens the player's buttons and starts a new round with this rival as leader.
        bidStart = true;
        RefreshBid();
    }

    IEnumerator UpdateTimer()
    {
        float currentTime = 0;
        // Finishes only if a full bidTime passes with no new bid, since every bid restarts this
        // coroutine.
        while (currentTime < bidTime)
        {
            currentTime += Time.deltaTime;
            UpdateBidTime(currentTime);
            yield return null;
        }
        BidDone();
    }

    void BidDone()
    {
        bidButton1x.interactable = false;
        bidButton2x.interactable = false;
        startBidButton.interactable = false;
        quickBuyButton.interactable = false;
        
        biddersUisParent.SetActive(false);
        timerParent.SetActive(false);
        SoundManager.Instance.StopAuctionSound();
        SoundManager.Instance.PlaySound(Sound.AuctionEnd);
        // The player wins only by holding the lead at the end; a null leader counts as a loss.
        _bidData.BidDone(_currentBidderData == _playerBidderData);
        if (_currentBidderData == _playerBidderData)
        {
            storageData.StorageController.StoragePurchased();
            foreach (var bidderData in _bidders)
            {
                bidderData.npcController.BidDone();
            }
            // A win charges the final CurrentValue.
            MoneyManager.Instance.MoneyDiscount(_bidData.CurrentValue);
            winPanel.SetActive(true);
            
            float exp = _bidData.Zone switch
            {
                StorageZone.Second => LevelManager.instance.expData.secondStorageZoneBidWinExp,
                StorageZone.Third => LevelManager.instance.expData.secondStorageZoneBidWinExp,
                StorageZone.Fourth => LevelManager.instance.expData.secondStorageZoneBidWinExp,
                _ => LevelManager.instance.expData.firstStorageZoneBidWinExp
            };
            string attemptType = _bidData.Zone switch
            {
                StorageZone.Second => "WonStorage2",
                StorageZone.Third => "WonStorage3",
                StorageZone.Fourth => "WonStorage4",
                _ => "WonStorage1"
            };
            
            LevelManager.instance.ExpEarned(attemptType, exp);

            // Tutorial step 7 advances on a win and is passed the storage's position.
            if (!SaveManager.Instance.GetGameData().tutorialPlayed && SaveManager.Instance.GetGameData().tutorialIndex == 7)
            {
                TutorialManagerScript.Instance.ChangeCurrentTutorialProgress(storageData.StorageController.transform.position);
            }
        }
        else
        {
            storageData.StorageController.CloseStorageDoor();
            losePanel.SetActive(true);
            // On a loss the leading rival plays Winner and the rest play BidDone; with no leader
            // every rival plays BidDone.
            foreach (var bidderData in _bidders)
            {
                if (_currentBidderData == bidderData)
                {
                    bidderData.npcController.Winner();
                }
                else
                {
                    bidderData.npcController.BidDone();
                }
            }
        }
        // End sequence: the result panels close at 2 s, the auction camera returns at 5 s and the
        // page closes at 6 s.
        Invoke(nameof(CloseEndPanels), 2);
        Invoke(nameof(ChangeCam), 5);
        Invoke(nameof(CloseThisPanel), 6);
    }
    /// <summary>
    /// Settles the auction as a player win at QuickBuyValue, whatever the current bid is; the
    /// rounds and the pending intro stop, so nothing runs on after it.
    /// </summary>
    void QuickBuy()
    {
        StopAllCoroutines();
        CancelInvoke();
        _bidData.BidDone(true);
        storageData.StorageController.StoragePurchased();
        MoneyManager.Instance.MoneyDiscount(_bidData.QuickBuyValue);
        startBidButton.interactable = false;
        biddersUisParent.SetActive(false);
        timerParent.SetActive(false);
        SoundManager.Instance.StopAuctionSound();
        SoundManager.Instance.PlaySound(Sound.AuctionEnd);
        foreach (var bidderData in _bidders)
        {
            bidderData.npcController.BidDone();
        }
        float exp = _bidData.Zone switch
        {
            StorageZone.Second => LevelManager.instance.expData.secondStorageZoneBidWinExp,
            StorageZone.Third => LevelManager.instance.expData.secondStorageZoneBidWinExp,
            StorageZone.Fourth => LevelManager.instance.expData.secondStorageZoneBidWinExp,
            _ => LevelManager.instance.expData.firstStorageZoneBidWinExp
        };
        string attemptType = _bidData.Zone switch
        {
            StorageZone.Second => "WonStorage2",
            StorageZone.Third => "WonStorage3",
            StorageZone.Fourth => "WonStorage4",
            _ => "WonStorage1"
        };
        
        
        LevelManager.instance.ExpEarned(attemptType, exp);


        bidButton1x.interactable = false;
        bidButton2x.interactable = false;
        startBidButton.interactable = false;
        quickBuyButton.interactable = false;
        // The auction camera returns at once and the page closes a second later, sooner than in
        // the normal end sequence.
        ChangeCam();
        Invoke(nameof(CloseThisPanel), 1);
        
    }

    void CloseEndPanels()
    {
        losePanel.SetActive(false);
        winPanel.SetActive(false);
    }
    void ChangeCam()
    {
        virtualCam.gameObject.SetActive(true);
    }

    void CloseThisPanel()
    {
        foreach (GameObject spawnedNpc in spawnedNpcs)
        {
            Destroy(spawnedNpc);
        }
        // Clearing the list lets the next StartToBid see that nothing is spawned.
        spawnedNpcs.Clear();
        CloseEndPanels();
        virtualCam.gameObject.SetActive(false);
        MainCanvasManager.Instance.CloseBid();
        VehicleManager.Instance.ShowBackCar();
        PlayerController.instance.ResetCam();
    }

    public void ClosePage()
    {
        SoundManager.Instance.StopSound();
        SoundManager.Instance.StopAuctionSound();
        startPanel.SetActive(false);
        CloseEndPanels();

        // Keeps a pending intro from spawning the rivals, starting a round or the auction sound after
        // the page has closed.
        CancelInvoke(nameof(SpawnNpcs));
        CancelInvoke(nameof(RefreshBid));
        CancelInvoke(nameof(PlaySound));
        CancelInvoke(nameof(CloseCam));
        
        CloseThisPanel();
        // With no auction set up, or one already marked done, there is nothing left to cancel.
        if (_bidData == null)
        {
            return;
        }

        if (_bidData.IsBidDone)
        {
            return;
        }

        // Leaving mid-auction closes the door and records a loss.
        storageData.StorageController.CloseStorageDoor();
        _bidData.BidDone(false);
    }
    public void BackPage()
    {
        warningWindow.SetActive(true);
    }
    public void ContinuePage()
    {
        warningWindow.SetActive(false);
    }
}
