/*
 * Bundles what one merge call needs, derived once up front: the session and its connection, the
 * raw and parsed table name, the field list for that table and timestamp column, and the options.
 * Connection is null when the session's connection is not a DuckDBConnection. Null options fall
 * back to DataMergingOptions.Default.
 */
using DuckDB.NET.Data;

namespace Evmedex.Data.DuckDBImpl;

internal sealed class DuckDBMergingContext
{
    public DuckDBMergingContext(DuckDBSQLSession session, string tableName, string updateTimestampColumnName, DataMergingOptions? options = null)
    {
        this.Session = session;
        this.Connection = session.Connection as DuckDBConnection;
        this.TableName = tableName;
        this.TargetTable = DuckDBTableToken.Parse(tableName);
        this.UpdateTimestampColumnName = updateTimestampColumnName;
        this.Fields = DuckDBField.GetFields(session, tableName, updateTimestampColumnName);
        this.Options = options ?? DataMergingOptions.Default;
    }

    public DuckDBSQLSession Session { get; }
    public DuckDBConnection? Connection { get; }
    public string TableName { get; }
    public string UpdateTimestampColumnName { get; }
    public DuckDBTableToken TargetTable { get; }
    public DuckDBField[] Fields { get; }
    public DataMergingOptions Options { get; }
}
