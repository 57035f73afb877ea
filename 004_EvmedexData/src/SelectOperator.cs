namespace Evmedex.Data;

/// <summary>
/// Instance of <see cref="SelectExpression"/> that represents an operator call.
/// </summary>
/// <param name="operator"> The operator. </param>
/// <param name="operands"> The operands. </param>
internal sealed class SelectOperator(string @operator, params SelectExpression[] operands) : SelectExpression
{
    /// <summary>
    /// Gets a flag indicating if this instance is an aggregation function.
    /// </summary>
    /// <returns>
    /// True if any of the operands is an aggregation, false otherwise.
    /// </returns>
    public override bool IsAggregation => Operands.Any(o => o.IsAggregation);

    /// <summary>
    /// Gets a flag indicating if this <see cref="SelectExpression"/> should be inlined when painted.
    /// </summary>
    public override bool Inline => Operands?.Length <= 1 && (Operands.FirstOrDefault()?.Inline ?? false);

    /// <summary>
    /// Gets the operator.
    /// </summary>
    public string Operator { get; } = @operator;

    /// <summary>
    /// Gets the operands.
    /// </summary>
    public SelectExpression[] Operands { get; } = operands;
    /// <summary>
    /// Gets a flag indicating if this <see cref="SelectExpression"/> is an
    /// independend from a current selected entity.
    /// </summary>
    public override bool IsIndepend => !Operands.Any(o => !o.IsIndepend);

    /// <inheritdoc/>
    protected internal override IEnumerable<SelectSourceResult> SourceResults
    {
        get
        {
            foreach (SelectExpression operand in Operands)
            {
                foreach (SelectSourceResult sel in operand.SourceResults)
                {
                    yield return sel;
                }
            }
        }
    }

    /// <inheritdoc />
    protected override bool DoEquals(SelectExpression other)
    {
        // Operator names compare case-insensitively, so "and" and "AND" are equal, but
        // Operator.GetHashCode in DoGetHashCode is case-sensitive; both must agree before such
        // operators share a hash bucket.
        if (other is SelectOperator op && string.Equals(Operator, op.Operator, StringComparison.OrdinalIgnoreCase) && Operands.Length == op.Operands.Length)
        {
            // Operands are compared position by position, so the same operands in another order
            // are not equal.
            for (int i = 0; i < Operands.Length; i++)
            {
                SelectExpression operand = Operands[i];
                SelectExpression otherOp = op.Operands[i];
                if (!operand.Equals(otherOp)) return false;
            }
            return true;
        }
        return false;
    }

    /// <inheritdoc />
    protected override int DoGetHashCode(int @base)
    {
        // XOR ignores order, so operands (a, b) and (b, a) hash alike; DoEquals still tells them
        // apart by position.
        @base ^= Operator.GetHashCode();
        @base ^= Operands.Length;
        foreach (SelectExpression operand in Operands)
        {
            @base ^= operand.GetHashCode();
        }

        return @base;
    }

    /// <inheritdoc />
    public override void Build(SQLStatementBuilder builder, Evmedex.Collections.IntegerSet aliasReqSources)
    {
        // Operands are joined by the operator as infix text: three operands a, b, c with "+" build
        // "a + b + c". One operand builds just that operand, no operands build nothing, and no
        // parentheses are added.
        for (int i = 0; i < Operands.Length; i++)
        {
            if (i > 0)
            {
                builder.Append(' ').Append(Operator).Append(' ');
            }
            Operands[i].Build(builder, aliasReqSources);
        }
    }

    /// <inheritdoc />
    public override void Display(System.Text.StringBuilder builder, int tabs, Evmedex.Collections.IntegerSet sources, string aliasName)
    {
        if (Operands.Length > 1)
        {
            if (IsAggregation)
            {
                builder.Append("AGGREGATOR ");
            }
            else
            {
                builder.Append("OPERATOR ");
            }

            builder.NewLine(tabs + 1).Append(Operator);
            foreach (var operand in Operands)
            {
                // Operands are shown without an alias; only the outermost expression prints its
                // alias.
                operand.Display(builder, tabs + 2, sources, null!);
            }
        }
        else
        {
            if (IsAggregation)
            {
                builder.Append("AGGREGATOR ");
            }
            else
            {
                builder.Append("OPERATOR ");
            }
            builder.Append(Operator);

            // With zero operands only the operator name is shown; one operand is appended through
            // its ToString rather than Display.
            if (Operands.Length == 1)
            {
                builder.Append(' ').Append(Operands[0]);
            }
        }

        if (!string.IsNullOrEmpty(aliasName))
        {
            builder.NewLine(tabs + 1).Append("Alias: ").Append(aliasName);
        }
    }
}
