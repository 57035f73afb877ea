/*
 * Exposes field metadata and a Take method, synchronous or async, that takes a row count and
 * returns an int; the iterator is disposable.
 */
using System;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;

namespace Evmedex.Data;

public interface IRowIterator : IDisposable
{
    IFieldInfo[] Fields { get;  }

    int Take(System.Action<DbDataReader> reading, int count);
    Task<int> Take(System.Func<DbDataReader, CancellationToken, Task> reading, int count, CancellationToken cancellationToken = default);
}
