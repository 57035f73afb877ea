/*
 * Immutable outcome of a data merge: the row count and an optional last-updated time, which stays
 * null when not given.
 */
namespace Evmedex.Data;

/// <summary>
/// 描述一次数据合并操作的执行结果
/// </summary>
public sealed class DataMergingResult
{
    public DataMergingResult(int rows, DateTime? lastUpdated = null)
    {
        Rows = rows;
        LastUpdated = lastUpdated;
    }

    public int Rows { get; }

    public DateTime? LastUpdated { get; }
}
