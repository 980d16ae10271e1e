/*
 * Returns the index of the first list element equal to the given value, scanning from the start,
 * or -1 when none matches.
 */
namespace Renrenex.Shared
{
    public static class ReadOnlyListExtentions
    {
        public static int IndexOf<T>(this IReadOnlyList<T> self, T elementToFind)
        {
            int i = 0;
            foreach (T element in self)
            {
                if (Equals(element, elementToFind))
                    return i;
                i++;
            }
            return -1;
        }
    }
}
