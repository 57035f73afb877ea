/*
 * Maps each item to a result column through the selector; the method is lazy, so columns are added
 * only as the returned sequence is enumerated.
 */
namespace Evmedex.Data;

/// <summary>
/// <see cref="Select"/> 的扩展方法
/// </summary>
public static class SelectExtensions
{
    public static IEnumerable<SelectResult> AddColumns<TS>(this Select select, IEnumerable<TS> sources, Func<Select, TS, SelectResult> selector)
    {
        foreach (var source in sources)
        {
            yield return selector(select, source);
        }
    }
}
