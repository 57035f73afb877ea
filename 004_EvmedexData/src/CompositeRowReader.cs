/*
 * Fans row-reading callbacks out to a fixed array of readers: each OnStart, OnRow and OnEnd call
 * is passed, in array order, to every reader given to the constructor, with the same argument.
 */
namespace Evmedex.Data;

/// <summary>
/// 行读取委托包装
/// </summary>
public sealed class CompositeRowReader : IRowReader
{
    private readonly IRowReader[] _Readers;

    public CompositeRowReader(params IRowReader[] readers)
    {
        _Readers = readers;
    }

    public void OnStart()
    {
        foreach (IRowReader rowReader in _Readers) {
            rowReader.OnStart();
        }
    }

    public void OnRow(IRow row)
    {
        foreach (IRowReader rowReader in _Readers) {
            rowReader.OnRow(row);
        }
    }

    public void OnEnd(int rows)
    {
        foreach (IRowReader rowReader in _Readers) {
            rowReader.OnEnd(rows);
        }
    }
}
