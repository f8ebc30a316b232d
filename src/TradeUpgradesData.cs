using UnityEngine;

[CreateAssetMenu(fileName = "TradeUpgradesData", menuName = "Data/Trade Upgrades Data")]
public class TradeUpgradesData : ScriptableObject
{
    /// <summary>
    /// The customer rate upgrades are seconds taken off a customer's wait while their trade
    /// skill is owned.
    /// </summary>
    public float firstCustomerRateUpgrade = 1;
    public float secondCustomerRateUpgrade = 1;
    public float thirdCustomerRateUpgrade = 1;
    public float expProfitForItemSell = 1f;
}
