/*
 * Implements the concrete leaf and wrapper expressions: a typed NULL, a cast, quoted string
 * literals, unmanaged-value literals and column references. Each one writes its SQL form in Build
 * and a readable form in Display, appending ", Alias: name" when a result alias is passed.
 * Equality and hashing compare content, so that equal expressions can be matched to each other.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Evmedex.Collections;

namespace Evmedex.Data;

internal sealed class SelectNull : SelectExpression
{
    public SelectNull(string cast)
    {
        Cast = cast;
    }

    public string Cast { get; }

    protected override bool DoEquals(SelectExpression other)
    {
        if (other is SelectNull nul)
        {
            // Cast names are compared ignoring case, so NULL::INT and NULL::int are treated as
            // equal.
            return string.Equals(Cast, nul.Cast, System.StringComparison.OrdinalIgnoreCase);
        }
        return false;
    }

    protected override int DoGetHashCode(int @base)
    {
        return @base ^ Cast.GetHashCode();
    }

    public override void Build(SQLStatementBuilder builder, IntegerSet aliasReqSources)
    {
        // Uses the :: cast form, e.g. Cast "text" gives NULL::text.
        builder.Append("NULL::").Append(Cast);
    }

    public override void Display(StringBuilder builder, int tabs, IntegerSet sources, string aliasName)
    {
        builder.Append("NULL as ").Append(Cast);
        if (!string.IsNullOrEmpty(aliasName))
        {
            builder.Append(", Alias: ").Append(aliasName);
        }
    }
}

internal sealed class SelectCast : SelectExpression
{
    public SelectCast(SelectExpression body, string cast)
    {
        Body = body;
        Cast = cast;
    }

    public SelectExpression Body { get; }

    public string Cast { get; }

    public override bool AliasRequired => true;

    /// <summary>
    /// A cast neither adds nor hides aggregation; it reports what its body reports, and passes on
    /// the body's sources the same way.
    /// </summary>
    public override bool IsAggregation => Body.IsAggregation;

    protected internal override IEnumerable<SelectSourceResult> SourceResults => Body.SourceResults;

    public override void Build(SQLStatementBuilder builder, IntegerSet aliasReqSources)
    {
        // The body is always put in parentheses before the cast, so (a + b)::int applies the cast
        // to the whole sum.
        builder.Append('(').Append(Body, aliasReqSources).Append(")::").Append(Cast);
    }

    public override void Display(StringBuilder builder, int tabs, IntegerSet sources, string aliasName)
    {
        Body.Display(builder, tabs, sources, null);
        if (Cast != null)
        {
            builder.Append(" as ").Append(Cast);
        }
        if (!string.IsNullOrEmpty(aliasName))
        {
            builder.Append(", Alias: ").Append(aliasName);
        }
    }

    protected override bool DoEquals(SelectExpression other)
    {
        if (other is SelectCast cast)
        {
            return Body.Equals(cast.Body) && string.Equals(Cast, cast.Cast, System.StringComparison.OrdinalIgnoreCase);
        }
        return false;
    }

    protected override int DoGetHashCode(int @base)
    {
        @base ^= Body.GetHashCode();
        if (Cast != null)
        {
            @base ^= Cast.GetHashCode();
        }
        return @base;
    }
}

internal sealed class SelectLiteral : SelectExpression
{
    public SelectLiteral(string content)
    {
        Content = content;
    }

    public string Content { get; }

    private string ContentToString()
    {
        // Doubles any embedded single quote, so the text it's becomes 'it''s'.
        return "'" + Content.Replace("'", "''") + '\'';
    }

    protected override bool DoEquals(SelectExpression other)
    {
        if (other is SelectLiteral literal)
        {
            // Content is compared ordinally and case-sensitively, unlike the cast names above.
            return Content.Equals(literal.Content);
        }
        return false;
    }

    protected override int DoGetHashCode(int @base)
    {
        @base ^= Content.GetHashCode();
        return @base;
    }

    public override void Build(SQLStatementBuilder builder, IntegerSet aliasReqSources)
    {
        builder.Append(ContentToString());
    }

    public override void Display(StringBuilder builder, int tabs, IntegerSet sources, string aliasName)
    {
        builder.Append(ContentToString());
        if (!string.IsNullOrEmpty(aliasName))
        {
            builder.Append(", Alias: ").Append(aliasName);
        }
    }
}

internal sealed class SelectLiteral<T> : SelectExpression
    where T : unmanaged
{
    public SelectLiteral(T content)
    {
        Content = content;
    }

    public T Content { get; }

    private string ContentToString()
    {
        var type = typeof(T);
        // Only DateTime can match under the unmanaged constraint on T; it is quoted. Every value is
        // written with invariant-culture formatting.
        bool toString = type == typeof(string) || type == typeof(DateTime);
        if (toString)
        {
            // The F specifier drops trailing zero fractional digits, keeping up to seven.
            return '\'' + (Content is DateTime d ? d.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture) : Content.ToString()) + '\'';
        }
        else
        {
            // Invariant formatting writes 1.5 as "1.5" in every culture; a bool is written as True
            // or False.
            return Convert.ToString(Content, CultureInfo.InvariantCulture);
        }
    }

    protected override bool DoEquals(SelectExpression other)
    {
        if (other is SelectLiteral<T> literal)
        {
            return Content.Equals(literal.Content);
        }
        return false;
    }

    protected override int DoGetHashCode(int @base)
    {
        @base ^= Content.GetHashCode();
        return @base;
    }

    public override void Build(SQLStatementBuilder builder, IntegerSet aliasReqSources)
    {
        builder.Append(ContentToString());
    }

    public override void Display(StringBuilder builder, int tabs, IntegerSet sources, string aliasName)
    {
        builder.Append(ContentToString());
        if (!string.IsNullOrEmpty(aliasName))
        {
            builder.Append(", Alias: ").Append(aliasName);
        }
    }
}

internal sealed class SelectToken : SelectExpression
{
    public SelectToken(SelectColumn column)
    {
        Column = column;
    }

    public SelectColumn Column { get; }

    /// <summary>
    /// No automatic alias is made for a column reference, so the column's own name serves in the
    /// result.
    /// </summary>
    public override bool AliasRequired => false;

    protected internal override IEnumerable<SelectSourceResult> SourceResults
    {
        get
        {
            // A token always reports exactly one source: the source its column belongs to.
            yield return Column.SourceResult;
        }
    }

    protected override bool DoEquals(SelectExpression other)
    {
        if (other is SelectToken token)
        {
            // SelectColumn does not override Equals, so two tokens are equal only when they wrap
            // the same column instance.
            return Column.Equals(token.Column);
        }
        return false;
    }

    protected override int DoGetHashCode(int @base)
    {
        @base ^= Column.GetHashCode();
        return @base;
    }

    protected internal override string MakeName() => Column.ColumnName;

    public override void Build(SQLStatementBuilder builder, IntegerSet aliasReqSources)
    {
        Column.Build(builder, aliasReqSources);
    }

    public override void Display(StringBuilder builder, int tabs, IntegerSet sources, string aliasName)
    {
        Column.Display(builder, tabs, sources, null);
        if (!string.IsNullOrEmpty(aliasName))
        {
            builder.Append(", Alias: ").Append(aliasName);
        }
    }
}
