/*
 * Declares merging of a DataMergingSource, sync or async, with optional DataMergingOptions.
 */
namespace Evmedex.Data;

public interface IDataMerger
{
    DataMergingResult Merge(DataMergingSource source, DataMergingOptions? options = null);

    Task<DataMergingResult> MergeAsync(DataMergingSource source, DataMergingOptions? options = null, CancellationToken cancellationToken = default);
}
