namespace Evmedex.Data;

/// <summary>
/// Represents an instance of a <see cref="SelectExpression"/> exists
/// outside of Evmedex.Data and will be painted on <see cref="Build(SQLStatementBuilder, Collections.IntegerSet)"/> by invoking its <see cref="_Action"/> field. 
/// </summary>
/// <param name="action"> The action to be invoked on this instance member <see cref="Build(SQLStatementBuilder, Collections.IntegerSet)"/> method. </param>
internal sealed class SelectDynamic(Action<SQLStatementBuilder, Collections.IntegerSet> action) : SelectExpression
{
    private readonly Action<SQLStatementBuilder, Collections.IntegerSet> _Action = action;

    /// <inheritdoc />
    public override void Build(SQLStatementBuilder builder, Evmedex.Collections.IntegerSet aliasReqSources)
    {
        // Output depends entirely on the delegate; it receives the same builder and alias set as
        // any other expression.
        _Action(builder, aliasReqSources);
    }

    /// <inheritdoc />
    protected override bool DoEquals(SelectExpression other)
    {
        // Delegate equality: the same method on the same target, so two separately created lambdas
        // are usually unequal even with identical bodies.
        return other is SelectDynamic d && d._Action == _Action;
    }

    /// <inheritdoc />
    protected override int DoGetHashCode(int @base)
    {
        // Hashing the delegate keeps equal instances (same method and target) on the same hash.
        return @base ^ _Action.GetHashCode();
    }

    /// <inheritdoc />
    public override void Display(System.Text.StringBuilder builder, int tabs, Evmedex.Collections.IntegerSet sources, string aliasName)
    {
        builder.Append("DYNAMIC ");
        if (!string.IsNullOrEmpty(aliasName))
        {
            builder.Append(", Alias: ").Append(aliasName);
        }
    }
}

/// <summary>
/// Represents an instance of a <see cref="SelectExpression"/> exists
/// outside of Evmedex.Data and will be painted on <see cref="Build(SQLStatementBuilder, Collections.IntegerSet)"/> by invoking its <see cref="_Action"/> field. 
/// Instances of this class carries an state object to store info during <see cref="Build(SQLStatementBuilder, Collections.IntegerSet)"/> invocation.
/// </summary>
/// <param name="action"> The action to be invoked on this instance member <see cref="Build(SQLStatementBuilder, Collections.IntegerSet)"/> method. </param>
/// <param name="state"> The state object to store info during <see cref="Build(SQLStatementBuilder, Collections.IntegerSet)"/> invocation. </param>
internal sealed class SelectDynamic<T>(T state, Action<T, SQLStatementBuilder, Collections.IntegerSet> action) : SelectExpression
{
    /// <summary>
    /// The state is passed back to the delegate on every Build, so one static delegate can serve
    /// many instances.
    /// </summary>
    private readonly T _State = state;
    private readonly Action<T, SQLStatementBuilder, Collections.IntegerSet> _Action = action;

    /// <inheritdoc />
    public override void Build(SQLStatementBuilder builder, Evmedex.Collections.IntegerSet aliasReqAssets)
    {
        _Action(_State, builder, aliasReqAssets);
    }

    /// <inheritdoc />
    protected override bool DoEquals(SelectExpression other)
    {
        if(other is SelectDynamic<T> d)
        {
            // Equal only when both state and delegate match; a null state equals only another null
            // state.
            return _State is null
                ? d._State is null && d._Action == _Action
                : d._State is not null && d._State.Equals(_State) && d._Action == _Action;
        }

        return false;
    }

    /// <inheritdoc />
    protected override int DoGetHashCode(int @base)
    {
        // A null state adds nothing to the hash, which agrees with null states comparing equal.
        if (_State != null) @base ^= _State.GetHashCode();
        return @base ^ _Action.GetHashCode();
    }

    /// <inheritdoc />
    public override void Display(System.Text.StringBuilder builder, int tabs, Evmedex.Collections.IntegerSet sources, string aliasName)
    {
        // Neither the state nor the delegate is printed, so debug output cannot tell two such
        // expressions apart.
        builder.Append("DYNAMIC FOR STATE");
        if (!string.IsNullOrEmpty(aliasName))
        {
            builder.Append(", Alias: ").Append(aliasName);
        }
    }
}
