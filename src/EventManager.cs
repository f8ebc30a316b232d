using System;

/// <summary>
/// Game-wide events.
/// </summary>
public static class EventManager
{
    /// <summary>
    /// Raised when the player uses the computer.
    /// </summary>
    public static Action useComputer;
}
