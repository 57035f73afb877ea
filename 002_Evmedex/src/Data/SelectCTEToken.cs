/*
 * Represents a reference to one result column of a CTE source inside a select expression tree. The
 * constructor settles the column name once, and SQL output, display and naming all reuse it. The
 * name comes from the result's alias, or else from the result body's own MakeName. SourceResults
 * reports only the CTE source, so the token never counts as independent.
 */
using Evmedex.Collections;
using System;
using System.Collections.Generic;
using System.Text;

namespace Evmedex.Data
{
    internal sealed class SelectCTEToken : SelectExpression
    {
        private readonly String _Name;
        public SelectCTEToken(SelectSourceResult cteResult, SelectResult result)
        {
            // Only results whose source is a SelectCTE are accepted; any other source throws
            // ArgumentException before any field is set.
            if (cteResult.Source is not SelectCTE)
                throw new ArgumentException("仅支持表变量作为引用列", nameof(cteResult));
            if (result.Alias != null)
                this._Name = result.Alias.Name;
            else
                this._Name = result.Body.MakeName() ?? throw new Exception($"不能构建名称：{result.Body.ToString()}");
            this.CTEResult = cteResult;
            this.Result = result;
        }
        public SelectSourceResult CTEResult { get; }
        public SelectResult Result { get; }

        public override Boolean AliasRequired => false;
        public override Boolean IsIndepend => false;
        internal protected override String MakeName() => this._Name;

        internal protected override IEnumerable<SelectSourceResult> SourceResults
        {
            get
            {
                yield return CTEResult;
            }
        }

        public override void Build(SQLStatementBuilder builder, IntegerSet aliasReqSources)
        {
            if (this.CTEResult.Alias != null)
                builder.Append(this.CTEResult.Alias.Name).Append('.');
            builder.Append(this._Name);
        }

        public override void Display(StringBuilder builder, int tabs, IntegerSet sources, String? aliasName)
        {
            builder.Append("CTE ").Append(this.CTEResult.Source.Key);
            if (this.CTEResult.Alias != null)
                builder.Append(" AS ").Append(this.CTEResult.Alias.Name);
            builder.Append(" => ").Append(_Name);
        }

        protected override Boolean DoEquals(SelectExpression other)
        {
            if (other is SelectCTEToken token)
                return this.CTEResult.Equals(token.CTEResult) && this.Result.Equals(token.Result);
            return false;
        }
        protected override Int32 DoGetHashCode(Int32 @base)
        {
            @base ^= this.CTEResult.GetHashCode();
            @base ^= this.Result.GetHashCode();
            return @base;
        }
    }
}
