/*
 * Destination settings for a task: table, optional PrimaryKey, Distributed and Orientation
 * strings, an AppendOnly flag, index definitions and columns.
 */
namespace Evmedex.ETL
{
    public interface IDataLoadTaskDestination
    {
        string Table { get; }

        string? Comment { get; }

        string? PrimaryKey { get; }

        string? Distributed { get; }

        bool AppendOnly { get; }

        string? Orientation { get; }

        IDataLoadDestinationIndexCollection Indices { get; }

        IDataLoadDesinationColumnCollection Columns { get; }
    }
}
