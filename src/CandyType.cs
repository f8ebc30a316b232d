/// <summary>
/// Candy game symbols: the plain candies match in groups of 8 or more; the multiplier candies are
/// bombs that never match and add their multiplier at the end of a round.
/// </summary>
public enum CandyType
{
    candyRed,
    candyOrange,
    candyYellow,
    candyGreen,
    candyBlue,
    candyPurple,
    candy5x,
    candy10x,
    candy20x,
    candy50x,
    candy100x
}
