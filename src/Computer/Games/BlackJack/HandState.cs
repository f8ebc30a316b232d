namespace Computer.Games.BlackJack
{
    /// <summary>
    /// A hand steps through the card counts as cards are added, then ends in one of the results.
    /// </summary>
    public enum HandState
    {
        None,
        CardCount0,
        CardCount1,
        CardCount2,
        CardCountMoreThan2,
        Stand,
        Bust,
        Win,
        Push,
        Lose
    }
}
