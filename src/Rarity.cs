/// <summary>
/// Item and storage rarity; the value is also used as a list index (price multipliers, yard sale
/// price scales) and compared with the scanner level.
/// </summary>
public enum Rarity
{
    Common,
    Rare,
    Epic,
    Legendary
}
