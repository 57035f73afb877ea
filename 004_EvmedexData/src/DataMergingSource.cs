namespace Evmedex.Data;

/// <summary>
/// 表示一个参与数据合并的数据来源
/// </summary>
public abstract class DataMergingSource
{
    /// <summary>
    /// The protected constructor means a DataMergingSource can only be created through a derived
    /// type.
    /// </summary>
    protected DataMergingSource()
    {
    }
}
