/*
 * Supplies a minimal custom database provider for the tests. TestProvider hands out a
 * connection-string builder and a modeler, but its Get throws NotSupportedException, so it can be
 * built and queried yet never opens a session. TestModeler turns a column description such as
 * "varchar(20)" into a column type carrying an accessor and a size, and reads and writes table and
 * column symbols by splitting and joining on a dot. TestConnectionStringBuilder checks an
 * IConnectionInfo against its declared parts before formatting it, and parses strings through the
 * base class splitter, keeping unknown keys as properties.
 */
using Evmedex.Data;
using Evmedex.Data.Modelling;

namespace Evmedex.Tests.Data;

/// <summary>
/// The caller's part that a provider hands in: a modeler that knows a few type names and writes
/// symbols as "schema.table".
/// </summary>
internal sealed class TestModeler : IModeler, ISQLSymbolBuilder
{
    private sealed class Named(string name) : INamed { public string Name { get; } = name; }

    /// <summary>
    /// Immutable column type whose values are all fixed at construction; Scale is always null
    /// because the descriptions this modeler parses carry at most one number.
    /// </summary>
    private sealed class ColumnType(string name, DataAccessor accessor, int? size, bool isAutoInc, bool isNullable) : ColumnDataType
    {
        public override string Name { get; } = name;
        public override DataAccessor Accessor { get; } = accessor;
        public override int? Size { get; } = size;
        public override int? Scale => null;
        public override bool IsNullable { get; } = isNullable;
        public override bool IsAutoInc { get; } = isAutoInc;
    }

    public INamed Provider { get; } = new Named("test");

    public AmicableResult<ColumnDataType> ResolveDataType(string description, bool isAutoInc, bool isNullable)
    {
        // For "varchar(20)" the name is "varchar" and the slice runs from index 8 to just before
        // the closing parenthesis, giving "20" and a size of 20; "int" has no parenthesis, so its
        // size stays null. The text between the parentheses must be an integer, or int.Parse
        // throws.
        var name = description.Split('(')[0];
        int? size = description.Contains('(') ? int.Parse(description[(name.Length + 1)..^1]) : null;
        // Only these three names are known; any other name leaves the accessor null, and the
        // method returns a failure instead of a type.
        DataAccessor? accessor = name switch { "int" => DataAccessor.Integer, "varchar" => DataAccessor.String, "timestamp" => DataAccessor.DateTime, _ => null };
        // The full description, size included, becomes the type's Name, not just the bare name.
        return accessor is null
            ? AmicableResult.Failure<ColumnDataType>("unknown type " + description)
            : AmicableResult.From<ColumnDataType>(new ColumnType(description, accessor, size, isAutoInc, isNullable));
    }

    public void BuildScript(DatabaseDefinition database, System.Text.StringBuilder scriptBuilder) => throw new NotSupportedException();

    public DatabaseDefinition GetDatabaseInfo(ISQLSession session, IModellingHandler handler) => throw new NotSupportedException();

    /// <summary>
    /// "s.t" gives schema s and table t, and a dotless symbol gives an empty schema with the whole
    /// symbol as the table. Three or more parts, as in "a.b.c", give a null table and false.
    /// </summary>
    public bool TryResolveTableSymbol(string symbol, out string schema, out string? table)
    {
        var parts = symbol.Split('.');
        (schema, table) = parts.Length == 2 ? (parts[0], parts[1]) : (string.Empty, parts.Length == 1 ? parts[0] : null);
        return table is not null;
    }

    /// <summary>
    /// Always succeeds: two parts give alias and column, and any other count gives a null alias
    /// with the first part as the column, so "a.b.c" yields column "a".
    /// </summary>
    public bool TryResolveColumnSymbol(string symbol, out string? alias, out string? column)
    {
        var parts = symbol.Split('.');
        (alias, column) = parts.Length == 2 ? (parts[0], parts[1]) : (null, parts[0]);
        return true;
    }

    public string BuildTableSymbol(string schema, string table) => schema + "." + table;

    /// <summary>
    /// Reverses TryResolveColumnSymbol: a null alias yields the bare column and any other alias
    /// yields "alias.column".
    /// </summary>
    public string BuildColumnSymbol(string? alias, string column) => alias is null ? column : alias + "." + column;
}

/// <summary>
/// The caller's connection-string format: "host=..;port=..;database=..;user=..;password=..".
/// </summary>
internal sealed class TestConnectionStringBuilder : ConnectionStringBuilderBase, IConnectionStringBuilder
{
    /// <summary>
    /// Host, database, user and password are Required, while port is only Used; each access builds
    /// a new array.
    /// </summary>
    public ConnectionInfoPart[] Parts => [
        new(ConnectionInfoPartLayout.Host, ConnectionInfoPartRedundancy.Required),
        new(ConnectionInfoPartLayout.Port, ConnectionInfoPartRedundancy.Used),
        new(ConnectionInfoPartLayout.Database, ConnectionInfoPartRedundancy.Required),
        new(ConnectionInfoPartLayout.User, ConnectionInfoPartRedundancy.Required),
        new(ConnectionInfoPartLayout.Password, ConnectionInfoPartRedundancy.Required),
    ];

    public string Build(IConnectionInfo info)
    {
        // The base class checks the info against Parts, and on failure the check's exception is
        // thrown instead of a string being returned.
        var check = CheckConnectionInfo(this, info);
        return check.IsSuccess
            ? $"host={info.Host()};port={info.Port()};database={info.Database()};user={info.User()};password={info.Password()}"
            : throw check.Exception!;
    }

    /// <summary>
    /// The base splitter calls back once per key and value pair with the info builder; the port
    /// must be an integer or int.Parse throws, and unlisted keys are kept through SetProperty.
    /// </summary>
    public IConnectionInfo Parse(string connectionString) => SplitConnectionString(connectionString, (b, k, v) =>
    {
        switch (k)
        {
            case "host": b.SetHost(v); break;
            case "port": b.SetPort(int.Parse(v)); break;
            case "database": b.SetDatabase(v); break;
            case "user": b.SetUser(v); break;
            case "password": b.SetPassword(v); break;
            default: b.SetProperty(k, v); break;
        }
    });
}

/// <summary>
/// A caller's own database provider, registered through IProvidersConfigurator.Add; it opens no
/// sessions.
/// </summary>
internal sealed class TestProvider() : SQLSessionBuilderProviderBase("Test", "test provider"), IDbSQLSessionBuilderProvider
{
    /// <summary>
    /// Created once per provider instance and handed out on every access.
    /// </summary>
    public IConnectionStringBuilder ConnectionStringBuilder { get; } = new TestConnectionStringBuilder();

    public IModeler Modeler { get; } = new TestModeler();

    /// <summary>
    /// Any attempt to open a session through this provider throws.
    /// </summary>
    public IDbSQLSessionBuilder Get(string connectionString) => throw new NotSupportedException();
}
