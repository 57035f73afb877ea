// Stand-in for KingbaseES's client Kdbndp (see Kdbndp.csproj): a command, handing on to
// NpgsqlCommand; its readers come back as KdbndpDataReader.
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using Npgsql;

namespace Kdbndp;

[DesignerCategory("")]
public sealed class KdbndpCommand : DbCommand
{
    private readonly NpgsqlCommand _Command;
    private KdbndpConnection? _Connection;
    private KdbndpTransaction? _Transaction;

    /// <summary>
    /// The only constructor is internal and wraps an NpgsqlCommand, so unlike Kdbndp's own command,
    /// this one cannot be created with new and no arguments.
    /// </summary>
    internal KdbndpCommand(KdbndpConnection connection, NpgsqlCommand command)
    {
        _Connection = connection;
        _Command = command;
    }

    [AllowNull]
    public override string CommandText
    {
        get => _Command.CommandText;
        set => _Command.CommandText = value;
    }

    public override int CommandTimeout
    {
        get => _Command.CommandTimeout;
        set => _Command.CommandTimeout = value;
    }

    public override CommandType CommandType
    {
        get => _Command.CommandType;
        set => _Command.CommandType = value;
    }

    public override bool DesignTimeVisible
    {
        get => _Command.DesignTimeVisible;
        set => _Command.DesignTimeVisible = value;
    }

    public override UpdateRowSource UpdatedRowSource
    {
        get => _Command.UpdatedRowSource;
        set => _Command.UpdatedRowSource = value;
    }

    protected override DbConnection? DbConnection
    {
        get => _Connection;
        set
        {
            _Connection = (KdbndpConnection?)value;
            _Command.Connection = _Connection?.Inner;
        }
    }

    public new KdbndpTransaction? Transaction
    {
        get => _Transaction;
        set
        {
            _Transaction = value;
            _Command.Transaction = value?.Inner;
        }
    }

    protected override DbTransaction? DbTransaction
    {
        get => Transaction;
        set => Transaction = (KdbndpTransaction?)value;
    }

    /// <summary>
    /// Npgsql's collection, which takes the KdbndpParameter objects (they are NpgsqlParameters).
    /// </summary>
    protected override DbParameterCollection DbParameterCollection => _Command.Parameters;

    protected override DbParameter CreateDbParameter() => new KdbndpParameter();

    public override void Cancel() => _Command.Cancel();
    public override void Prepare() => _Command.Prepare();

    public override int ExecuteNonQuery() => _Command.ExecuteNonQuery();
    public override Task<int> ExecuteNonQueryAsync(CancellationToken cancellationToken) => _Command.ExecuteNonQueryAsync(cancellationToken);
    public override object? ExecuteScalar() => _Command.ExecuteScalar();
    public override Task<object?> ExecuteScalarAsync(CancellationToken cancellationToken) => _Command.ExecuteScalarAsync(cancellationToken);

    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        => new KdbndpDataReader(_Command.ExecuteReader(behavior));

    protected override async Task<DbDataReader> ExecuteDbDataReaderAsync(CommandBehavior behavior, CancellationToken cancellationToken)
        => new KdbndpDataReader(await _Command.ExecuteReaderAsync(behavior, cancellationToken));

    protected override void Dispose(bool disposing)
    {
        if (disposing)
            _Command.Dispose();
        base.Dispose(disposing);
    }
}
