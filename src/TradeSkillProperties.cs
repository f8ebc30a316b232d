/// <summary>
/// Indices into GameData.tradeSkills.
/// </summary>
public enum TradeSkillProperties
{
    QuickBuy = 4
}
