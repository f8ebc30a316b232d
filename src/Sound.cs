/// <summary>
/// Sound effects played through SoundManager.
/// </summary>
public enum Sound
{
    BidTick,
    AuctionEnd,
    Scan,
    ScanEnd,
    RepairEnd,
    Wlaugh
}
