/*
 * Settings for a bulk-copy destination: connection, Table, PaceSize and per-column table writing
 * parameters.
 */
namespace Evmedex.Data
{
    public interface IBulkCopyDataLoadingDestination
    {
        string? Comment { get; }

        string Connection { get; }

        string Table { get; }

        int PaceSize { get; }

        ITableWritingParam[] Params { get; }
    }
}
