// Stand-in for Unity.Collections.CollectionHelper (Unity.Collections package).
namespace Unity.Collections
{
    public static class CollectionHelper
    {
        /// <summary>Rounds size up to a multiple of alignmentPowerOfTwo.</summary>
        public static int Align(int size, int alignmentPowerOfTwo)
        {
            if (alignmentPowerOfTwo == 0)
            {
                return size;
            }
            return (size + alignmentPowerOfTwo - 1) & ~(alignmentPowerOfTwo - 1);
        }
    }
}
