/*
 * Immutable settings for a data merge: a step size and two flags, fixed at construction.
 */
using System;

namespace Evmedex.Data
{
    /// <summary>
    /// 数据合并选项。
    /// </summary>
    public sealed class DataMergingOptions
    {
        /// <summary>
        /// Shared default equal to the constructor defaults: 8000, true, true.
        /// </summary>
        public static readonly DataMergingOptions Default = new DataMergingOptions(8000, true, true);

        public DataMergingOptions(Int32 stepSize = 8000, Boolean wouldCommit = true, Boolean useMemory = true)
        {
            StepSize = stepSize;
            WouldCommit = wouldCommit;
            UseMemory = useMemory;
        }

        public Int32 StepSize { get; }

        public Boolean WouldCommit { get; }

        public Boolean UseMemory { get; }
    }
}
