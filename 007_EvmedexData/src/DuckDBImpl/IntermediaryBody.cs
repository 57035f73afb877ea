/*
 * Stages rows in a scratch table and merges them into the real table in batches. The constructor
 * creates the scratch table, either a session TEMP table or a regular table, and prepares the
 * merge and clear statements. ReadRow or BuildRow append one row each; every StepSize rows the
 * batch is upserted into the target, optionally committed, and cleared. Close must come last to
 * merge the partial batch and drop a regular scratch table.
 */
using DuckDB.NET.Data;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;

namespace Evmedex.Data.DuckDBImpl;

internal sealed class IntermediaryBody
{
    public IntermediaryBody(DuckDBMergingContext context)
    {
        this.Context = context;
        this.Session = context.Session;
        // A missing schema defaults to main, so RealTable always carries a schema.
        this.RealTable = new(context.TargetTable.Catalog, context.TargetTable.Schema ?? "main", context.TargetTable.Name);
        this.UseMemory = context.Options.UseMemory;
        this.StepSize = context.Options.StepSize;
        this.WouldCommit = context.Options.WouldCommit;
        this.Fields = context.Fields;

        // For a target named orders the scratch table is orders_tmp.
        var tempName = this.RealTable.Name + "_tmp";
        if (UseMemory)
        {
            var createMemorySql = BuildCreateMemoryTableSQL(tempName);
            context.Session.NewExecutor(createMemorySql).Execute();
            // The TEMP table was created unqualified, so its catalog and schema are looked up in
            // duckdb_tables(); First throws if no temporary table of that name is found.
            var tables = context.Session.NewExecutor(
                    """

                    SELECT database_name, schema_name, table_name
                    FROM duckdb_tables()
                    WHERE table_name = {0} AND temporary;
                    """)
                .AddParameter(tempName)
                .Read(static r => new DuckDBTableToken(r.GetString(0), r.GetString(1), r.GetString(2)));
            this.IntermediaryTable = tables.First();
        }
        else
        {
            // The scratch token is derived from the real one via Change; this table is dropped
            // again in Close.
            this.IntermediaryTable = RealTable.Change(tempName);
            var createTempSql = BuildCreateTempTableSQL(this.IntermediaryTable.TableName, tempName);
            context.Session.NewExecutor(createTempSql).Execute();
        }

        this.MergeSQL = this.BuildMergeSQL();
        this.ClearSQL = this.BuildClearSQL();
    }

    public DuckDBMergingContext Context { get; }
    public DuckDBSQLSession Session { get; }
    public DuckDBTableToken IntermediaryTable { get; }
    public DuckDBTableToken RealTable { get; }
    public bool UseMemory { get; }
    public int StepSize { get; }
    public bool WouldCommit { get; }
    public DuckDBField[] Fields { get; }
    public string MergeSQL { get; }
    public string ClearSQL { get; }
    public int Rows { get; private set; }
    public int Total { get; private set; }
    public DateTime? LastUpdated { get; private set; }
    public DuckDBAppender? Appender { get; private set; }

