/*
 * Adds a linear index lookup to read-only lists, which lack IndexOf; it returns the first match's
 * position or -1.
 */
namespace BelvoTec.Studio.Models;

internal static class CollectionHelpers
{
    public static int PositionOf<T>(this IReadOnlyList<T> items, T value)
    {
        for (var i = 0; i < items.Count; i++)
        {
            if (EqualityComparer<T>.Default.Equals(items[i], value))
            {
                return i;
            }
        }

        return -1;
    }
}
