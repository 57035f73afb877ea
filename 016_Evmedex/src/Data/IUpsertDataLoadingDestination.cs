/*
 * Upsert destination: connection, target Table, a ProvisionalTable, PaceSize and writing
 * parameters that each carry an IsKey flag.
 */
namespace Evmedex.Data
{
    public interface IUpsertDataLoadingDestination
    {
        string? Comment { get; }

        string Connection { get; }

        string Table { get; }

        string ProvisionalTable { get; }

        int PaceSize { get; }

        IUpsertWritingParam[] Params { get; }
    }
}
