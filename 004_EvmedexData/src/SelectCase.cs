/*
 * Models a SQL CASE expression as part of a select expression tree. A SelectCaseMatch holds one
 * WHEN condition with its THEN result, and SelectCase holds an optional operand body, its matches
 * in order and an optional ELSE default. Build writes the SQL text, Display writes an indented
 * debug tree, and DoEquals and DoGetHashCode give structural equality.
 */
namespace Evmedex.Data;

public sealed class SelectCaseMatch(SelectExpression condition, SelectExpression result)
{
    public SelectExpression Condition { get; } = condition;
    public SelectExpression Result { get; } = result;
}

internal sealed class SelectCase(SelectExpression body, SelectCaseMatch[] matches, SelectExpression @default) : SelectExpression
{
    public SelectExpression Body { get; } = body;
    public SelectCaseMatch[] Matches { get; } = matches;
    public SelectExpression Default { get; } = @default;

    /// <summary>
    /// Never inlined, so Display always starts the CASE on a new line.
    /// </summary>
    public override bool Inline => false;

    public override bool IsIndepend
    {
        get
        {
            // A null Body or Default counts as independent, and every match condition and result
            // must be independent too.
            return (Body?.IsIndepend ?? true)
            && (Default?.IsIndepend ?? true)
            && !Matches.Any(m => !m.Condition.IsIndepend || !m.Result.IsIndepend);
        }
    }

    protected internal override IEnumerable<SelectSourceResult> SourceResults
    {
        get
        {
            // Yields the body first, then the default, then each match's condition and result in
            // turn, which is not the order Build writes them.
            if (Body is not null)
            {
                foreach(SelectSourceResult sel in Body.SourceResults) yield return sel;
            }

            if(Default is not null)
            {
                foreach (SelectSourceResult sel in Default.SourceResults) yield return sel;
            }

            foreach(var match in Matches)
            {
                foreach (SelectSourceResult sel in match.Condition.SourceResults) yield return sel;
                foreach (SelectSourceResult sel in match.Result.SourceResults) yield return sel;
            }
        }
    }

    public override void Build(SQLStatementBuilder builder, Evmedex.Collections.IntegerSet aliasReqAssets)
    {
        builder.Append("CASE");
        // With a body this writes a simple CASE, otherwise a searched CASE. For example, body col,
        // one match (1, 'a') and default 'b' give "CASE col WHEN 1 THEN 'a' ELSE 'b' END", if
        // those leaves build as shown.
        if (Body is not null)
        {
            builder.Append(' ');
            Body.Build(builder, aliasReqAssets);
        }

        foreach(var match in Matches)
        {
            builder.Append(" WHEN ");
            match.Condition.Build(builder, aliasReqAssets);
            builder.Append(" THEN ");
            match.Result.Build(builder, aliasReqAssets);
        }

        if(Default is not null)
        {
            builder.Append(" ELSE ");
            Default.Build(builder, aliasReqAssets);
        }

        builder.Append(" END");
    }

    protected override bool DoEquals(SelectExpression other)
    {
        if(other is SelectCase c)
        {
            if(!Equals(Body, c.Body)) return false;
            // Matches compare pairwise by position, so the same pairs in another order are
            // unequal.
            if(Matches.Length != c.Matches.Length) return false;
            for(int i = 0; i < Matches.Length; i++)
            {
                var M = Matches[i];
                var CM = c.Matches[i];
                if(!Equals(M.Condition, CM.Condition)) return false;
                if(!Equals(M.Result, CM.Result)) return false;
            }
            return Equals(Default, c.Default);
        }
        return false;
    }

    protected override int DoGetHashCode(int @base)
    {
        if(Body is not null)
        {
            @base ^= Body.GetHashCode();
        }
        // XOR does not depend on order, so reordered matches hash alike even though DoEquals calls
        // them unequal.
        @base ^= Matches.Length;
        for (int i = 0; i < Matches.Length; i++)
        {
            @base ^= Matches[i].Condition.GetHashCode();
            @base ^= Matches[i].Result.GetHashCode();
        }
        if (Default is not null)
        {
            @base ^= Default.GetHashCode();
        }

        return @base;
    }

    public override void Display(System.Text.StringBuilder builder, int tabs, Evmedex.Collections.IntegerSet sources, string aliasName)
    {
        builder.NewLine(tabs).Append("CASE ");
        if (Body is not null)
        {
            // An inline body stays on the CASE line, and any other body goes one level deeper.
            if (Body.Inline)
            {
                builder.Append(' ');
                Body.Display(builder, tabs, sources, null!);
            }
            else
            {
                Body.Display(builder, tabs + 1, sources, null!);
            }
        }

        foreach (var match in Matches)
        {
            // Nested parts get a null alias, so only this expression's own alias is printed, at
            // the end.
            match.Condition.Display(builder, tabs + 1, sources, null!);
            builder.Append(':');
            match.Result.Display(builder, tabs + 2, sources, null!);
        }

        if (Default is not null)
        {
            builder.NewLine(tabs + 1).Append("DEFAULT:");
            Default.Display(builder, tabs + 2, sources, null!);
        }

        if (!string.IsNullOrEmpty(aliasName))
        {
            builder.NewLine(tabs + 1).Append("Alias: ").Append(aliasName);
        }
    }
}
