/*
 * Adapts the IDataMerger interface to the DuckDB merging engine. Each call, sync or async, builds
 * a fresh DuckDBMergingContext from the stored session, target table and update-timestamp column
 * plus that call's options, then passes it with the source to DuckDBMergingEngine.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Evmedex.Data.DuckDBImpl;

internal sealed class DuckDBDataMerger(DuckDBSQLSession session, string table, string updateTimestampColumnName) : IDataMerger
{
    private readonly DuckDBSQLSession _Session = session;
    private readonly string _TargetTable = table;
    private readonly string _UpdateTimestampColumnName = updateTimestampColumnName;

    public DataMergingResult Merge(DataMergingSource source, DataMergingOptions? options = null)
    {
        // A new context per call keeps one call's options from affecting the next merge.
        var context = new DuckDBMergingContext(_Session, _TargetTable, _UpdateTimestampColumnName, options);
        return DuckDBMergingEngine.Merge(context, source);
    }
    public Task<DataMergingResult> MergeAsync(DataMergingSource source, DataMergingOptions? options = null, CancellationToken cancellationToken = default)
    {
        var context = new DuckDBMergingContext(_Session, _TargetTable, _UpdateTimestampColumnName, options);
        return DuckDBMergingEngine.MergeAsync(context, source, cancellationToken);
    }
}
