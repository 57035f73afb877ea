/*
 * SelectCaseMatch pairs a WHEN condition with its THEN result. SelectCase holds an optional body
 * (the operand of a simple CASE), an ordered array of matches and an optional default, and renders
 * them as an SQL CASE expression. Build writes the SQL text, while Display writes an indented
 * debug tree. Equality and hashing walk the same parts in the same order. Body and Default may be
 * null, but Matches is read without a null check and must be non-null.
 */
using Evmedex.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Evmedex.Data
{
    public sealed class SelectCaseMatch
    {
        public SelectCaseMatch(SelectExpression condition, SelectExpression result)
        {
            this.Condition = condition;
            this.Result = result;
        }

        public SelectExpression Condition { get; }

        public SelectExpression Result { get; }
    }

    internal sealed class SelectCase : SelectExpression
    {
        public SelectCase(SelectExpression body, SelectCaseMatch[] matches, SelectExpression @default)
        {
            this.Body = body;
            this.Matches = matches;
            this.Default = @default;
        }

        public SelectExpression Body { get; }
        public SelectCaseMatch[] Matches { get; }
        public SelectExpression Default { get; }

        public override bool Inline
        {
            // Reported as never inline, so a parent that checks Inline lays this expression out on
            // its own indented lines.
            get => false;
        }
        /// <summary>
        /// Independent only when the body, the default and every match condition and result are
        /// independent; a null body or default counts as independent.
        /// </summary>
        public override bool IsIndepend => (this.Body?.IsIndepend ?? true) && (this.Default?.IsIndepend ?? true) && !this.Matches.Any(m => !m.Condition.IsIndepend || !m.Result.IsIndepend);

        protected internal override IEnumerable<SelectSourceResult> SourceResults
        {
            get
            {
                // Sources are yielded body first, then default, then each match's condition
                // followed by its result; duplicates are not removed.
                if (this.Body != null)
                {
                    foreach (var result in this.Body.SourceResults)
                        yield return result;
                }
                if (this.Default != null)
                {
                    foreach (var result in this.Default.SourceResults)
                        yield return result;
                }
                foreach (var match in this.Matches)
                {
                    foreach (var result in match.Condition.SourceResults)
                        yield return result;
                    foreach (var result in match.Result.SourceResults)
                        yield return result;
                }
            }
        }

        public override void Build(SQLStatementBuilder builder, IntegerSet aliasReqAssets)
        {
            // With body x, one match (1, 'a') and default 'b' this writes "CASE x WHEN 1 THEN 'a'
            // ELSE 'b' END". Without a body it becomes a searched CASE, "CASE WHEN ... END".
            builder.Append("CASE");
            if (this.Body != null)
            {
                builder.Append(' ');
                this.Body.Build(builder, aliasReqAssets);
            }
            foreach (var match in this.Matches)
            {
                builder.Append(" WHEN ");
                match.Condition.Build(builder, aliasReqAssets);
                builder.Append(" THEN ");
                match.Result.Build(builder, aliasReqAssets);
            }
            if (this.Default != null)
            {
                builder.Append(" ELSE ");
                this.Default.Build(builder, aliasReqAssets);
            }
            builder.Append(" END");
        }

        protected override bool DoEquals(SelectExpression other)
        {
            if (other is SelectCase s)
            {
                // This resolves to the static object.Equals, which treats two nulls as equal and
                // one null as unequal, so a null Body or Default is handled.
                if (!Equals(this.Body, s.Body))
                    return false;
                else if (this.Matches.Length != s.Matches.Length)
                    return false;
                else
                {
                    for (int i = 0; i < this.Matches.Length; i++)
                    {
                        var left = this.Matches[i];
                        var right = s.Matches[i];
                        if (!Equals(left.Condition, right.Condition))
                            return false;
                        if (!Equals(left.Result, right.Result))
                            return false;
                    }
                    return Equals(this.Default, s.Default);
                }
            }
            return false;
        }
        protected override int DoGetHashCode(int @base)
        {
            if (this.Body != null)
                @base ^= this.Body.GetHashCode();
            // XOR does not depend on order, so reordered matches hash alike while Equals still
            // tells them apart, which is allowed because only equal objects must share a hash.
            @base ^= this.Matches.Length;
            for (int i = 0; i < this.Matches.Length; i++)
            {
                @base ^= this.Matches[i].Condition.GetHashCode();
                @base ^= this.Matches[i].Result.GetHashCode();
            }
            if (this.Default != null)
                @base ^= this.Default.GetHashCode();
            return @base;
        }

        public override void Display(StringBuilder builder, int tabs, IntegerSet sources, String? aliasName)
        {
            builder.NewLine(tabs).Append("CASE ");
            if (this.Body != null)
            {
                if (this.Body.Inline)
                {
                    builder.Append(' ');
                    this.Body.Display(builder, tabs, sources, null);
                }
                else
                {
                    // A body that is not inline is shown one level deeper instead of on the CASE
                    // line.
                    this.Body.Display(builder, tabs + 1, sources, null);
                }
            }
            foreach (var c in this.Matches)
            {
                // Each condition is shown at one extra level and its result at two, separated by a
                // colon.
                c.Condition.Display(builder, tabs + 1, sources, null);
                builder.Append(':');
                c.Result.Display(builder, tabs + 2, sources, null);
            }
            if (this.Default != null)
            {
                builder.NewLine(tabs + 1).Append("DEFAULT:");
                this.Default.Display(builder, tabs + 2, sources, null);
            }
            // The alias line appears only when a non-empty alias is passed.
            if (!String.IsNullOrEmpty(aliasName))
                builder.NewLine(tabs + 1).Append("Alias: ").Append(aliasName);
        }
    }
}
