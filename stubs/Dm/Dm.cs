// A plain stand-in for Dameng's ADO.NET client (namespace Dm), which no registry here serves and whose
// server cannot run here. It holds only the members that Evmedex.Data.Dameng calls, built on
// System.Data.Common, so that the provider's code runs up to the connection: Open says plainly that
// no Dameng server is reachable, and every call that would need the server says the same. It answers
// nothing else.
using System.Collections;
using System.Data;
using System.Data.Common;

namespace Dm;

public sealed class DmConnection : DbConnection
{
    private string _ConnectionString;

    public DmConnection(string connectionString)
    {
        _ConnectionString = connectionString;
    }

    internal static InvalidOperationException NoServer()
        => new("No Dameng server is reachable: Dm is a stand-in for Dameng's client, with no server behind it.");

    private string? Value(string key)
        => new DbConnectionStringBuilder { ConnectionString = _ConnectionString }.TryGetValue(key, out var value) ? value?.ToString() : null;

    [System.Diagnostics.CodeAnalysis.AllowNull]
    public override string ConnectionString
    {
        get => _ConnectionString;
        set => _ConnectionString = value ?? string.Empty;
    }

    public override string Database => Value("database") ?? string.Empty;

    public override string DataSource => Value("server") ?? string.Empty;

    public override string ServerVersion => throw NoServer();

    /// <summary>Never open: no server can be reached.</summary>
    public override ConnectionState State => ConnectionState.Closed;

    public override void Open() => throw NoServer();

    public override void Close() { }

    public override void ChangeDatabase(string databaseName) => throw NoServer();

    public DmTransaction BeginTransaction(IsolationLevel isolationLevel, bool readOnly) => throw NoServer();

    protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => throw NoServer();

    public DmCommand CreateCommand(string commandText) => new() { CommandText = commandText, Connection = this };

    protected override DbCommand CreateDbCommand() => new DmCommand { Connection = this };
}

public sealed class DmTransaction : DbTransaction
{
    private DmTransaction() { }

    public override IsolationLevel IsolationLevel => throw DmConnection.NoServer();

    protected override DbConnection? DbConnection => null;

    public override void Commit() => throw DmConnection.NoServer();

    public override void Rollback() => throw DmConnection.NoServer();
}

public sealed class DmCommand : DbCommand
{
    private readonly DmParameterCollection _Parameters = new();

    [System.Diagnostics.CodeAnalysis.AllowNull]
    public override string CommandText { get; set; } = string.Empty;

    public override int CommandTimeout { get; set; } = 30;

    public override CommandType CommandType { get; set; } = CommandType.Text;

    public override bool DesignTimeVisible { get; set; }

    public override UpdateRowSource UpdatedRowSource { get; set; }

    protected override DbConnection? DbConnection { get; set; }

    protected override DbParameterCollection DbParameterCollection => _Parameters;

    protected override DbTransaction? DbTransaction { get; set; }

    public override void Cancel() { }

    public override int ExecuteNonQuery() => throw DmConnection.NoServer();

    public override object? ExecuteScalar() => throw DmConnection.NoServer();

    public override void Prepare() => throw DmConnection.NoServer();

    protected override DbParameter CreateDbParameter() => new DmParameter();

    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => throw DmConnection.NoServer();
}

public sealed class DmParameter : DbParameter
{
    public DmParameter() { }

    public DmParameter(string parameterName, object? value)
    {
        ParameterName = parameterName;
        Value = value;
    }

    public override DbType DbType { get; set; } = DbType.Object;

    public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;

    public override bool IsNullable { get; set; }

    [System.Diagnostics.CodeAnalysis.AllowNull]
    public override string ParameterName { get; set; } = string.Empty;

    public override int Size { get; set; }

    [System.Diagnostics.CodeAnalysis.AllowNull]
    public override string SourceColumn { get; set; } = string.Empty;

    public override bool SourceColumnNullMapping { get; set; }

    public override object? Value { get; set; }

    public override void ResetDbType() => DbType = DbType.Object;
}

/// <summary>The command's parameters, kept in order and found by name.</summary>
public sealed class DmParameterCollection : DbParameterCollection
{
    private readonly List<DbParameter> _Items = [];

    public override int Count => _Items.Count;

    public override object SyncRoot => ((ICollection)_Items).SyncRoot;

    public override int Add(object value)
    {
        _Items.Add((DbParameter)value);
        return _Items.Count - 1;
    }

    public override void AddRange(Array values)
    {
        foreach (var value in values)
        {
            Add(value);
        }
    }

    public override void Clear() => _Items.Clear();

    public override bool Contains(object value) => _Items.Contains((DbParameter)value);

    public override bool Contains(string value) => IndexOf(value) >= 0;

    public override void CopyTo(Array array, int index) => ((ICollection)_Items).CopyTo(array, index);

    public override IEnumerator GetEnumerator() => _Items.GetEnumerator();

    public override int IndexOf(object value) => _Items.IndexOf((DbParameter)value);

    public override int IndexOf(string parameterName) => _Items.FindIndex(p => p.ParameterName == parameterName);

    public override void Insert(int index, object value) => _Items.Insert(index, (DbParameter)value);

    public override void Remove(object value) => _Items.Remove((DbParameter)value);

    public override void RemoveAt(int index) => _Items.RemoveAt(index);

    public override void RemoveAt(string parameterName) => _Items.RemoveAt(IndexOf(parameterName));

    protected override DbParameter GetParameter(int index) => _Items[index];

    protected override DbParameter GetParameter(string parameterName) => _Items[IndexOf(parameterName)];

    protected override void SetParameter(int index, DbParameter value) => _Items[index] = value;

    protected override void SetParameter(string parameterName, DbParameter value) => _Items[IndexOf(parameterName)] = value;
}

public enum DmBulkCopyOptions
{
    Default = 0,
}

public sealed class DmBulkCopy : IDisposable
{
    /// <summary>
    /// The connection, options and transaction are ignored here, unlike in Dameng's bulk copy,
    /// which writes through them to the server; only WriteToServer reports that no server is
    /// reachable.
    /// </summary>
    public DmBulkCopy(DmConnection? connection, DmBulkCopyOptions options, DmTransaction? transaction) { }

    public string? DestinationTableName { get; set; }

    public void WriteToServer(DataRow[] rows) => throw DmConnection.NoServer();

    public void Dispose() { }
}
