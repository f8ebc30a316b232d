/// <summary>
/// Where an item is; EditePageController casts 0 to 2 to the first three values. InStorage is
/// at home, Stored is at home and on sale on the website (locked in place).
/// </summary>
public enum ItemState
{
    InStorage,
    FarFromGarrage,
    InContainer,
    Stored,
    FOR_SALE,
    USED
}
