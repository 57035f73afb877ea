/*
 * Collects the pieces of one UPDATE statement for a single table: column assignments and WHERE
 * conditions, each paired with an action that binds its value on an executor. Run builds the SQL,
 * creates an executor from the session, applies the key actions and then the field actions, and
 * executes it. An execution error becomes a failed result. The binding order matches the
 * placeholder numbering, with keys first and fields after.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Evmedex.Data;

public sealed class SQLSessionAction
{
    private readonly string _TableName;
    private readonly string _RowName;
    /// <summary>
    /// Each key pairs a fragment writer, which receives the key's position to use as its
    /// placeholder number, with a binding action.
    /// </summary>
    private readonly List<Tuple<Action<StringBuilder, int>, Action<IExecutor>>> _Keys;
    private readonly List<Tuple<string, Action<IExecutor>>> _Fields;

    public SQLSessionAction(string tableName, string rowName)
    {
        _TableName = tableName;
        _RowName = rowName;
        _Keys = [];
        _Fields = [];
    }

    /// <summary>
    /// Placeholders are numbered keys first, then fields: with 2 keys and 3 fields the SET part
    /// uses {2},{3},{4}, so key builders must write {0} and {1}. The statement ends with ';'.
    /// </summary>
    private String BuildSQL()
    {
        StringBuilder builder = new StringBuilder("UPDATE ");
        int i = 0;
        builder.Append(_TableName).Append(" SET ");
        foreach (Tuple<String, Action<IExecutor>> pair in _Fields)
        {
            if (i > 0)
            {
                builder.Append(',');
            }

            builder.Append(pair.Item1).Append("={").Append(i + _Keys.Count).Append('}');
            i++;
        }

        // Without keys no WHERE clause is written, so the statement covers every row of the table.
        if (_Keys.Count > 0)
        {
            i = 0;
            builder.Append(" WHERE ");
            foreach (Tuple<Action<StringBuilder, Int32>, Action<IExecutor>> pair in _Keys)
            {
                if (i > 0)
                {
                    builder.Append(" AND ");
                }

                pair.Item1.Invoke(builder, i);
                i++;
            }
        }

        return builder.Append(';').ToString();
    }

    public String TableName => _TableName;
    public String RowName => _RowName;
    /// <summary>
    /// Only fields count here; keys alone leave the action empty, and Run then reports a failure.
    /// </summary>
    public Boolean IsEmpty => _Fields.Count == 0;

    public void AddKey(Action<StringBuilder, int> builder, Action<IExecutor> action)
    {
        _Keys.Add(new Tuple<Action<StringBuilder, Int32>, Action<IExecutor>>(builder, action));
    }

    public void AddField(String field, Action<IExecutor> action)
    {
        _Fields.Add(new Tuple<String, Action<IExecutor>>(field, action));
    }

    public AmicableResult Run(IDbSQLSession session)
    {
        if (_Fields.Count > 0)
        {
            String sql = BuildSQL();
            // Building the executor and running the binding actions happen outside the try block,
            // so exceptions there propagate to the caller instead of becoming a failed result.
            IExecutor executor = session.NewExecutor(sql);
            foreach (Tuple<Action<StringBuilder, Int32>, Action<IExecutor>> keyAction in _Keys)
            {
                keyAction.Item2.Invoke(executor);
            }

            foreach (Tuple<string, Action<IExecutor>> pair in _Fields)
            {
                pair.Item2.Invoke(executor);
            }

            try
            {
                executor.Execute();
                return AmicableResult.Default;
            }
            catch (Exception ex)
            {
                // The failure message carries the full SQL text alongside the exception.
                return AmicableResult.Failure("执行SQL语句 " + sql + " 错误", ex);
            }
        }

        // Nothing is executed when no field was added.
        return AmicableResult.Failure("未设置要获取的字段集");
    }

    /// <summary>
    /// Follows the same steps as Run but executes asynchronously with the given token; binding
    /// still runs synchronously.
    /// </summary>
    public async Task<AmicableResult> RunAsync(IDbSQLSession session, CancellationToken token)
    {
        if (_Fields.Count > 0)
        {
            String sql = BuildSQL();
            IExecutor executor = session.NewExecutor(sql);
            foreach (Tuple<Action<StringBuilder, Int32>, Action<IExecutor>> keyAction in _Keys)
            {
                keyAction.Item2.Invoke(executor);
            }

            foreach (Tuple<string, Action<IExecutor>> pair in _Fields)
            {
                pair.Item2.Invoke(executor);
            }

            try
            {
                await executor.ExecuteAsync(token);
                return Evmedex.AmicableResult.Default;
            }
            catch (Exception ex)
            {
                return AmicableResult.Failure("执行SQL语句 " + sql + " 错误", ex);
            }
        }
        else
        {
            return AmicableResult.Failure("未设置要获取的字段集");
        }
    }
}
