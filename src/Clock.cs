/// <summary>
/// In-game time of day, written by LightingManager.
/// </summary>
public static class Clock
{
    /// <summary>
    /// Hour of the day, 0 to 24.
    /// </summary>
    public static float time;
    public static string currentTime;
}
