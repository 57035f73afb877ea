/*
 * One destination column: source kind and optional source, target name, type name, NotNull flag,
 * optional Transformer and an optional comment.
 */
namespace Evmedex.ETL
{
    public interface IDataLoadDesinationColumn
    {
        ColumnSourceKind SourceKind { get; }

        string? Source { get; }

        string Destination { get; }

        string Type { get; }

        bool NotNull { get; }

        string? Transformer { get; }

        string? Comment { get; }
    }
}
