namespace SOLLENO
{
    /// <summary>
    /// Adds no members of its own over Item.
    /// </summary>
    public class EmptyHands : Item
    {
        
    }
}
