/// <summary>
/// Where an item is; EditePageController casts 0 to 2 to the first three values.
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
