/*
 * Declares an empty Bid class in Storage, with no fields or methods.
 */
namespace Storage
{
    public class Bid
    {
    }
}
