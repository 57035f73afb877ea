/*
 * Holds immutable settings for a data merge: batch step size, whether to commit, and whether to
 * use memory, with defaults 8000, true and true.
 */
namespace Evmedex.Data;

/// <summary>
/// 表示数据合并操作的配置选项
/// </summary>
public sealed class DataMergingOptions
{
    public static readonly DataMergingOptions Default = new();

    public DataMergingOptions(int stepSize = 8000, bool wouldCommit = true, bool useMemory = true)
    {
        StepSize = stepSize;
        WouldCommit = wouldCommit;
        UseMemory = useMemory;
    }

    public int StepSize { get; }
    public bool WouldCommit { get; }
    public bool UseMemory { get; }
}
