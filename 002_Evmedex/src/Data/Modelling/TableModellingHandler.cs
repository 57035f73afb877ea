/*
 * Provides the base table handler, which defers to the context's own TryHandle, and two ignore
 * handlers that claim tables by an exact schema and table name or by a regex. Both ignore handlers
 * return true with a null virtual table on a match, which stops the handler chain so the table is
 * not modelled. On no match they return false and later handlers, or the default, decide.
 */
using System;
using System.Text.RegularExpressions;

namespace Evmedex.Data.Modelling
{
    internal class TableModellingHandler : ITableModellingHandler
    {
        /// <summary>
        /// 初始化 <see cref="TableModellingHandler"/> 实例。
        /// </summary>
        public TableModellingHandler()
        {
        }

        /// <inheritdoc />
        public virtual void Initialize(IModeler modeler, ISchemasLoader schemasLoader, ISQLSession session)
        {
        }

        /// <inheritdoc />
        public virtual bool Handle(ITableModellingContext context, out VirtualTableDefinition virtualTable)
        {
            // The result and the output table come entirely from the context.
            return context.TryHandle(out virtualTable);
        }
    }

    /// <summary>
    /// 表建模忽略处理器。
    /// </summary>
    internal sealed class IgnoreTableModellingHandler : TableModellingHandler
    {
        /// <summary>
        /// Both names are compared without regard to case.
        /// </summary>
        private readonly string _SchemaName;
        private readonly string _TableName;

        /// <summary>
        /// 初始化 <see cref="IgnoreTableModellingHandler"/> 实例。
        /// </summary>
        /// <param name="schemaName">需要被忽略的模式名称。</param>
        /// <param name="tableName">需要被忽略的表名称。</param>
        public IgnoreTableModellingHandler(string schemaName, string tableName)
        {
            _SchemaName = schemaName;
            _TableName = tableName;
        }

        /// <inheritdoc />
        public override bool Handle(ITableModellingContext context, out VirtualTableDefinition virtualTable)
        {
            virtualTable = null;
            // A null current schema gives a null name, which equals only a null _SchemaName.
            if (string.Equals(context.CurrentSchema?.Name, _SchemaName, StringComparison.OrdinalIgnoreCase))
            {
                // The schema matched, so the table is claimed only if its name matches too.
                return string.Equals(context.CurrentTableName, _TableName, StringComparison.OrdinalIgnoreCase);
            }
            return false;
        }
    }

    internal sealed class RegexIgnoreTableModellingHandler : TableModellingHandler
    {
        private readonly Regex _Regex;

        /// <summary>
        /// 初始化 <see cref="RegexIgnoreTableModellingHandler"/> 实例。
        /// </summary>
        /// <param name="regexPattern">使用正则表达式匹配需要被忽略的表。</param>
        public RegexIgnoreTableModellingHandler(string regexPattern)
        {
            // Uses the same options as the regex table set handler, so patterns behave alike in
            // both.
            _Regex = new Regex(regexPattern, RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
        }

        /// <inheritdoc />
        public override bool Handle(ITableModellingContext context, out VirtualTableDefinition virtualTable)
        {
            virtualTable = null;
            // Tested against "schema.table"; for example, ^audit\. also matches "AUDIT.Events"
            // because case is ignored.
            return _Regex.IsMatch($"{context.CurrentSchema?.Name}.{context.CurrentTableName}");
        }
    }
}
