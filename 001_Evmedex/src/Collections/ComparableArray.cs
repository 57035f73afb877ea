/*
 * Holds a sorted copy of the given elements, so arrays compare as multisets: length decides first,
 * then elements pairwise in sorted order.
 */
namespace Evmedex.Collections;

public static class ComparableArray
{
    public static ComparableArray<T> Create<T>(params T[] elements) where T : IComparable<T> => new(elements);

}

public sealed class ComparableArray<T> : IComparable<ComparableArray<T>> where T : IComparable<T>
{
    private readonly T[] _Elements;
    public ComparableArray(params T[] elements)
    {
        _Elements = new T[elements.Length];
        Array.Copy(elements, _Elements, elements.Length);
        // Sorting makes input order irrelevant, so (3, 1) and (1, 3) compare equal.
        Array.Sort(_Elements);
    }

    public T[] Elements => _Elements;

    public int CompareTo(ComparableArray<T>? other)
    {
        if (other == null)
            return 1;
        // Length is compared first, so [9] sorts before [1, 2] whatever the values.
        var k = _Elements.Length.CompareTo(other._Elements.Length);
        if (k == 0)
            for (var i = 0; i < _Elements.Length; i++)
            {
                k = _Elements[i].CompareTo(other._Elements[i]);
                if (k != 0)
                    break;
            }

        return k;
    }
}
