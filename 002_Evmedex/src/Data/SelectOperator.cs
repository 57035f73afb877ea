/*
 * Joins operands with an infix operator, for example "a + b + c". Aggregation, independence and
 * the source list are all derived from the operands. Equality needs the same operator, compared
 * without regard to case, and equal operands position by position. Operands must be non-null for
 * most members.
 */
using Evmedex.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Evmedex.Data
{
    internal sealed class SelectOperator : SelectExpression
    {
        public SelectOperator(string @operator, params SelectExpression[] operands)
        {
            this.Operator = @operator;
            this.Operands = operands;
        }

        /// <summary>
        /// The operator counts as aggregation when any operand is.
        /// </summary>
        public override bool IsAggregation => this.Operands.Any(o => o.IsAggregation);
        /// <summary>
        /// With zero operands FirstOrDefault yields null and the result is false, so only a single
        /// inline operand makes the operator inline.
        /// </summary>
        public override bool Inline => this.Operands?.Length <= 1 && (this.Operands?.FirstOrDefault()?.Inline ?? false);
        public string Operator { get; }
        public SelectExpression[] Operands { get; }
        /// <summary>
        /// Independent when no operand depends on a source; an empty operand list counts as
        /// independent.
        /// </summary>
        public override bool IsIndepend => !this.Operands.Any(o => !o.IsIndepend);

        protected internal override IEnumerable<SelectSourceResult> SourceResults
        {
            get
            {
                foreach (var operand in this.Operands)
                {
                    foreach (var result in operand.SourceResults)
                        yield return result;
                }
            }
        }

        protected override bool DoEquals(SelectExpression other)
        {
            if (other is SelectOperator so)
            {
                if (String.Equals(this.Operator, so.Operator, StringComparison.OrdinalIgnoreCase) && this.Operands.Length == so.Operands.Length)
                {
                    for (int i = 0; i < this.Operands.Length; i++)
                    {
                        var left = this.Operands[i];
                        var right = so.Operands[i];
                        // Operand order matters, so (a, b) and (b, a) compare unequal.
                        if (!left.Equals(right))
                            return false;
                    }
                    return true;
                }
            }
            return false;
        }
        protected override int DoGetHashCode(int @base)
        {
            @base ^= this.Operator.GetHashCode();
            @base ^= this.Operands.Length;
            foreach (var r in this.Operands)
                @base ^= r.GetHashCode();
            return @base;
        }

        public override void Build(SQLStatementBuilder builder, IntegerSet aliasReqSources)
        {
            for (int i = 0; i < Operands.Length; i++)
            {
                // The operator appears only between operands: ("AND", a, b) gives "a AND b", a
                // single operand gives just its own SQL, and no parentheses are added.
                if (i > 0)
                    builder.Append(' ').Append(Operator).Append(' ');
                Operands[i].Build(builder, aliasReqSources);
            }
        }

        public override void Display(StringBuilder builder, int tabs, IntegerSet sources, string? aliasName)
        {
            // With several operands the operator and each operand go on indented lines. Otherwise
            // everything stays on one line.
            if (this.Operands.Length > 1)
            {
                if (this.IsAggregation)
                    builder.Append("AGGREGATOR ");
                else
                    builder.Append("OPERATOR ");
                builder.NewLine(tabs + 1).Append(this.Operator);
                foreach (var operand in this.Operands)
                    operand.Display(builder, tabs + 2, sources, null);
            }
            else
            {
                if (this.IsAggregation)
                    builder.Append("AGGREGATOR ");
                else
                    builder.Append("OPERATOR ");
                builder.Append(this.Operator);
                if (this.Operands.Length == 1)
                    builder.Append(' ').Append(this.Operands[0]);
            }
            if (!String.IsNullOrEmpty(aliasName))
                builder.NewLine(tabs + 1).Append("Alias: ").Append(aliasName);
        }
    }
}
