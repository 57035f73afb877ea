/*
 * Adapts a data reader to the row enumerator interface by handing out one Row instance that is
 * reused for every position. Moving next advances that row, and Index reads its counter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;

namespace Evmedex.Data;

internal sealed class RowEnumerator : IRowEnumerator
{
    private Row? _Row;

    public RowEnumerator(DbDataReader reader)
    {
        Reader = reader;
    }

    public DbDataReader Reader { get; }
    public int Index => Row.Index;
    /// <summary>
    /// The row is created on first access, so reading Index or Current before MoveNext also builds
    /// it.
    /// </summary>
    public Row Row => _Row ??= new Row(this);
    public IRow Current => Row;
    Object IEnumerator.Current => Row;

    public void Dispose()
    {
        if (_Row != null)
        {
            _Row.Dispose();
            _Row = null;
        }
    }

    public async ValueTask DisposeAsync()
    {
        if (_Row != null)
        {
            Row r = _Row;
            // The field is cleared before awaiting, so a repeated dispose finds null and does
            // nothing.
            _Row = null;
            await r.DisposeAsync();
        }
    }

    public Boolean MoveNext()
    {
        return Row.NextRow();
    }

    public ValueTask<Boolean> MoveNextAsync()
    {
        return Row.NextRowAsync(default);
    }

    public void Reset()
    {
        // The reader only moves forward, so restarting is rejected.
        throw new NotSupportedException();
    }
}
