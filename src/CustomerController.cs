/*
 * Runs one customer's haggle over an item. SetPrice loads the customer's dialogue and traits, then
 * either accepts the asking price at once or opens with a lower offer and builds three price
 * thresholds. Each counter from the player goes through GetOffer, which buys, walks away or rolls
 * a purchase chance. A failed roll costs patience in ChangePatience, lowers the chances and raises
 * the customer's offer by one fixed step. SetPrice resets the per-deal fields, so it must run
 * before GetOffer or AcceptOffer, and currentHaggleOffer drops to zero once the customer buys.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Assets.SimpleLocalization.Scripts;


public class CustomerController : MonoBehaviour
{
    [Header("Customer Properties")]
    [SerializeField, Range(0, 100)]
    private float generosity = 50;
    [SerializeField, Range(0, 100)]
    private float maxAcceptableRise = 15;//  en fazla ne kadar yukseldigine kadar kabul edicegini
    [SerializeField, Range(0, 100)]
    private float patience = 50;
    [SerializeField]
    List<float> prices = new List<float>();

    [SerializeField, Range(0, 100)]
    List<float> possibilities = new List<float>();
    List<float> startPossibilities;


    [SerializeField]
    private Image patienceFillImg;

    [SerializeField]
    private GameObject patienceBar;

    List<string> refuseToBuyTexts = new List<string>();
    List<TradeMessages> tradeMessages = new List<TradeMessages>();
    List<string> hateTheOfferTexts = new List<string>();
    List<string> acceptOffer = new List<string>();

    [SerializeField]
    private MessagePageController messagePageController;

    private float maxPriceForItem;// maksimum pazarlık verilecek fiyat
    private float maxAcceptablePrice;
    /// <summary>
    /// The price the customer is offering to pay right now.
    /// </summary>
    private float currentHaggleOffer;
    /// <summary>
    /// The fixed amount the customer's offer rises after each failed round.
    /// </summary>
    private float priceIncrease;
    /// <summary>
    /// The rounds left before the customer's final answer.
    /// </summary>
    private int haggleCount;
    /// <summary>
    /// The player's last ask, which is the baseline for working out patience loss.
    /// </summary>
    private float currentOffer;
    /// <summary>
    /// Remaining patience on a 0 to 100 scale; at zero or below the customer walks away.
    /// </summary>
    private float currentPatience;

    [SerializeField]
    private float _price = 1600;
    [SerializeField]
    private float _basePrice = 800;

    private float basePriceOfItem;
    
    private void Start()
    {
        // The bar stays hidden until ChangePatienceBarStatus finds the unlocking skill.
        patienceBar.SetActive(false);
    }

    public void SetPrice(float price, float basePrice, CustomerData customerData,int itemRarity)
    {
        #region Set Texts Datas
        refuseToBuyTexts.Clear();
        float priceMultiplier = CustomerRateController.Instance.priceMultipliers[itemRarity];
        // The asking price is capped at the base price times the rarity multiplier. The local copy
        // holds the capped value and drives the rest of the method.
        _price = Mathf.Clamp(price, 0, basePrice * priceMultiplier);
        price = Mathf.Clamp(price, 0, basePrice * priceMultiplier);
        _basePrice = basePrice;
        
        foreach (var item in customerData.dialogueData.refuseToSellTexts) refuseToBuyTexts.Add(item.ToString());
        hateTheOfferTexts.Clear();

        foreach (var item in customerData.dialogueData.hateTheOffer) hateTheOfferTexts.Add(item.ToString());
        tradeMessages.Clear();

        foreach (var item in customerData.dialogueData.tradeMessages)
        {
            TradeMessages message = new TradeMessages();

            foreach (var str in item.messages)
            {
                message.messages.Add(str.ToString());
            }
            tradeMessages.Add(message);
        }
        acceptOffer.Clear();

        foreach (var item in customerData.dialogueData.acceptOffer) acceptOffer.Add(item.ToString());
        #endregion

        // Each buyer starts from the chances the first one had, not those lowered by an earlier haggle.
        if (startPossibilities == null) startPossibilities = new List<float>(possibilities);
        possibilities = new List<float>(startPossibilities);

        generosity = customerData.data.generosity;
        patience = customerData.data.patience;

        // Skill slot 7 adds the upgrade bonus before the value is copied into currentPatience
        // below.
        if (Managers.SaveManager.Instance.GetGameData().charackterSkills[7])
            patience += SkillManager.Instance.characterUpgradesData.patienceUpgrade;

        maxAcceptableRise = customerData.data.maxPatiencePriceDown;
        currentOffer = price;
        // Integer Random.Range leaves out 5, so the customer allows 2, 3 or 4 rounds.
        haggleCount = Random.Range(2, 5);

        float priceRatio = price / basePrice;
        currentPatience = patience;

        // From here patience no longer holds the trait. It holds the markup in percent, floored at
        // 35, and ChangePatience and DownToPossibilitys divide by it. For example, 1600 on a base
        // of 800 gives 100.
        patience = ((price - basePrice) * 100) / basePrice;
        
        patience = patience < 35 ? 35 : patience;

        // The fill and colour are set here without a tween; the colour runs from red at 0 to green
        // at 100.
        patienceFillImg.fillAmount = currentPatience / 100;
        patienceFillImg.color = Color.Lerp(Color.red, Color.green, currentPatience / 100);


        // This is the quick-accept test: the markup must be no more than maxAcceptableRise times
        // generosity divided by 10000. A rise of 15 and generosity 50 give 0.075, so an asking
        // price up to 7.5% above base sells at once. With generosity 0 the divisor becomes
        // infinite, and only prices at or below base pass.
        if ((priceRatio - 1 <= maxAcceptableRise / (100 / generosity) / 100))
        {
            currentOffer = price;
            
            currentHaggleOffer = price;
            messagePageController.StartAcceptOffet(LocalizationManager.Localize(customerData.dialogueData.quickAcceptOffer[Random.Range(0, customerData.dialogueData.quickAcceptOffer.Count)]));
            return;
        }

        // E.g. price 1600, base 800: ratio 2, (1600-800)/2 = 400, step 80, three rounds give 320
        // and an opening offer of 1280.
        maxPriceForItem = price - basePrice;
        maxPriceForItem /= priceRatio;
        // The cast happens before the division, so this is integer division: a markup share of
        // 403.6 gives a step of 80.
        maxAcceptablePrice = (int)maxPriceForItem / 5;
        priceIncrease = maxAcceptablePrice;
        maxAcceptablePrice = maxAcceptablePrice * (haggleCount + 1);
        currentHaggleOffer = price - maxAcceptablePrice;

        PriceCounter(maxAcceptablePrice, currentHaggleOffer);

        // The greeting goes out with an offer of 0, before the first trade message carries the
        // opening price.
        messagePageController.SetCustomerOffer(0, LocalizationManager.Localize(customerData.dialogueData.startMessages[Random.Range(0, customerData.dialogueData.startMessages.Count)]));

        // The opening offer always uses the first trade message group; GetMessage picks the group
        // in later rounds.
        string messageString = tradeMessages[0].messages[Random.Range(0, tradeMessages[0].messages.Count)];

        messagePageController.SetCustomerOffer(currentHaggleOffer, LocalizationManager.Localize(messageString) + " <b><i><color=#4FFF00>$" + currentHaggleOffer.ToString() + "</color></i></b>");
        ChangePatienceBarStatus();
    }

    private void SetOffer()
    {
        // The offer rises by one step and is posted with a message chosen by the patience left.
        currentHaggleOffer += priceIncrease;
        messagePageController.SetCustomerOffer(currentHaggleOffer, GetMessage() + " <b><i><color=#4FFF00>$" + currentHaggleOffer.ToString() + "</color></i></b>");
    }

    private string GetMessage()
    {
        float percentage = currentPatience / 100;
        int index = 10;
        // Lerp maps full patience to group 0 and none to the last group, clamping values outside 0
        // to 100. Convert.ToInt32 rounds to nearest with ties to even, so four groups at patience
        // 50 give 1.5 and pick group 2.
        index = System.Convert.ToInt32(Mathf.Lerp(tradeMessages.Count-1, 0, percentage));

        if (index == 10)
        {
            index = tradeMessages.Count - 2;
        }

        string messageString = tradeMessages[index].messages[Random.Range(0, tradeMessages[index].messages.Count)];
        return LocalizationManager.Localize(messageString);
    }

    public void AcceptOffer()
    {
        // The sale happens at the customer's own current offer, not at the player's figure.
        messagePageController.BuyItem(currentHaggleOffer, LocalizationManager.Localize(acceptOffer[Random.Range(0, acceptOffer.Count)]));
        currentHaggleOffer = 0;
    }

    public void GetOffer(float offer)
    {
        // An ask at or above the top threshold, with rounds left, gets a refusal line and the
        // unchanged offer, and it still uses up a round.
        if (prices[prices.Count - 1] <= offer && haggleCount > 0)
        {
            messagePageController.SetCustomerOffer(currentHaggleOffer, LocalizationManager.Localize(hateTheOfferTexts[Random.Range(0, hateTheOfferTexts.Count)]));
            haggleCount--;
            return; 
        }

        // Any other ask uses a round here, so haggleCount == 0 below means this was the last
        // round.
        if (haggleCount > 0) haggleCount--;

        // On the last round, any ask no higher than maxPriceForItem sells at that ask.
        if (maxPriceForItem >= offer && haggleCount == 0)
	    {
            messagePageController.BuyItem(offer, LocalizationManager.Localize(acceptOffer[Random.Range(0, acceptOffer.Count)]));
            currentHaggleOffer = 0;
            return;
        }
        // An ask within one step of the customer's offer sells at the player's price. For example,
        // with an offer of 1280 and a step of 80, an ask of 1350 is under 1360 and sells.
        if (currentHaggleOffer >= offer || ((currentHaggleOffer + priceIncrease) >= offer))
        {
            messagePageController.BuyItem(offer, LocalizationManager.Localize(acceptOffer[Random.Range(0, acceptOffer.Count)]));
            currentHaggleOffer = 0;
            return;
        }
        else if (haggleCount == 0)
        {
            // With no rounds left and the ask beyond the customer's reach, the customer walks
            // away.
            messagePageController.AbandonTrade(LocalizationManager.Localize(refuseToBuyTexts[Random.Range(0, refuseToBuyTexts.Count)]));
            currentHaggleOffer = 0;
            return;
        }
        else
        {
            Debug.Log("Düşünüp alma ihtimali");
            // 10 marks "below every threshold"; thresholds ascend, so the highest one met picks the
            // chance.
            int possibilityIndex = 10;
            // Example: with thresholds 1344, 1408 and 1472, an ask of 1420 meets the first two, so
            // index 1 chooses possibilities[1].
            for (int i = 0; i < prices.Count; i++)
            {
                if (prices[i] <= offer)
                {
                    possibilityIndex = i;
                }
            }

            if (possibilityIndex < 10)
            {
                // Skill slots 1 and 2 each add a flat bonus, in percentage points, to the chance.
                float additionBuyPossibility = Managers.SaveManager.Instance.GetGameData().charackterSkills[1] ?  SkillManager.Instance.characterUpgradesData.alphaSeller : 0f;
                additionBuyPossibility += Managers.SaveManager.Instance.GetGameData().charackterSkills[2] ? SkillManager.Instance.characterUpgradesData.bigTraderEnergy : 0f;
                var buyPossibility = possibilities[possibilityIndex] + additionBuyPossibility;

                // One draw against the chance in percent.
                if (Random.Range(0f, 100f) < buyPossibility)
                {
                    messagePageController.BuyItem(offer, LocalizationManager.Localize(acceptOffer[Random.Range(0, acceptOffer.Count)]));
                    currentHaggleOffer = 0;
                    return;
                }
                else
                {
                    ChangePatience(offer);
                    return;
                }
            }
            else
            {
                // An ask below every threshold never gets a purchase roll and only costs patience.
                ChangePatience(offer);
                return;
            }
        }
    }

    private void ChangePatience(float offer)
    {
        float loosingPercentage = currentOffer - offer;
        loosingPercentage = (loosingPercentage * 100) / currentOffer;
        // The patience cost shrinks as the player's price cut since the last ask grows. With
        // markup patience 100, a last ask of 1600 and a new ask of 1420, the cut is 11.25% and
        // costs about 8.9. A cut under 1% counts as 1%, so repeating the same ask costs the full
        // markup value.
        float loosingPatience = patience / (loosingPercentage >= 1 ? loosingPercentage : 1);

        if (Managers.SaveManager.Instance.GetGameData().charackterSkills[2])
            loosingPatience -= loosingPatience / 100 * SkillManager.Instance.characterUpgradesData.peopleLoseLessPatienceDown;

        currentPatience -= loosingPatience;

        // When the customer walks away, the method returns before the baseline, the chances and
        // the offer change.
        if (currentPatience <= 0)
        {
            messagePageController.AbandonTrade(LocalizationManager.Localize(refuseToBuyTexts[Random.Range(0, refuseToBuyTexts.Count)]));
            return;
        }
        // The new ask becomes the baseline for the next cut.
        currentOffer = offer;

        DownToPossibilitys();
        ChangePatienceBarStatus();
        SetOffer();
    }

    private void PriceCounter(float lastPrice, float price)
    {
        prices.Clear();

        float slice = lastPrice / 5;

        // The thresholds sit one, two and three fifths of the total discount above the opening
        // offer: a discount of 320 and an opening of 1280 give 1344, 1408 and 1472.
        prices.Add(price + slice);
        prices.Add(price + (2 * slice));
        prices.Add(price + (3 * slice));
    }

    private void DownToPossibilitys()
    {
        List<float> possibilityList = new List<float>();

        for (int i = 0; i < possibilities.Count; i++)
        {
            float possibility = possibilities[i];
            // The first chance is never lowered. The rest lose 10/patience of their value each
            // failed round, so 60 becomes 54 when patience is 100. Because patience is floored at
            // 35, each round keeps at least about 71% of a chance.
            if (i != 0)
            {
                
                float downPoss = possibility - (possibility * (10 / patience));
                possibilityList.Add(downPoss);
            }
            else
            {
                possibilityList.Add(possibility);
            }
        }

        possibilities.Clear();

        for (int i = 0; i < possibilityList.Count; i++)
        {
            possibilities.Add(possibilityList[i]);
        }

        possibilityList.Clear();
    }
    
    private void ChangePatienceBarStatus()
    {
        // The bar appears only when skill slot 3 is unlocked; without it patience still changes
        // but is not shown.
        if (!Managers.SaveManager.Instance.GetGameData().charackterSkills[3])
            return;

        patienceBar.SetActive(true);
        
        // The fill and colour tween over half a second towards the remaining patience, from red at
        // 0 to green at 100.
        patienceFillImg.DOFillAmount(currentPatience / 100, 0.5f);
        
        patienceFillImg.DOColor(Color.Lerp(Color.red, Color.green, currentPatience / 100), 0.5f);
    }
}
