namespace Evmedex.Data;

/// <summary>
/// Instance of <see cref="SelectExpression"/> that wraps an expression between a header and a footer.
/// </summary>
/// <param name="header"> The header.  </param>
/// <param name="body">  The body.  </param>
/// <param name="footer">   The footer.  </param>
/// <param name="isAggregation"> Optional. True if <see cref="IsAggregation"/> should return true. Default is false. </param>
internal sealed class SelectDecoration(string header, SelectExpression body, string footer, bool isAggregation = false) : SelectExpression
{

    /// <inheritdoc/>
    public override bool IsAggregation { get; } = isAggregation;

    /// <summary>
    /// Gets a flag indicating if this <see cref="SelectExpression"/> should be inlined when painted.
    /// </summary>
    public override bool Inline => Body?.Inline ?? true;

    /// <summary>
    /// Gets the decoration header.
    /// </summary>
    public string Header { get; } = header;

    /// <summary>
    /// Gets the expression.
    /// </summary>
    public SelectExpression Body { get; } = body;

    /// <summary>
    /// Gets the decoration footer.
    /// </summary>
    public string Footer { get; } = footer;

    /// <summary>
    /// Gets a flag indicating if this <see cref="SelectExpression"/> is an
    /// independend from a current selected entity.
    /// </summary>
    /// <returns>
    /// True if <see cref="SelectExpression.IsIndepend"/> is true of <see cref="Body"/> (or if it is null), false otherwise.
    /// </returns>
    public override bool IsIndepend => Body?.IsIndepend ?? true;

    /// <inheritdoc/>
    protected internal override IEnumerable<SelectSourceResult> SourceResults => Body is not null ? Body.SourceResults : base.SourceResults;

    /// <summary>
    /// Null-tolerant comparison: two null bodies are equal, and a null body never equals a non-null
    /// one.
    /// </summary>
    private static bool Equals(SelectExpression? left, SelectExpression? right)
    {
        if (left is null) return right is null;
        if (right is null) return false;
        return left.Equals(right);
    }

    /// <inheritdoc />
    protected override bool DoEquals(SelectExpression other)
    {
        // Header and footer compare ignoring case, as do their hashes below.
        return other is SelectDecoration d 
            && string.Equals(Header, d.Header, StringComparison.OrdinalIgnoreCase) 
            && Equals(Body, d.Body)
            && string.Equals(Footer, d.Footer, StringComparison.OrdinalIgnoreCase);
    }

    /// <inheritdoc />
    protected override int DoGetHashCode(int @base)
    {
        // An empty or null header or footer adds nothing to the hash, matching Build, which writes
        // nothing for either.
        if (!string.IsNullOrEmpty(Header)) @base ^= StringComparer.OrdinalIgnoreCase.GetHashCode(Header);
        if(Body is not null) @base ^= Body.GetHashCode();
        if (!string.IsNullOrEmpty(Footer)) @base ^= StringComparer.OrdinalIgnoreCase.GetHashCode(Footer);
        return @base;
    }

    /// <inheritdoc />
    public override void Build(SQLStatementBuilder builder, Evmedex.Collections.IntegerSet aliasReqSources)
    {
        // Header and footer are appended verbatim with no spacing, so any separator must be part
        // of the header or footer text.
        if (!string.IsNullOrEmpty(Header))
        {
            builder.Append(Header);
        }

        if(Body is not null)
        {
            Body.Build(builder, aliasReqSources);
        }

        if (!string.IsNullOrEmpty(Footer))
        {
            builder.Append(Footer);
        }
    }

    /// <inheritdoc />
    public override void Display(System.Text.StringBuilder builder, int tabs, Evmedex.Collections.IntegerSet sources, string aliasName)
    {
        // Inline follows the body and is true when there is no body, so a body-less decoration
        // always prints on one line.
        if (Inline)
        {
            if (!string.IsNullOrEmpty(Header))
            {
                builder.Append(Header);
            }

            if(Body is not null)
            {
                Body.Display(builder, tabs, sources, null!);
            }

            if (!string.IsNullOrEmpty(Footer))
            {
                builder.Append(Footer);
            }
        }
        else
        {
            if (!string.IsNullOrEmpty(Header))
            {
                builder.NewLine(tabs).Append("HEADER: ").Append(Header);
            }

            if(Body is not null)
            {
                // This line prints the Header text after "BODY: ", not text from the body.
                builder.NewLine(tabs).Append("BODY: ").Append(Header);
                Body.Display(builder, tabs + 1, sources, null!);
            }

            if (!string.IsNullOrEmpty(Footer))
            {
                builder.NewLine(tabs).Append("FOOTER: ").Append(Footer);
            }
        }

        if (!string.IsNullOrEmpty(aliasName))
        {
            builder.NewLine(tabs + 1).Append("Alias: ").Append(aliasName);
        }
    }
}
