// Stand-in for KingbaseES's client Kdbndp (see Kdbndp.csproj): the connection, handing on to
// NpgsqlConnection.
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using Npgsql;

namespace Kdbndp;

public sealed class KdbndpConnection : DbConnection
{
    /// <summary>
    /// KingbaseES's port, taken when the connection string names none.
    /// </summary>
    private const int DefaultPort = 54321;

    private readonly NpgsqlConnection _Connection;

    public KdbndpConnection(string connectionString)
    {
        _Connection = new NpgsqlConnection(ToNpgsql(connectionString));
    }

    internal NpgsqlConnection Inner => _Connection;

    /// <summary>
    /// Keys pass on as they are; a port written after a comma in the host (host=db,54322), as the
    /// provider writes it, becomes Npgsql's Port.
    /// </summary>
    private static string ToNpgsql(string? connectionString)
    {
        DbConnectionStringBuilder source = new() { ConnectionString = connectionString };
        NpgsqlConnectionStringBuilder target = new() { Port = DefaultPort };
        foreach (string key in source.Keys)
            target[key] = source[key];

        string? host = target.Host;
        int comma = host?.IndexOf(',') ?? -1;
        if (comma >= 0)
        {
            target.Host = host![..comma];
            target.Port = int.Parse(host[(comma + 1)..]);
        }
        return target.ConnectionString;
    }

    [AllowNull]
    public override string ConnectionString
    {
        get => _Connection.ConnectionString;
        set => _Connection.ConnectionString = ToNpgsql(value);
    }

    public override string Database => _Connection.Database;
    public override string DataSource => _Connection.DataSource;
    public override string ServerVersion => _Connection.ServerVersion;
    public override ConnectionState State => _Connection.State;

    public override void Open() => _Connection.Open();
    public override Task OpenAsync(CancellationToken cancellationToken) => _Connection.OpenAsync(cancellationToken);
    public override void Close() => _Connection.Close();
    public override void ChangeDatabase(string databaseName) => _Connection.ChangeDatabase(databaseName);

    public new KdbndpCommand CreateCommand() => new(this, _Connection.CreateCommand());
    protected override DbCommand CreateDbCommand() => CreateCommand();

    public new KdbndpTransaction BeginTransaction() => new(this, _Connection.BeginTransaction());
    protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => new KdbndpTransaction(this, _Connection.BeginTransaction(isolationLevel));

    public new ValueTask<KdbndpTransaction> BeginTransactionAsync(CancellationToken cancellationToken = default)
        => BeginTransactionAsync(IsolationLevel.Unspecified, cancellationToken);

    public new async ValueTask<KdbndpTransaction> BeginTransactionAsync(IsolationLevel isolationLevel, CancellationToken cancellationToken = default)
        => new(this, await _Connection.BeginTransactionAsync(isolationLevel, cancellationToken));

    protected override async ValueTask<DbTransaction> BeginDbTransactionAsync(IsolationLevel isolationLevel, CancellationToken cancellationToken)
        => await BeginTransactionAsync(isolationLevel, cancellationToken);

    protected override void Dispose(bool disposing)
    {
        if (disposing)
            _Connection.Dispose();
        base.Dispose(disposing);
    }
}
