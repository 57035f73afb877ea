/*
 * Forwards OnStart, OnRow and OnEnd to each wrapped reader in array order, so a reader that throws
 * stops the call from reaching the readers after it.
 */
namespace Evmedex.Data;

public sealed class CompositeRowReader : IRowReader
{
    private readonly IRowReader[] _Readers;

    public CompositeRowReader(params IRowReader[] readers)
    {
        _Readers = readers;
    }

    public void OnStart()
    {
        foreach (var r in _Readers)
            r.OnStart();
    }

    public void OnRow(IRow row)
    {
        foreach (var r in _Readers)
            r.OnRow(row);
    }

    public void OnEnd(int rows)
    {
        foreach (var r in _Readers)
            r.OnEnd(rows);
    }
}
