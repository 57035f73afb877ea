/*
 * Contracts for customising modelling. DefaultValueKind classifies column defaults.
 * IModellingHandler is initialised with a modeler, a schema loader and a session, then offers
 * schema and virtual-table definitions through bool-returning Handle methods with out parameters.
 * The builder collects separate schema and table handlers. ISQLSymbolBuilder parses and formats
 * schema.table and alias.column symbols.
 */
using System.Diagnostics.CodeAnalysis;

namespace Evmedex.Data.Modelling;

public enum DefaultValueKind
{
    None,
    /// <summary>
    /// 序列（实现可能使用做自增字段）
    /// </summary>
    Sequence,
    /// <summary>
    /// 表达式
    /// </summary>
    Expresion,
    /// <summary>
    /// 数据库函数
    /// </summary>
    Function,
    /// <summary>
    /// 字面量
    /// </summary>
    Literal
}

public interface IModellingHandler
{
    void Initialize(IModeler modeler, ISchemasLoader schemasLoader, ISQLSession session);
    /// <summary>
    /// Each Handle returns bool and gives its definition through an out parameter.
    /// </summary>
    bool Handle(ISchemaModellingContext context, out SchemaDefinition schema);
    bool Handle(ITableModellingContext context, out VirtualTableDefinition virtualTable);
}

public interface IModellingHandlerBuilder
{
    IModellingHandlerBuilder Add(ISchemaModellingHandler schemaModellingHandler);
    IModellingHandlerBuilder Add(ITableModellingHandler tableModellingHandler);
}

public interface IRegexTableSetRuler
{
    IRegexTableSetRuler AddTag(int groupIndex, string tagName, DataType tagType, string tagComment);
}

public interface ISQLSymbolBuilder
{
    /// <summary>
    /// When TryResolve returns true, the table or column out value is non-null, as
    /// NotNullWhen(true) declares.
    /// </summary>
    bool TryResolveTableSymbol(string symbol, out string schema, [NotNullWhen(true)] out string? table);
    bool TryResolveColumnSymbol(string symbol, out string alias, [NotNullWhen(true)] out string? column);
    string BuildTableSymbol(string schema, string table);
    string BuildColumnSymbol(string alias, string column);
}
