/*
 * Fields lists column metadata; Take passes rows to a callback, up to count.
 */
using System.Data.Common;

namespace Evmedex.Data;

public interface IRowIterator : IDisposable
{
    IFieldInfo[] Fields { get; }

    int Take(Action<DbDataReader> reading, int count);

    /// <summary>
    /// The async Take awaits a callback that receives the reader and the token.
    /// </summary>
    Task<int> Take(Func<DbDataReader, CancellationToken, Task> reading, int count, CancellationToken cancellationToken = default);
}
