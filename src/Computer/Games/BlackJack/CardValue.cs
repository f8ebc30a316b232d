namespace Computer.Games.BlackJack
{
    /// <summary>
    /// Ace is 1 and Two to King are 2 to 13; Hand.GetHandValue maps each value to its points.
    /// </summary>
    public enum CardValue
    {
        None = 0,
        Ace = 1,
        Two = 2,
        Three = 3,
        Four = 4,
        Five = 5,
        Six = 6,
        Seven = 7,
        Eight = 8,
        Nine = 9,
        Ten = 10,
        Jack = 11,
        Queen = 12,
        King = 13
    }
}
