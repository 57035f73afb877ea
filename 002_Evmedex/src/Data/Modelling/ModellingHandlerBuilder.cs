/*
 * Collects schema and table modelling handlers in the order they are registered, then wraps them
 * in one handler that tries each in turn and falls back to a default when none claims the item.
 * Build copies the lists into arrays, so handlers added after Build are not seen by a handler
 * already built. Initialize passes the loader and session to every registered handler and must run
 * before Handle, because some table handlers (the usage table set) load the data that Handle
 * depends on. For each schema or table, the first handler whose Handle returns true decides the
 * outcome, and the handlers after it are not asked.
 */
using System.Collections.Generic;
using System.Linq;

namespace Evmedex.Data.Modelling
{
    /// <summary>
    /// 建模处理器构建器。
    /// </summary>
    internal sealed class ModellingHandlerBuilder : IModellingHandlerBuilder
    {
        /// <summary>
        /// Registration order is the order handlers are tried, so a handler added earlier takes
        /// precedence over one added later for the same schema or table.
        /// </summary>
        private readonly List<ISchemaModellingHandler> _SchemaModellingHandlers = new List<ISchemaModellingHandler>();
        private readonly List<ITableModellingHandler> _TableModellingHandlers = new List<ITableModellingHandler>();

        /// <summary>
        /// 获取默认建模处理器，该建模处理器不会进行任何额外处理。
        /// </summary>
        public static readonly IModellingHandler DefaultModellingHandler = new InternalModellingHandler([], []);

        /// <inheritdoc />
        public IModellingHandlerBuilder Add(ISchemaModellingHandler schemaModellingHandler)
        {
            // Returns the builder itself so registrations can be chained.
            _SchemaModellingHandlers.Add(schemaModellingHandler);
            return this;
        }

        /// <inheritdoc />
        public IModellingHandlerBuilder Add(ITableModellingHandler tableModellingHandler)
        {
            // Table handlers are kept separately from schema handlers; Handle for a table only
            // ever walks this list.
            _TableModellingHandlers.Add(tableModellingHandler);
            return this;
        }

        /// <inheritdoc />
        public IModellingHandler Build(IModeler modeller)
        {
            // The constructor copies both lists with ToArray, so the returned handler holds a
            // snapshot of the registrations made so far.
            return new InternalModellingHandler(_SchemaModellingHandlers, _TableModellingHandlers);
        }

        /// <summary>
        /// 内部建模处理器。
        /// </summary>
        private sealed class InternalModellingHandler : IModellingHandler
        {
            /// <summary>
            /// Fixed at construction and walked in order on every Handle call.
            /// </summary>
            private readonly ISchemaModellingHandler[] _SchemaModellingHandlers;
            private readonly ITableModellingHandler[] _TableModellingHandlers;
            /// <summary>
            /// Fallbacks used only when no registered handler returns true; they add the schema or
            /// defer to the context.
            /// </summary>
            private readonly ISchemaModellingHandler _DefaultSchemaModellingHandler;
            private readonly ITableModellingHandler _DefaultTableModellingHandler;

            /// <summary>
            /// 初始化 <see cref="InternalModellingHandler"/> 实例。
            /// 默认情况下，<see cref = "InternalModellingHandler" /> 不会进行任何额外处理。 
            /// 如果需要进行额外处理，请使用 <see cref="ModellingHandlerBuilderExtension.AddIgnoreSchema(IModellingHandlerBuilder,string)"/> 添加相关的建模处理器或自行实现建模处理器。
            /// </summary>
            public InternalModellingHandler(IEnumerable<ISchemaModellingHandler> schemaModellingHandlers, IEnumerable<ITableModellingHandler> tableModellingHandlers)
            {
                _SchemaModellingHandlers = schemaModellingHandlers.ToArray();
                _TableModellingHandlers = tableModellingHandlers.ToArray();
                // The default handlers are created per instance, so each built handler has its own
                // fallbacks.
                _DefaultSchemaModellingHandler = new SchemaModellingHandler();
                _DefaultTableModellingHandler = new TableModellingHandler();
            }

            /// <inheritdoc />
            public void Initialize(IModeler modeler, ISchemasLoader schemasLoader, ISQLSession session)
            {
                // Schema handlers are initialized before table handlers; only table handlers
                // receive the modeler.
                foreach (ISchemaModellingHandler schemaModellingHandler in _SchemaModellingHandlers)
                {
                    schemaModellingHandler.Initialize(schemasLoader, session);
                }
                foreach (ITableModellingHandler tableModellingHandler in _TableModellingHandlers)
                {
                    tableModellingHandler.Initialize(modeler, schemasLoader, session);
                }
            }

            /// <inheritdoc />
            public bool Handle(ISchemaModellingContext context, out SchemaDefinition schema)
            {
                // For example, with an ignore handler for schema "audit" registered first, schema
                // "audit" gets true with a null schema and stops here, so the default never adds
                // it to the database.
                foreach (ISchemaModellingHandler schemaModellingHandler in _SchemaModellingHandlers)
                {
                    if (schemaModellingHandler.Handle(context, out schema))
                    {
                        return true;
                    }
                }
                // Reached only when no registered handler claimed the schema; the default always
                // adds it and returns true.
                return _DefaultSchemaModellingHandler.Handle(context, out schema);
            }

            /// <inheritdoc />
            public bool Handle(ITableModellingContext context, out VirtualTableDefinition virtualTable)
            {
                // The first table handler returning true wins; an ignore handler returns true with
                // a null table, which skips the table entirely.
                foreach (ITableModellingHandler tableModellingHandler in _TableModellingHandlers)
                {
                    if (tableModellingHandler.Handle(context, out virtualTable))
                    {
                        return true;
                    }
                }
                // With no match, the result comes from the context's own TryHandle through the
                // base table handler.
                return _DefaultTableModellingHandler.Handle(context, out virtualTable);
            }
        }
    }
}
