/*
 * Merges a DataMergingSource with optional options, either synchronously or as a cancellable Task,
 * and returns a DataMergingResult.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Evmedex.Data;

public interface IDataMerger
{
    DataMergingResult Merge(DataMergingSource source, DataMergingOptions? options = null);
    Task<DataMergingResult> MergeAsync(DataMergingSource source, DataMergingOptions? options = null, CancellationToken cancellationToken = default);
}
