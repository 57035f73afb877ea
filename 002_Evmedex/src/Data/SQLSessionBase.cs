/*
 * Provides literal formatting options and a base class of read helpers. Each helper executes a
 * DbCommand and consumes the result in its own way: per-row callbacks, collected lists, row-reader
 * or row-handler callbacks with a final count, a batched iterator, the first row only, a
 * conditional loop, or a single scalar. Except for the iterator methods, the reader-based helpers
 * tie the reader's lifetime to a using declaration. Derived classes supply the field-info registry
 * that the iterator uses to describe columns.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;

namespace Evmedex.Data;
/// <summary>
/// Immutable holder of a quote character and format strings for timestamps, dates and times; the
/// constructor only stores the values and does not check them.
/// </summary>
public sealed class LiteralStringOptions
{
    // 创建一个默认的字符串格式选项
    public static readonly LiteralStringOptions Default = new LiteralStringOptions('\'', "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd", "HH:mm:ss");

    public LiteralStringOptions(Char quotedChar, String timestampFormatString, String dateOnlyFormatString, String timeOnlyFormatString)
    {
        QuotedChar = quotedChar;
        TimestampFormatString = timestampFormatString;
        DateOnlyFormatString = dateOnlyFormatString;
        TimeOnlyFormatString = timeOnlyFormatString;
    }

    public Char QuotedChar { get; }
    public String TimestampFormatString { get; }
    public String DateOnlyFormatString { get; }
    public String TimeOnlyFormatString { get; }
}
public abstract class SQLSessionBase
{
    /// <summary>
    /// Supplies the field-info builders that ReadRowIterator needs to describe each result column.
    /// </summary>
    protected abstract IFieldInfoRegistry FieldInfoRegistry { get; }
    #region 读取
    /// <summary>
    /// Calls action once per row with the reader positioned on it; the reader is disposed when the
    /// loop ends or throws.
    /// </summary>
    protected void Read(DbCommand command, Action<DbDataReader> action)
    {
        try
        {
            using DbDataReader reader = command.ExecuteReader();
            while (reader.Read())
            {
                action(reader);
            }
        }
        catch
        {
            throw;
        }
    }

    protected async ValueTask ReadAsync(DbCommand command, Action<DbDataReader> action, CancellationToken cancellationToken)
    {
        try
        {
            await using DbDataReader reader = await command.ExecuteReaderAsync(cancellationToken);
            while (await reader.ReadAsync(cancellationToken))
            {
                action.Invoke(reader);
            }
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// Materializes one handler result per row into a list, so an empty result set gives an empty
    /// collection.
    /// </summary>
    protected IReadOnlyCollection<T> Read<T>(DbCommand command, Func<DbDataReader, T> handler)
    {
        try
        {
            List<T> result = new List<T>();
            using DbDataReader reader = command.ExecuteReader();
            while (reader.Read())
            {
                result.Add(handler(reader));
            }

            return result;
        }
        catch
        {
            throw;
        }
    }

    protected async ValueTask<IReadOnlyCollection<T>> ReadAsync<T>(DbCommand command, Func<DbDataReader, T> handler, CancellationToken cancellationToken)
    {
        try
        {
            List<T> result = new List<T>();
            await using DbDataReader reader = await command.ExecuteReaderAsync(cancellationToken);
            while (await reader.ReadAsync(cancellationToken))
            {
                result.Add(handler.Invoke(reader));
            }

            return result;
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// Calls OnStart before the first read, OnRow for each row with the shared Row object, and
    /// OnEnd with the enumerator's Index, which equals the number of rows read. For example, three
    /// rows give OnEnd(3) and no rows give OnEnd(0). The reader is obtained by waiting
    /// synchronously on ExecuteReaderAsync.
    /// </summary>
    protected void Read(DbCommand command, IRowReader rowReader)
    {
        using RowEnumerator enumerator = new RowEnumerator(command.ExecuteReaderAsync().GetAwaiter().GetResult());
        try
        {
            rowReader.OnStart();
            while (enumerator.MoveNext())
            {
                rowReader.OnRow(enumerator.Current);
            }

            rowReader.OnEnd(enumerator.Index);
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// Runs the same sequence as the synchronous overload; no cancellation token reaches the reader
    /// calls here.
    /// </summary>
    protected async ValueTask ReadAsync(DbCommand command, IRowReader rowReader)
    {
        await using RowEnumerator enumerator = new RowEnumerator(await command.ExecuteReaderAsync());
        try
        {
            rowReader.OnStart();
            while (await enumerator.MoveNextAsync())
            {
                rowReader.OnRow(enumerator.Current);
            }

            rowReader.OnEnd(enumerator.Index);
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// Ready gets the reader before any row is read, so the handler reads columns itself during
    /// OnRow. OnEnd receives the count kept by this loop.
    /// </summary>
    protected void Read(DbCommand command, IDataRowHandler handler)
    {
        using DbDataReader reader = command.ExecuteReaderAsync().GetAwaiter().GetResult();
        try
        {
            handler.Ready(reader);
            Int32 rows = 0;
            while (reader.Read())
            {
                handler.OnRow();
                rows++;
            }

            handler.OnEnd(rows);
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// The reader is obtained by waiting synchronously on ExecuteReaderAsync; only the row reads
    /// use the token.
    /// </summary>
    protected async ValueTask ReadAsync(DbCommand command, IDataRowHandler handler, CancellationToken cancellationToken)
    {
        await using DbDataReader reader = command.ExecuteReaderAsync().GetAwaiter().GetResult();
        try
        {
            handler.Ready(reader);
            Int32 rows = 0;
            while (await reader.ReadAsync(cancellationToken))
            {
                handler.OnRow();
                rows++;
            }

            handler.OnEnd(rows);
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// Returns the iterator with the reader still open; the caller owns it and must dispose it to
    /// release the reader.
    /// </summary>
    protected IRowIterator ReadRowIterator(DbCommand command)
    {
        DbDataReader reader = command.ExecuteReaderAsync().GetAwaiter().GetResult();
        return new RowIterator(FieldInfoRegistry, reader);
    }

    /// <summary>
    /// Does all its work synchronously and wraps the iterator in a completed task.
    /// </summary>
    protected Task<IRowIterator> ReadRowIteratorAsync(DbCommand command)
    {
        DbDataReader reader = command.ExecuteReaderAsync().GetAwaiter().GetResult();
        return Task.FromResult<IRowIterator>(new RowIterator(FieldInfoRegistry, reader));
    }

    /// <summary>
    /// Invokes handler only on the first row and returns at once. For no rows it returns default,
    /// which for a value type such as int is 0 and cannot be told apart from a real 0.
    /// </summary>
    protected T? ReadFirst<T>(DbCommand command, Func<DbDataReader, T> handler)
    {
        try
        {
            using DbDataReader reader = command.ExecuteReaderAsync().GetAwaiter().GetResult();
            while (reader.Read())
            {
                return handler(reader);
            }

            return default;
        }
        catch
        {
            throw;
        }
    }

    protected async ValueTask<T?> ReadFirstAsync<T>(DbCommand command, Func<DbDataReader, T> handler, CancellationToken cancellationToken)
    {
        try
        {
            await using DbDataReader reader = await command.ExecuteReaderAsync(cancellationToken);
            while (await reader.ReadAsync(cancellationToken))
            {
                return handler.Invoke(reader);
            }

            return default;
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// Stops reading as soon as action returns false, and the remaining rows are left unread when
    /// the reader is disposed.
    /// </summary>
    protected void ReadWhile(DbCommand command, Func<DbDataReader, Boolean> action)
    {
        try
        {
            using DbDataReader reader = command.ExecuteReader();
            while (reader.Read())
            {
                if (!action.Invoke(reader))
                {
                    break;
                }
            }
        }
        catch
        {
            throw;
        }
    }

    protected async ValueTask ReadWhileAsync(DbCommand command, Func<DbDataReader, Boolean> action, CancellationToken cancellationToken)
    {
        try
        {
            await using DbDataReader reader = await command.ExecuteReaderAsync(cancellationToken);
            while (await reader.ReadAsync(cancellationToken))
            {
                if (!action.Invoke(reader))
                {
                    break;
                }
            }
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// Both null and DBNull map to default. Any other value is unboxed directly, so T must match
    /// the provider's returned type exactly; for example, a boxed Int64 read as
    /// ReadScalar&lt;Int32&gt; throws InvalidCastException.
    /// </summary>
    protected T? ReadScalar<T>(DbCommand command)
    {
        try
        {
            Object? temp = command.ExecuteScalar();
            if (temp is not null and not DBNull)
            {
                return (T)temp;
            }

            return default;
        }
        catch
        {
            throw;
        }
    }

    protected async ValueTask<T?> ReadScalarAsync<T>(DbCommand command, CancellationToken cancellationToken)
    {
        try
        {
            Object? result = await command.ExecuteScalarAsync(cancellationToken);
            if (result is not null and not DBNull)
            {
                return (T)result;
            }

            return default;
        }
        catch
        {
            throw;
        }
    }
    #endregion
}
