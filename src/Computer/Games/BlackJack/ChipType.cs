namespace Computer.Games.BlackJack
{
    /// <summary>
    /// The scene builds one chip button per value, in this order.
    /// </summary>
    public enum ChipType
    {
        One,
        Five,
        Ten,
        Twenty,
        Fifty,
        Hundred,
        FiveHundred
    }
}