    /// <summary>
    /// Key fields, in IndexOfKey order, form a primary key, so duplicate keys within one batch are
    /// rejected before the merge. With tempName orders_tmp the constraint is named
    /// orders_tmp_tmp_pk.
    /// </summary>
    private string BuildCreateMemoryTableSQL(string tempName)
    {
        var builder = new StringBuilder("CREATE OR REPLACE TEMP TABLE ");
        builder.Append(tempName).Append(" (");
        var pks = new List<DuckDBField>();
        for (int i = 0; i < Fields.Length; i++)
        {
            var field = Fields[i];
            if (i > 0)
                builder.AppendLine(", ");
            builder.Append('\t').Append(field.Name).Append(' ').Append(field.DataTypeName);
            if (field.IndexOfKey >= 0)
                pks.Add(field);
        }
        if (pks.Count > 0)
        {
            builder.AppendLine(", ");
            builder.Append("\tCONSTRAINT ").Append(tempName).Append("_tmp_pk PRIMARY KEY (")
                .Append(string.Join(", ", pks.OrderBy(static f => f.IndexOfKey).Select(static f => f.FieldName)))
                .Append(')');
        }
        builder.AppendLine().Append(");");
        return builder.ToString();
    }
    /// <summary>
    /// Same columns and key as the TEMP variant, but a regular table created under
    /// IntermediaryTable's full name.
    /// </summary>
    private string BuildCreateTempTableSQL(string fullName, string tempName)
    {
        var builder = new StringBuilder("CREATE OR REPLACE TABLE ");
        builder.Append(fullName).Append(" (");
        var pks = new List<DuckDBField>();
        for (int i = 0; i < Fields.Length; i++)
        {
            var field = Fields[i];
            if (i > 0)
                builder.AppendLine(", ");
            builder.Append('\t').Append(field.Name).Append(' ').Append(field.DataTypeName);
            if (field.IndexOfKey >= 0)
                pks.Add(field);
        }
        if (pks.Count > 0)
        {
            builder.AppendLine(", ");
            builder.Append("\tCONSTRAINT ").Append(tempName).Append("_tmp_pk PRIMARY KEY (")
                .Append(string.Join(", ", pks.OrderBy(static f => f.IndexOfKey).Select(static f => f.FieldName)))
                .Append(')');
        }
        builder.AppendLine().Append(");");
        return builder.ToString();
    }
    /// <summary>
    /// Target columns are listed by Name and staging columns are selected by FieldName, in the same
    /// order. For example, key id and non-key name yield ON CONFLICT DO UPDATE SET name =
    /// EXCLUDED.name.
    /// </summary>
    private string BuildMergeSQL()
    {
        var builder = new StringBuilder("INSERT INTO ");
        builder.Append(RealTable.TableName)
            .Append(" (").Append(string.Join(", ", Fields.Select(static f => f.Name))).Append(')').AppendLine()
            .Append("SELECT ").Append(string.Join(", ", Fields.Select(static f => f.FieldName))).Append(" FROM ").Append(IntermediaryTable.TableName);
        // DO UPDATE is added only when some non-key column exists; with keys only, a conflicting
        // row is skipped by DO NOTHING.
        if (this.Fields.Any(static f => f.IndexOfKey < 0))
            builder.AppendLine().Append("ON CONFLICT DO UPDATE SET ")
                .Append(string.Join(", ", this.Fields.Where(static f => f.IndexOfKey < 0).Select(static f => f.Name + " = EXCLUDED." + f.Name)));
        else if (this.Fields.Any(static f => f.IndexOfKey >= 0))
            builder.AppendLine().Append("ON CONFLICT DO NOTHING");
        return builder.AppendLine(";").ToString();
    }
    /// <summary>
    /// Empties staging after each full batch so the next merge does not re-insert rows already
    /// merged.
    /// </summary>
    private string BuildClearSQL() => $"DELETE FROM {this.IntermediaryTable.TableName};";
    /// <summary>
    /// Copies one reader row into staging and keeps the latest DateTime seen in the
    /// update-timestamp column; non-DateTime values there are ignored.
    /// </summary>
    public void ReadRow(DbDataReader r)
    {
        // Created on first use and again after each flush, because the flush closes it and sets it
        // to null.
        this.Appender ??= this.IntermediaryTable.CreateAppender(Context.Connection);
        var row = this.Appender.CreateRow();
        foreach (var f in this.Fields)
        {
            var value = f.AddValue(row, r);
            if (f.IsUpdateTimestampColumn && value is DateTime dt)
            {
                if (this.LastUpdated == null)
                    this.LastUpdated = dt;
                else if (this.LastUpdated.Value < dt)
                    this.LastUpdated = dt;
            }
        }
        row.EndRow();
        // With StepSize 1000 and 2500 rows, batches flush at rows 1000 and 2000 and Close merges
        // the last 500, giving Total 2500. A StepSize of zero or less flushes after every row.
        if (++this.Rows >= this.StepSize)
        {
            // Closing the appender first puts the appended rows into staging before the INSERT
            // reads them.
            this.Appender.Close();
            this.Session.NewExecutor(this.MergeSQL).Execute();
            if (this.WouldCommit)
                this.Session.Commit();
            this.Session.NewExecutor(this.ClearSQL).Execute();
            this.Total += this.Rows;
            this.Rows = 0;
            this.Appender = null;
        }
    }
    /// <summary>
    /// Same batching as ReadRow, but values come from the object through parts, indexed by the
    /// field's 1-based Index.
    /// </summary>
    public void BuildRow<T>(T source, DataMergingPart<T>[] parts)
    {
        this.Appender ??= this.IntermediaryTable.CreateAppender(Context.Connection);
        var row = this.Appender.CreateRow();
        foreach (var f in this.Fields)
        {
            var value = f.AddValue(row, source, parts[f.Index - 1]);
            if (f.IsUpdateTimestampColumn && value is DateTime dt)
            {
                if (this.LastUpdated == null)
                    this.LastUpdated = dt;
                else if (this.LastUpdated.Value < dt)
                    this.LastUpdated = dt;
            }
        }
        row.EndRow();
        if (++this.Rows >= this.StepSize)
        {
            this.Appender.Close();
            this.Session.NewExecutor(this.MergeSQL).Execute();
            if (this.WouldCommit)
                this.Session.Commit();
            this.Session.NewExecutor(this.ClearSQL).Execute();
            this.Total += this.Rows;
            this.Rows = 0;
            this.Appender = null;
        }
    }
    /// <summary>
    /// Rows &gt; 0 implies the appender is still open. With no rows at all, nothing is merged,
    /// Total stays 0 and LastUpdated stays null. A TEMP scratch table is kept; a regular one is
    /// dropped, and the drop is committed when WouldCommit is set.
    /// </summary>
    public void Close()
    {
        if (this.Rows > 0)
        {
            this.Appender!.Close();
            this.Session.NewExecutor(this.MergeSQL).Execute();
            if (this.WouldCommit)
                this.Session.Commit();
            this.Total += this.Rows;
            this.Rows = 0;
        }
        if (!this.UseMemory)
        {
            this.Session.NewExecutor($"DROP TABLE {this.IntermediaryTable.TableName};").Execute();
            if (WouldCommit)
                this.Session.Commit();
        }
    }
}
