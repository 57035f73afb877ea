/*
 * Holds an open data reader together with a field description for each result column, and lets
 * callers consume rows in batches. The constructor resolves each column's builder from the
 * registry by its CLR type and names it after the column. The Take overloads then read up to a
 * given number of rows and invoke a callback on each.
 */
using System;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;

namespace Evmedex.Data;

internal sealed class RowIterator : IRowIterator
{
    public RowIterator(IFieldInfoRegistry fieldInfoRegistry, DbDataReader reader)
    {
        Reader = reader;
        Fields = new IFieldInfo[reader.FieldCount];
        for (Int32 i = 0; i < reader.FieldCount; i++)
        {
            String name = reader.GetName(i);
            Type type = reader.GetFieldType(i);
            Fields[i] = fieldInfoRegistry.GetFieldInfoBuilder(type).Build(name);
        }
    }

    public DbDataReader Reader { get; }

    public IFieldInfo[] Fields { get; }

    public void Dispose()
    {
        Reader.Dispose();
    }

    /// <summary>
    /// Returns how many rows were read, and a result below count means the reader ran out. A count
    /// of zero or less reads nothing. For example, count 10 over 4 remaining rows calls reading 4
    /// times and returns 4.
    /// </summary>
    public Int32 Take(Action<DbDataReader> reading, Int32 count)
    {
        Int32 read = 0;
        while (read < count)
        {
            Boolean success = Reader.Read();
            if (success)
            {
                reading.Invoke(Reader);
                read++;
            }
            else
            {
                break;
            }
        }

        return read;
    }

    public async Task<Int32> Take(Func<DbDataReader, CancellationToken, Task> reading, Int32 count, CancellationToken cancellationToken = default)
    {
        Int32 read = 0;
        while (read < count)
        {
            Boolean success = await Reader.ReadAsync(cancellationToken);
            if (success)
            {
                await reading.Invoke(Reader, cancellationToken);
                read++;
            }
            else
            {
                break;
            }
        }

        return read;
    }
}
