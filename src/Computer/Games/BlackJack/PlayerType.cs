namespace Computer.Games.BlackJack
{
    /// <summary>
    /// Dealer is value 0, so a default PlayerType is Dealer.
    /// </summary>
    public enum PlayerType
    {
        Dealer,
        Player
    }
}
