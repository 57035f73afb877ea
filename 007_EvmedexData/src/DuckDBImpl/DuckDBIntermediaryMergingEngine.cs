/*
 * Merges rows produced by another query. The loader executor calls back once per result row, and
 * IntermediaryBody.ReadRow copies each row into the staging table, which is merged in batches.
 * Close flushes the last partial batch before the total and latest timestamp are returned.
 */
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;

namespace Evmedex.Data.DuckDBImpl;

internal sealed class DuckDBIntermediaryMergingEngine(IExecutor loader, DuckDBField[] fields) : DuckDBMergingEngine
{
    public DuckDBField[] Fields { get; } = fields;
    public IExecutor Loader { get; } = loader;

    protected override DataMergingResult Merge(DuckDBMergingContext context)
    {
        var body = new IntermediaryBody(context);

        this.Loader.Execute(r => body.ReadRow(r));
        body.Close();
        return new(body.Total, body.LastUpdated);
    }
    protected override async Task<DataMergingResult> MergeAsync(DuckDBMergingContext context, CancellationToken cancellationToken = default)
    {
        var body = new IntermediaryBody(context);

        await this.Loader.ExecuteAsync(r => body.ReadRow(r), cancellationToken);
        body.Close();
        return new(body.Total, body.LastUpdated);
    }
}
