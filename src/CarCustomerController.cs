/*
 * Runs one buyer's haggle over a car the player has listed. SetPrice loads the buyer's dialogue
 * and traits. It then either accepts the asking price at once, or opens with a bid below that
 * price and builds three price tiers. Each later asking price goes through GetOffer, which sells,
 * refuses at a patience cost with a raised bid, or ends the trade. Patience left sits in
 * currentPatience on a 0–100 scale that drives the bar, the message tier and the walk-away check,
 * while the field patience is reused as the scale of each loss. SetPrice must run before GetOffer
 * or AcceptOffer, since it fills the tiers and text lists they index.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CarCustomerController : MonoBehaviour
{
    [Header("Customer Properties")]

    [SerializeField, Range(0, 100)]
    float generosity = 50;

    [SerializeField, Range(0, 100)]
    float maxAcceptableRise = 15;

    [SerializeField, Range(0, 100)]
    float patience = 50;

    [SerializeField]
    List<float> prices = new List<float>();

    /// <summary>
    /// One chance in percent per entry of prices, matched by index; GetOffer uses the highest tier
    /// the offer is at or above, so it needs at least as many entries as prices (three after
    /// PriceCounter).
    /// </summary>
    [Range(0, 100)]
    [SerializeField]
    List<float> possibilities = new List<float>();

    /// <summary>
    /// Snapshot of the inspector chances taken by the first SetPrice; DownToPossibilitys lowers the
    /// working list during a haggle.
    /// </summary>
    List<float> startPossibilities;

    [SerializeField]
    GameObject patienceBar;

    [SerializeField]
    Image patienceFillImg;

    [SerializeField]
    CarSaleMessagePageController messagePageController;

    /// <summary>
    /// Set only on the haggle path as (price - basePrice) / (price / basePrice), e.g. 400 for 1600
    /// over 800; once haggles run out, GetOffer sells at any ask at or below it.
    /// </summary>
    float maxPriceForItem;
    float maxAcceptablePrice;
    /// <summary>
    /// The buyer's current bid; raised by priceIncrease on each refusal and reset to 0 once a trade
    /// ends.
    /// </summary>
    float currentHaggleOffer;

    float priceIncrease;
    int haggleCount;
    /// <summary>
    /// The player's latest asking price, against which ChangePatience measures how far a new ask
    /// comes down.
    /// </summary>
    float currentOffer;

    /// <summary>
    /// Patience left on a 0–100 scale; at zero or below the buyer walks away.
    /// </summary>
    float currentPatience;

    [SerializeField]
    float _price = 1600;

    [SerializeField]
    float _basePrice = 800;
    List<string> refuseToBuyTexts = new List<string>();

    List<TradeMessages> tradeMessages = new List<TradeMessages>();
    
    List<string> hateTheOfferTexts = new List<string>();
    List<string> acceptOffer = new List<string>();
    float basePriceOfItem;

    CarSaleNpcController npcController;

    void Start()
    {
        patienceBar.SetActive(false);
    }

    public void SetPrice(float price, float basePrice, CustomerData customerData, int itemRarity, CarSaleNpcController npc)
    {
        npcController = npc;

        refuseToBuyTexts.Clear();

        // Rarity indexes the multiplier table, so the asking price is capped at basePrice times
        // that multiplier, and a negative price becomes 0.
        float priceMultiplier = CarSaleManager.Instance.priceMultipliers[itemRarity];

        _price = Mathf.Clamp(price, 0, basePrice * priceMultiplier);
        price = Mathf.Clamp(price, 0, basePrice * priceMultiplier);

        _basePrice = basePrice;

        foreach (var item in customerData.dialogueData.refuseToSellTexts)
        {
            refuseToBuyTexts.Add(item.ToString());
        }

        hateTheOfferTexts.Clear();

        foreach (var item in customerData.dialogueData.hateTheOffer)
        {
            hateTheOfferTexts.Add(item.ToString());
        }

        tradeMessages.Clear();

        foreach (var item in customerData.dialogueData.tradeMessages)
        {
            TradeMessages tradeMessage = new TradeMessages();

            foreach (var message in item.messages)
            {
                tradeMessage.messages.Add(message.ToString());
            }

            tradeMessages.Add(tradeMessage);
        }

        acceptOffer.Clear();

        foreach (var item in customerData.dialogueData.acceptOffer)
        {
            acceptOffer.Add(item.ToString());
        }

        // Each buyer starts from the chances the first one had, not those lowered by an earlier haggle.
        if (startPossibilities == null) startPossibilities = new List<float>(possibilities);
        possibilities = new List<float>(startPossibilities);

        generosity = customerData.data.generosity;

        patience = customerData.data.patience;

        if (Managers.SaveManager.Instance.GetGameData().charackterSkills[7])
        {
            patience += SkillManager.Instance.characterUpgradesData.patienceUpgrade;
        }

        maxAcceptableRise = customerData.data.maxPatiencePriceDown;

        currentOffer = price;

        // The int overload of Random.Range excludes its upper bound, so a buyer allows 2 to 4
        // haggles.
        haggleCount = Random.Range(2, 5);

        float percent = price / basePrice;

        // currentPatience takes the buyer's patience, skill bonus included, before the field is
        // overwritten below.
        currentPatience = patience;

        // From here patience holds the markup in percent, floored at 35; e.g. 1600 over 800 gives
        // 100. The floor keeps 10 / patience in DownToPossibilitys below 1, so chances stay
        // positive.
        patience = (price - basePrice) * 100 / basePrice;

        patience = patience < 35 ? 35 : patience;

        patienceFillImg.fillAmount = currentPatience / 100;
        patienceFillImg.color = Color.Lerp(Color.red, Color.green, currentPatience / 100);

        // Quick accept when the markup fraction is within maxAcceptableRise * generosity / 10000;
        // with 15 and 50 that is 0.075, so a base of 800 sells at once for up to 860. A generosity
        // of 0 makes the limit 0.
        if (percent - 1 <= maxAcceptableRise / (100f / generosity) / 100f)
        {
            currentOffer = price;
            currentHaggleOffer = price;

            messagePageController.StartAcceptOffet(Assets.SimpleLocalization.Scripts.LocalizationManager.Localize(customerData.dialogueData.quickAcceptOffer[Random.Range(0, customerData.dialogueData.quickAcceptOffer.Count)]));

            return;
        }

        // Worked example with price 1600, base 800 and haggleCount 3: maxPriceForItem is 800 / 2 =
        // 400. The cast truncates before the division by 5, giving a step of 80. The total
        // discount is 80 * 4 = 320, so the opening bid is 1280.
        maxPriceForItem = price - basePrice;
        maxPriceForItem /= percent;

        maxAcceptablePrice = (int)maxPriceForItem / 5;

        priceIncrease = maxAcceptablePrice;

        maxAcceptablePrice *= haggleCount + 1;

        currentHaggleOffer = price - maxAcceptablePrice;

        PriceCounter(maxAcceptablePrice, currentHaggleOffer);

        // The first message carries amount 0. The second draws from tier 0 and removes the chosen
        // line; the removal touches only the copies built above.
        messagePageController.SetCustomerOffer(0, Assets.SimpleLocalization.Scripts.LocalizationManager.Localize(customerData.dialogueData.startMessages[Random.Range(0, customerData.dialogueData.startMessages.Count)]));

        var textMessage = tradeMessages[0].messages[Random.Range(0, tradeMessages[0].messages.Count)];
        tradeMessages[0].messages.Remove(textMessage);

        messagePageController.SetCustomerOffer(currentHaggleOffer, Assets.SimpleLocalization.Scripts.LocalizationManager.Localize(textMessage) + " <b><i><color=#4FFF00>$" + currentHaggleOffer.ToString() + "</color></i></b>");

        ChangePatienceBarStatus();
    }

    void SetOffer()
    {
        // Each raised bid follows a refusal, so the NPC's refuse reaction plays first; the bid
        // then rises by one step, e.g. 1280 to 1360.
        npcController.Refuse();

        currentHaggleOffer += priceIncrease;

        messagePageController.SetCustomerOffer(currentHaggleOffer, GetMessage() + " <b><i><color=#4FFF00>$" + currentHaggleOffer.ToString() + "</color></i></b>");
    }

    string GetMessage()
    {
        // Full patience maps to tier 0 and none to the last tier; Lerp clamps its factor and
        // Convert.ToInt32 rounds to the nearest index.
        float percentage = currentPatience / 100;

        int index = 10;

        index = System.Convert.ToInt32(Mathf.Lerp(tradeMessages.Count - 1, 0, percentage));

        // index is 10 here only when the lerp itself yields 10, in which case the second-to-last
        // tier is used.
        if (index == 10)
        {
            index = tradeMessages.Count - 2;
        }

        // The picked line is removed so the same buyer does not repeat it.
        var textMessage = tradeMessages[index].messages[Random.Range(0, tradeMessages[index].messages.Count)];
        tradeMessages[index].messages.Remove(textMessage);

        return Assets.SimpleLocalization.Scripts.LocalizationManager.Localize(textMessage);
    }

    public void AcceptOffer()
    {
        // Sells at the buyer's current bid rather than at the player's ask.
        npcController.Accept();

        messagePageController.BuyItem(currentHaggleOffer, Assets.SimpleLocalization.Scripts.LocalizationManager.Localize(acceptOffer[Random.Range(0, acceptOffer.Count)]));
        currentHaggleOffer = 0;
    }

    public void GetOffer(float offer)
    {                
        // An ask at or above the top tier while haggles remain is rejected outright: a haggle is
        // spent and patience drops, but neither the bid nor currentOffer changes.
        if (prices[prices.Count - 1] <= offer && haggleCount > 0)
        {
            messagePageController.SetCustomerOffer(currentHaggleOffer, Assets.SimpleLocalization.Scripts.LocalizationManager.Localize(hateTheOfferTexts[Random.Range(0, hateTheOfferTexts.Count)]));
            haggleCount--;
            PatienceDown(offer);
            return;
        }
        else
        {
            // From here the ask is below the top tier unless no haggles were left; once the count
            // reaches 0, the trade ends in a sale or in the abandon branch.
            if (haggleCount > 0) haggleCount--;

            if (maxPriceForItem >= offer && haggleCount == 0)
            {
                npcController.Accept();

                //satýyor
                messagePageController.BuyItem(offer, Assets.SimpleLocalization.Scripts.LocalizationManager.Localize(acceptOffer[Random.Range(0, acceptOffer.Count)]));
                currentHaggleOffer = 0;
                return;
            }
            else if(currentHaggleOffer >= offer || currentHaggleOffer + priceIncrease >= offer)
            {
                npcController.Accept();
                //satýyor
                messagePageController.BuyItem(offer, Assets.SimpleLocalization.Scripts.LocalizationManager.Localize(acceptOffer[Random.Range(0, acceptOffer.Count)]));
                currentHaggleOffer = 0;
                return;
            }
            else if (haggleCount == 0)
            {
                messagePageController.AbandonTrade(Assets.SimpleLocalization.Scripts.LocalizationManager.Localize(refuseToBuyTexts[Random.Range(0, refuseToBuyTexts.Count)]));
                currentHaggleOffer = 0;
                npcController.Abandon();
            }
            else
            {
                // 10 marks that no tier was reached. The loop keeps the highest tier at or below
                // the ask, which here can only be tier 0 or 1, since top-tier asks took the first
                // branch.
                int index = 10;

                for (int i = 0; i < prices.Count; i++)
                {
                    if (prices[i] <= offer)
                    {
                        index = i;
                    }
                }

                if(index < 10)
                {
                    // Skills 1 and 2 add flat percentage points to the tier's chance; the sale
                    // happens when Random.Range(0f, 100f) falls below the sum.
                    float bonusSaleChance = Managers.SaveManager.Instance.GetGameData().charackterSkills[1] ? SkillManager.Instance.characterUpgradesData.alphaSeller : 0;

                    bonusSaleChance += Managers.SaveManager.Instance.GetGameData().charackterSkills[2] ? SkillManager.Instance.characterUpgradesData.bigTraderEnergy : 0;

                    float possibility = possibilities[index] + bonusSaleChance;

                    if (Random.Range(0f, 100f) < possibility)
                    {
                        npcController.Accept();
                        messagePageController.BuyItem(offer, Assets.SimpleLocalization.Scripts.LocalizationManager.Localize(acceptOffer[Random.Range(0, acceptOffer.Count)]));
                        currentHaggleOffer = 0;
                    }
                    else
                    {
                        // A failed roll, like an ask below every tier, costs patience and, if the
                        // buyer stays, brings a raised bid.
                        ChangePatience(offer);
                        npcController.Refuse();
                    }
                }
                else
                {
                    ChangePatience(offer);
                    npcController.Refuse();
                }                
            }
        }
    }

    void ChangePatience(float offer)
    {
        // The loss is patience divided by how far the ask dropped in percent, floored at 1. With
        // patience 100, going from 1600 to 1500 (6.25%) costs 16, while an unchanged or higher ask
        // costs the full 100.
        float percentOfOffer = currentOffer - offer;
        percentOfOffer = (percentOfOffer * 100) / currentOffer;

        float patienceDown = patience / (percentOfOffer >= 1 ? percentOfOffer : 1);

        // Skill 2 cuts the loss by peopleLoseLessPatienceDown percent.
        if (Managers.SaveManager.Instance.GetGameData().charackterSkills[2])
        {
            patienceDown -= patienceDown / 100 * SkillManager.Instance.characterUpgradesData.peopleLoseLessPatienceDown;
        }

        currentPatience -= patienceDown;

        // When the buyer walks away, the method returns before currentOffer, the chances and the
        // bid are updated.
        if (currentPatience <= 0)
        {
            messagePageController.AbandonTrade(Assets.SimpleLocalization.Scripts.LocalizationManager.Localize(refuseToBuyTexts[Random.Range(0, refuseToBuyTexts.Count)]));

            npcController.Abandon();
            return;
        }

        // The new ask becomes the base for the next drop. The chances then fall, the bar updates
        // and SetOffer raises the bid.
        currentOffer = offer;

        DownToPossibilitys();

        ChangePatienceBarStatus();

        SetOffer();
    }

    void PatienceDown(float offer)
    {
        // Same loss formula as ChangePatience, but currentOffer, the chances and the bid stay
        // unchanged, so repeated high asks are measured against the same earlier ask.
        float percentOfOffer = currentOffer - offer;
        percentOfOffer = (percentOfOffer * 100) / currentOffer;

        float patienceDown = patience / (percentOfOffer >= 1 ? percentOfOffer : 1);

        if(Managers.SaveManager.Instance.GetGameData().charackterSkills[2])
        {
            patienceDown -= patienceDown / 100 * SkillManager.Instance.characterUpgradesData.peopleLoseLessPatienceDown;
        }

        currentPatience -= patienceDown;

        if (currentPatience <= 0)
        {
            messagePageController.AbandonTrade(Assets.SimpleLocalization.Scripts.LocalizationManager.Localize(refuseToBuyTexts[Random.Range(0, refuseToBuyTexts.Count)]));
            npcController.Abandon();
            return;
        }

        ChangePatienceBarStatus();
    }

    void PriceCounter(float lastPrice, float price)
    {
        prices.Clear();

        // Tiers sit one, two and three fifths of the discount above the opening bid, e.g. 1344,
        // 1408 and 1472 for a discount of 320 over 1280. They are not rebuilt as the bid rises.
        float offer = lastPrice / 5;

        prices.Add(price + offer);
        prices.Add(price + (2 * offer));
        prices.Add(price + (3 * offer));
    }

    void DownToPossibilitys()
    {
        List<float> posibilities = new List<float>();

        for (int i = 0; i < possibilities.Count; i++)
        {
            float posibility = possibilities[i];

            // Tier 0 keeps its chance. Each higher tier loses the fraction 10 / patience, e.g. 10%
            // with patience 100 or about 29% at the floor of 35, and the loss compounds with each
            // refusal.
            if (i != 0)
            {
                float readyPossibility = posibility - (posibility * (10f / patience));
                posibilities.Add(readyPossibility);
            }
            else
            {
                posibilities.Add(posibility);
            }
        }

        possibilities.Clear();

        for (int i = 0; i < posibilities.Count; i++)
        {
            possibilities.Add(posibilities[i]);
        }

        posibilities.Clear();
    }

    void ChangePatienceBarStatus()
    {
        // The bar is shown only with skill 3; without it, currentPatience still drives messages
        // and walking away.
        if(!Managers.SaveManager.Instance.GetGameData().charackterSkills[3])
        {
            return;
        }

        patienceBar.SetActive(true);

        patienceFillImg.DOFillAmount(currentPatience / 100, 0.5f);
        patienceFillImg.DOColor(Color.Lerp(Color.red, Color.green, currentPatience / 100), 0.5f);
    }
}
