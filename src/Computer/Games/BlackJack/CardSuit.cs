namespace Computer.Games.BlackJack
{
    /// <summary>
    /// None is value 0, so a default CardSuit is None.
    /// </summary>
    public enum CardSuit
    {
        None,
        Clubs,
        Diamonds,
        Hearts,
        Spades
    }
}
