/// <summary>
/// Storage area; BidListPageController casts its area id to this, so area ids 1 to 4 are the zones.
/// </summary>
public enum StorageZone
{
    None,
    First,
    Second,
    Third,
    Fourth
}
