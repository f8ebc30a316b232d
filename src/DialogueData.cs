/*
 * Editor-created asset grouping a speaker's lines by moment in a trade: opening messages, quick
 * and normal acceptance, trade exchanges, a hated offer, and refusals to sell.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "DialogueData", menuName = "Data/Dialogue Data")]
public class DialogueData : ScriptableObject
{
    public List<string> startMessages = new List<string>();
    public List<string> quickAcceptOffer = new List<string>();
    public List<string> acceptOffer = new List<string>();
    public List<TradeMessages> tradeMessages = new List<TradeMessages>();
    public List<string> hateTheOffer = new List<string>();
    public List<string> refuseToSellTexts = new List<string>();
}
