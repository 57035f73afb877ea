/*
 * Base for the tables and views of a schema model, holding their identity, names, optional
 * comment, columns and free-form properties; derived types supply these values through the
 * protected constructor.
 */
using System.Collections.Specialized;

namespace Evmedex.Data.Modelling;

public abstract class TableOrViewDefinition
{
    protected TableOrViewDefinition(SchemaDefinition schema, string id, string name, string symbol, string? comment)
    {
        Schema       = schema;
        Id           = id;
        Name         = name;
        Symbol       = symbol ?? NamingPolicy.PascalCase.Rename(name);
        Comment      = comment;
        // The column collection is built with a reference to this table or view.
        Columns      = new ColumnDefinitionCollection(this);
        // Property names are matched without regard to case, so names that differ only in case
        // reach the same entry.
        Properties   = new NameValueCollection(StringComparer.OrdinalIgnoreCase);
    }

    public SchemaDefinition           Schema     { get; }
    public string                     Id         { get; }
    public string                     Name       { get; }
    public string                     Symbol     { get; }
    public string?                    Comment    { get; internal set; }
    public ColumnDefinitionCollection Columns    { get; }
    public NameValueCollection        Properties { get; }
}
