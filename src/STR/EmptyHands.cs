/*
 * Declares an Item subtype that adds no members or behavior of its own.
 */
namespace STR
{
    public class EmptyHands : Item
    {
        
    }
}
