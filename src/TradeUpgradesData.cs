using UnityEngine;

[CreateAssetMenu(fileName = "TradeUpgradesData", menuName = "Data/Trade Upgrades Data")]
public class TradeUpgradesData : ScriptableObject
{
    /// <summary>
    /// The defaults are 1, which suggests multipliers, though nothing here applies them.
    /// </summary>
    public float firstCustomerRateUpgrade = 1;
    public float secondCustomerRateUpgrade = 1;
    public float thirdCustomerRateUpgrade = 1;
    public float expProfitForItemSell = 1f;
}
