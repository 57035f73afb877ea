using System.Linq;
using System.Text;

namespace Evmedex.Data.DuckDBImpl;

/// <summary>
/// The other half of the direct engine: the query runs inside the target's own session, so its
/// rows are upserted by one statement with no staging table.
/// </summary>
internal sealed partial class DuckDBDirectlyMergingEngine
{
    /// <summary>
    /// The query's columns meet the target's columns by position, as in the staged engines; the
    /// action binds the query's parameters.
    /// </summary>
    private IExecutor BuildMergeExecutor(DuckDBMergingContext context)
    {
        var builder = new StringBuilder("INSERT INTO ");
        builder.Append(context.TargetTable.TableName)
            .Append(" (").Append(string.Join(", ", Fields.Select(static f => f.Name))).Append(')').AppendLine()
            .Append("SELECT * FROM (").Append(_Query).Append(") AS source");
        if (Fields.Any(static f => f.IndexOfKey < 0))
            builder.AppendLine().Append("ON CONFLICT DO UPDATE SET ")
                .Append(string.Join(", ", Fields.Where(static f => f.IndexOfKey < 0).Select(static f => f.Name + " = EXCLUDED." + f.Name)));
        else if (Fields.Any(static f => f.IndexOfKey >= 0))
            builder.AppendLine().Append("ON CONFLICT DO NOTHING");
        var executor = context.Session.NewExecutor(builder.AppendLine(";").ToString());
        _Action?.Invoke(executor);
        return executor;
    }

    private IExecutor BuildMaxExecutor(DuckDBMergingContext context)
        => context.Session.NewExecutor($"SELECT MAX({context.UpdateTimestampColumnName}) FROM {context.TargetTable.TableName};");
}
