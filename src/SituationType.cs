/// <summary>
/// Item condition, worst to best; StorableObject resets values above 4 to Perfect and the repair
/// tool sets level + 1.
/// </summary>
public enum SituationType
{
    Broken,
    Bad,
    Normal,
    Good,
    Perfect
}
