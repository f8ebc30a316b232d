/*
 * Editor-created asset of experience rewards per activity, grouped by Header into storage bids,
 * online sales, yard sales and car trades, with defaults rising with item rarity.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ExpData", menuName = "Data/Exp Data")]
public class ExpData : ScriptableObject
{
    [Header("Storage Bid Winner Exps")]
    public float firstStorageZoneBidWinExp = 5;
    public float secondStorageZoneBidWinExp = 10;
    [Header("Online Seller Exps")]
    public float onlineCommonSellExp = 2;
    public float onlineRareSellExp = 5;
    public float onlineEpicSellExp = 8;
    /// <summary>
    /// Legendary defaults to 8, the same as epic, so a higher legendary reward has to be set on the
    /// asset.
    /// </summary>
    public float onlineLegandarySellExp = 8;
    [Header("Yard Sale Trader Exps")]
    public float yardSaleCommonExp = 2;
    public float yardSaleRareExp = 5;
    public float yardSaleEpicExp = 8;
    public float yardSaleLegandaryExp = 8;
    [Header("Car Trader Exps")]
    public float carBuyExp = 15;
    public float carSellExp = 12;
}
