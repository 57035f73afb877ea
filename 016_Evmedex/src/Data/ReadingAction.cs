/*
 * Copies one column of the current reader row into an executor as a parameter. Each OnReader call
 * adds exactly one parameter: a NULL one when the column is nullable and holds DBNull, otherwise
 * the value read by the column's DataType accessor.
 */
using Evmedex.Data.Modelling;
using System;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;

namespace Evmedex.Data;

/// <summary>
/// 从数据读取器中读取内容的操作集。
/// </summary>
sealed class ReadingAction
{
    public ReadingAction(int index, DataType dataType, bool notNull)
    {
        Index = index;
        DataType = dataType;
        NotNull = notNull;
    }

    /// <summary>
    /// 索引。
    /// </summary>
    public int Index { get; }

    /// <summary>
    /// 数据类型。
    /// </summary>
    public DataType DataType { get; }

    /// <summary>
    /// 非空的。
    /// </summary>
    public bool NotNull { get; }

    /// <summary>
    /// 本操作集的执行。
    /// </summary>
    public void OnReader(IExecutor executor, DbDataReader reader)
    {
        // Columns marked not-null skip the IsDBNull check, so the accessor reads the column even
        // when it holds NULL.
        if (NotNull)
        {
            executor.AddParameter(DataType.Accessor.Read(reader, Index));
        }
        else
        {
            if (reader.IsDBNull(Index))
            {
                executor.AddNullParameter();
            }
            else
            {
                executor.AddParameter(DataType.Accessor.Read(reader, Index));
            }
        }
    }
}
