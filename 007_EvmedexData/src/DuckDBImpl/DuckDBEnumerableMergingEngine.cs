/*
 * Merges an in-memory sequence. IntermediaryBody.BuildRow turns every item into one staging row
 * using the per-field parts, and batches are pushed into the target as they fill. Close then
 * flushes the remainder before the running total and latest update timestamp are returned.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Evmedex.Data.DuckDBImpl;

internal sealed class DuckDBEnumerableMergingEngine<T>(IEnumerable<T> source, DataMergingPart<T>[] parts, DuckDBField[] fields) : DuckDBMergingEngine
{
    public IEnumerable<T> Source { get; } = source;
    public DataMergingPart<T>[] Parts { get; } = parts;
    public DuckDBField[] Fields { get; } = fields;

    private void Load(IntermediaryBody body)
    {
        foreach (var item in Source)
        {
            body.BuildRow(item, Parts);
        }
    }
    /// <summary>
    /// Iterates synchronously despite returning a Task. Cancellation is checked only before each
    /// item, so batches BuildRow has already flushed are not undone, and a canceled task is
    /// returned instead of an exception being thrown.
    /// </summary>
    private Task LoadAsync(IntermediaryBody body, CancellationToken cancellationToken)
    {
        var isCanceled = false;
        foreach (var item in Source)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                isCanceled = true;
                break;
            }
            body.BuildRow(item, Parts);
        }
        if (isCanceled)
            return Task.FromCanceled(cancellationToken);
        return Task.CompletedTask;
    }

    protected override DataMergingResult Merge(DuckDBMergingContext context)
    {
        var body = new IntermediaryBody(context);

        this.Load(body);
        body.Close();

        return new(body.Total, body.LastUpdated);
    }
    protected override async Task<DataMergingResult> MergeAsync(DuckDBMergingContext context, CancellationToken cancellationToken = default)
    {
        var body = new IntermediaryBody(context);

        await this.LoadAsync(body, cancellationToken);
        body.Close();

        return new(body.Total, body.LastUpdated);
    }
}
