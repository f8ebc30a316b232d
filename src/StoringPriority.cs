/// <summary>
/// Order in which storable objects are placed when a storage is filled.
/// </summary>
public enum StoringPriority
{
    First,
    Second,
    Third
}
