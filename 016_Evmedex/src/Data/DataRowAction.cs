using Evmedex.Data.Modelling;
using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;

namespace Evmedex.Data;

/// <summary>
/// 从DbDataReader读取内容到DataRow的操作集。
/// </summary>
sealed class DataRowAction
{
    /// <summary>
    /// Copies one reader column into a cell of a DataRow.
    /// </summary>
    public DataRowAction(int index, DataType dataType, bool notNull, int readerIndex)
    {
        Index = index;
        DataType = dataType;
        NotNull = notNull;
        ReaderIndex = readerIndex;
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
    /// 读取器的索引。
    /// </summary>
    public int ReaderIndex { get; }

    /// <summary>
    /// 本操作集的执行。
    /// </summary>
    public void OnDataRow(DataRow row, DbDataReader reader)
    {
        // A not-null column is read without a null check.
        if (NotNull)
        {
            row[Index] = DataType.Accessor.Read(reader, ReaderIndex);
        }
        else
        {
            // On null the cell is not assigned, so it keeps whatever value it already held.
            if (!reader.IsDBNull(ReaderIndex))
            {
                row[Index] = DataType.Accessor.Read(reader, ReaderIndex);
            }
        }
    }
}
