/*
 * Holds the fixed metadata of one column, linked to the table or view it belongs to; every value
 * is set once in the constructor except Comment.
 */
namespace Evmedex.Data.Modelling;

public sealed class ColumnDefinition
{
    public ColumnDefinition(TableOrViewDefinition table, int index, string id, string name, string symbol, ColumnDataType dataType, string? @default, string? comment = null)
    {
        Table    = table;
        Index    = index;
        Id       = id;
        Name     = name;
        // A null symbol falls back to the name as renamed by NamingPolicy.PascalCase.
        Symbol   = symbol ?? NamingPolicy.PascalCase.Rename(name);
        DataType = dataType;
        Default  = @default;
        Comment  = comment;
    }

    public TableOrViewDefinition Table    { get; }
    public int                   Index    { get; }
    public string                Id       { get; }
    public string                Name     { get; }
    public string                Symbol   { get; }
    public ColumnDataType        DataType { get; }
    public string?               Default  { get; }
    /// <summary>
    /// Comment is the only value that can change after construction, and only from inside this
    /// assembly.
    /// </summary>
    public string?               Comment  { get; internal set; }
}
