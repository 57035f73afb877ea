/*
 * Compiles a named parameter placeholder into the SQL text, passing its OnExecute callback to the
 * builder along with the text. Equality requires the same name, ignoring case, and an equal
 * callback delegate.
 */
using Evmedex.Collections;
using System;
using System.Text;

namespace Evmedex.Data
{
    /// <summary>
    /// 用于在表达式树中编译一个参数
    /// </summary>
    internal sealed class SelectParameter : SelectExpression
    {
        public SelectParameter(String name, Action<IExecutor> onExecute)
        {
            this.Name = name;
            this.OnExecute = onExecute;
        }


        public String Name { get; }
        public Action<IExecutor> OnExecute { get; }

        protected override Boolean DoEquals(SelectExpression other)
        {
            if (other is SelectParameter p)
                return String.Equals(this.Name, p.Name, StringComparison.OrdinalIgnoreCase) && this.OnExecute.Equals(p.OnExecute);
            return false;
        }
        protected override Int32 DoGetHashCode(Int32 @base)
        {
            // The case-insensitive hash matches the case-insensitive name comparison.
            @base ^= StringComparer.OrdinalIgnoreCase.GetHashCode(this.Name);
            @base ^= this.OnExecute.GetHashCode();
            return @base;
        }

        public override void Build(SQLStatementBuilder builder, IntegerSet aliasReqSourcess)
        {
            // Name "id" is written as "$id" and handed to the builder together with the callback.
            builder.Append("$" + Name, OnExecute);
        }

        public override void Display(StringBuilder builder, Int32 tabs, IntegerSet sources, String? aliasName)
        {
            builder.Append("PARAMETER Named ").Append(Name);
            if (!String.IsNullOrEmpty(aliasName))
                builder.Append(", Alias: ").Append(aliasName);
        }
    }
}
