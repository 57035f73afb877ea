/*
 * Both expression nodes defer SQL generation to a caller-supplied delegate that runs when Build is
 * called. The builder and the alias-required source set are passed straight to it. The generic
 * form also stores a state value and passes it first to the delegate. Equality depends on delegate
 * equality, and Display prints only a placeholder, since the text exists only once the delegate
 * runs.
 */
using Evmedex.Collections;
using System;
using System.Text;

namespace Evmedex.Data
{
    /// <summary>
    /// 指示需要动态生成语法树的语法元素
    /// </summary>
    internal sealed class SelectDynamic : SelectExpression
    {
        /// <summary>
        /// Receives the builder and alias-required set at build time; the constructor does not
        /// check it for null, and a null delegate throws when Build invokes it.
        /// </summary>
        private readonly Action<SQLStatementBuilder, IntegerSet> _Action;
        /// <summary>
        /// 实例化动态语法元素
        /// </summary>
        /// <param name="action">在构建语法树时的行为</param>
        public SelectDynamic(Action<SQLStatementBuilder, IntegerSet> action)
        {
            this._Action = action;
        }
        public override void Build(SQLStatementBuilder builder, IntegerSet aliasReqSources)
        {
            this._Action.Invoke(builder, aliasReqSources);
        }

        protected override Boolean DoEquals(SelectExpression other)
        {
            if (other is SelectDynamic su)
                return su._Action == this._Action;
            return false;
        }
        protected override Int32 DoGetHashCode(Int32 @base)
        {
            // Delegate hashing agrees with delegate equality, which keeps this hash consistent
            // with DoEquals.
            return @base ^ this._Action.GetHashCode();
        }
        public override void Display(StringBuilder builder, Int32 tabs, IntegerSet sources, String? aliasName)
        {
            builder.Append("DYNAMIC ");
            if (!String.IsNullOrEmpty(aliasName))
                builder.Append(", Alias: ").Append(aliasName);
        }
    }

    /// <summary>
    /// 指示需要动态生成语法树的语法元素
    /// </summary>
    internal sealed class SelectDynamic<T> : SelectExpression
    {
        private readonly T _State;
        private readonly Action<T, SQLStatementBuilder, IntegerSet> _Action;
        /// <summary>
        /// 实例化动态语法元素
        /// </summary>
        /// <param name="state">包括在dynamic构建语法树时使用的状态</param>
        /// <param name="action">在构建语法树时的行为</param>
        public SelectDynamic(T state, Action<T, SQLStatementBuilder, IntegerSet> action)
        {
            _State = state;
            _Action = action;
        }

        public override void Build(SQLStatementBuilder builder, IntegerSet aliasReqAssets)
        {
            this._Action.Invoke(this._State, builder, aliasReqAssets);
        }

        protected override Boolean DoEquals(SelectExpression other)
        {
            if (other is SelectDynamic<T> d)
            {
                // A null state matches only another null state, and then the actions decide.
                // Otherwise the state's Equals and the action must both match.
                if (this._State == null)
                {
                    if (d._State == null)
                        return d._Action == this._Action;
                    return false;
                }
                else if (d._State == null)
                {
                    return false;
                }
                else return d._State.Equals(this._State) && d._Action == this._Action;
            }
            return false;
        }
        protected override Int32 DoGetHashCode(Int32 @base)
        {
            // A null state adds nothing to the hash, which matches DoEquals treating two null
            // states alike.
            if (this._State != null)
                @base ^= this._State.GetHashCode();
            return @base ^ this._Action.GetHashCode();
        }
        public override void Display(StringBuilder builder, Int32 tabs, IntegerSet sources, String? aliasName)
        {
            // The state value itself is not printed.
            builder.Append("DYNAMIC FOR STATE");
            if (!String.IsNullOrEmpty(aliasName))
                builder.Append(", Alias: ").Append(aliasName);
        }
    }
}
