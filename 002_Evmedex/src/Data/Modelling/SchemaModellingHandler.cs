/*
 * Provides the default schema handler, which always registers the current schema in the database,
 * and an ignore handler that claims a schema by name without creating anything. The ignore handler
 * returns true with a null schema, which ends the chain so the default never adds the schema. Any
 * other name returns false and passes the schema on to later handlers.
 */
using System;

namespace Evmedex.Data.Modelling
{
    internal class SchemaModellingHandler : ISchemaModellingHandler
    {
        /// <summary>
        /// 初始化 <see cref="SchemaModellingHandler"/> 实例。
        /// </summary>
        public SchemaModellingHandler()
        {
        }

        /// <inheritdoc />
        public virtual void Initialize(ISchemasLoader schemasLoader, ISQLSession session)
        {
        }

        /// <inheritdoc />
        public virtual bool Handle(ISchemaModellingContext context, out SchemaDefinition schema)
        {
            // Always returns true, so when used as the fallback it decides every schema left
            // unclaimed.
            schema = context.CurrentDatabase.Schemas.Add(context.CurrentSchemaId, context.CurrentSchemaName, context.CurrentSchemaComment);
            return true;
        }

        /// <summary>
        /// 建立模式建模忽略器。
        /// </summary>
        /// <param name="schemaName">指定需要忽略的模式名称。</param>
        /// <returns>返回模式建模处理器。</returns>
        public static ISchemaModellingHandler Ignore(string schemaName)
        {
            // Factory used by AddIgnoreSchema to build an ignore handler for one name.
            return new IgnoreSchemaModellingHandler(schemaName);
        }
    }

    /// <summary>
    /// 模式建模忽略处理器。
    /// </summary>
    internal sealed class IgnoreSchemaModellingHandler : SchemaModellingHandler
    {
        /// <summary>
        /// Compared with the current schema name without regard to case.
        /// </summary>
        private readonly string _SchemaName;

        /// <summary>
        /// 初始化 <see cref="IgnoreSchemaModellingHandler"/> 实例。
        /// </summary>
        /// <param name="schemaName">需要被忽略的模式名称。</param>
        public IgnoreSchemaModellingHandler(string schemaName)
        {
            _SchemaName = schemaName;
        }

        /// <inheritdoc />
        public override bool Handle(ISchemaModellingContext context, out SchemaDefinition schema)
        {
            // True with a null schema means the schema is claimed and skipped; false lets the next
            // handler decide.
            schema = null;
            if (string.Equals(context.CurrentSchemaName, _SchemaName, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return false;
        }
    }
}
