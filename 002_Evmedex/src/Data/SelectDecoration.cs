/*
 * Wraps an inner expression between raw header and footer text and writes them out verbatim around
 * it. Build concatenates header, body SQL and footer with no separators. Inline, independence and
 * sources all defer to the body, and a null body counts as inline and independent. Header and
 * footer compare case-insensitively.
 */
using Evmedex.Collections;
using System;
using System.Collections.Generic;
using System.Text;

namespace Evmedex.Data
{
    /// <summary>
    /// 语法装饰
    /// </summary>
    internal sealed class SelectDecoration : SelectExpression
    {
        /// <summary>
        /// 实例化一个对象
        /// </summary>
        /// <param name="header">表达式的原始文本（前部）</param>
        /// <param name="body">表达式</param>
        /// <param name="footer">表达式的原始文本（后部）</param>
        /// <param name="isAggregation">表达式是否为聚合计算</param>
        public SelectDecoration(string header, SelectExpression body, string footer, bool isAggregation = false)
        {
            Header = header;
            Body = body;
            Footer = footer;
            IsAggregation = isAggregation;
        }
        /// <summary>
        /// The aggregation flag is set by the caller through the constructor; it is not derived
        /// from the body.
        /// </summary>
        public override bool IsAggregation { get; }
        public override bool Inline => this.Body?.Inline ?? true;
        public string Header { get; }
        public SelectExpression Body { get; }
        public string Footer { get; }
        public override bool IsIndepend => this.Body?.IsIndepend ?? true;
        protected internal override IEnumerable<SelectSourceResult> SourceResults
        {
            get
            {
                if (this.Body != null)
                    return this.Body.SourceResults;
                // Without a body, the base class's source list is used.
                return base.SourceResults;
            }
        }
        /// <summary>
        /// This null-aware helper hides the inherited static object.Equals inside this class, so
        /// DoEquals calls this one. Two nulls are equal, and one null against a value is unequal.
        /// </summary>
        static private bool Equals(SelectExpression left, SelectExpression right)
        {
            if (left == null)
                return right == null;
            else if (right == null)
                return false;
            else return left.Equals(right);
        }
        protected override bool DoEquals(SelectExpression other)
        {
            if (other is SelectDecoration d)
            {
                // The header and footer ignore case, so "sum(" matches "SUM(". The body uses the
                // helper above, so two null bodies also match.
                return string.Equals(this.Header, d.Header, StringComparison.OrdinalIgnoreCase) && Equals(this.Body, d.Body) && string.Equals(this.Footer, d.Footer, StringComparison.OrdinalIgnoreCase);
            }
            return false;
        }
        protected override int DoGetHashCode(int @base)
        {
            // The ordinal case-insensitive comparer keeps the hash consistent with the
            // case-insensitive Equals. A null or empty header adds nothing.
            if (!string.IsNullOrEmpty(this.Header))
                @base ^= StringComparer.OrdinalIgnoreCase.GetHashCode(this.Header);
            if (this.Body != null)
                @base ^= this.Body.GetHashCode();
            if (!string.IsNullOrEmpty(this.Footer))
                @base ^= StringComparer.OrdinalIgnoreCase.GetHashCode(this.Footer);
            return @base;
        }

        public override void Build(SQLStatementBuilder builder, IntegerSet aliasReqSources)
        {
            // Nothing is inserted between the parts: header "COUNT(", body x and footer ")" give
            // "COUNT(x)". A null or empty header or footer is skipped.
            if (!string.IsNullOrEmpty(this.Header))
                builder.Append(this.Header);
            if (this.Body != null)
                this.Body.Build(builder, aliasReqSources);
            if (!string.IsNullOrEmpty(this.Footer))
                builder.Append(this.Footer);
        }

        public override void Display(StringBuilder builder, int tabs, IntegerSet sources, string? aliasName)
        {
            // Inline display mirrors the Build text; otherwise each present part gets its own
            // labelled line, with the body one level deeper.
            if (this.Inline)
            {
                if (!string.IsNullOrEmpty(this.Header))
                    builder.Append(this.Header);
                if (this.Body != null)
                    this.Body.Display(builder, tabs, sources, null);
                if (!string.IsNullOrEmpty(this.Footer))
                    builder.Append(this.Footer);
            }
            else
            {
                if (!string.IsNullOrEmpty(this.Header))
                    builder.NewLine(tabs).Append("HEADER: ").Append(this.Header);
                if (this.Body != null)
                {
                    builder.NewLine(tabs).Append("BODY: ").Append(this.Header);
                    this.Body.Display(builder, tabs + 1, sources, null);
                }
                if (!string.IsNullOrEmpty(this.Footer))
                    builder.NewLine(tabs).Append("FOOTER: ").Append(this.Footer);
            }
            if (!string.IsNullOrEmpty(aliasName))
                builder.NewLine(tabs + 1).Append("Alias: ").Append(aliasName);
        }
    }
}
