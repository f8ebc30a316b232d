/// <summary>
/// Languages offered in the settings dropdown, in dropdown order; each name is a localization
/// sheet column.
/// </summary>
public enum Languages
{
    English,
    Turkish,
    German,
    Chinese,
    French,
    Russian,
    Japanese,
    Korean
}
