/// <summary>
/// Item category; only its name is shown, localized.
/// </summary>
public enum ItemType
{
    Furniture,
    Electronics,
    Decoration,
    Tool,
    Vehicle,
    Box,
    Junk
}
