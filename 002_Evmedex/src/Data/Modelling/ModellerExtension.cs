/*
 * Builds a DatabaseDefinition from metadata that a schema loader reads over a SQL session, letting
 * a modelling handler turn each schema, table and view into definitions. CreateDatabaseInfo works
 * in a fixed order: schemas first so their definitions can be found by name, then tables with
 * their columns and primary key, then foreign keys as relations once every table exists, and views
 * last. Column and key data are loaded once and indexed by schema and table name, ignoring case.
 * GetDatabaseInfo builds the handler from a builder callback, and TryResolveDataType turns a name,
 * size and scale into a type name for the modeler.
 */
using System.Diagnostics.CodeAnalysis;
using Evmedex.Collections;

namespace Evmedex.Data.Modelling;

public static class ModellerExtension
{
    public static DatabaseDefinition CreateDatabaseInfo(this IModeler modeler, ISchemasLoader schemasLoader, ISQLSession session, IModellingHandler handler)
    {
        // The handler is initialized before any Handle call and sees the same modeler, loader and
        // session.
        handler.Initialize(modeler, schemasLoader, session);

        var dataScheme = new DataScheme(modeler);

        var databaseName = schemasLoader.LoadDatabaseInfo(session);

        // The database name is used as both the id and the name.
        var database = dataScheme.Databases.Add(databaseName.Name, databaseName.Name, databaseName.Properties);

        var modellerContext = new ModellingContext(modeler, database);

        var schemas = schemasLoader.LoadSchemaInfos(session).ToArray();
        foreach (var schema in schemas)
        {
            var smc = modellerContext.GetSchemaModellingContext(schema);
            // The handler's result is discarded; a schema's tables and views are processed below
            // only if database.Schemas then has an entry under the schema name they carry.
            _ = handler.Handle(smc, out _);
        }

        var tableses = schemasLoader.LoadTableInfos(session).GroupBy(t => t.SchemaName).ToArray();

        // Columns, primary keys and foreign keys are each fetched once and mapped by schema name,
        // then table name, with case-insensitive lookups.
        var tableColumns = schemasLoader.LoadTableColumnInfos(session).MGroupBy(c => c.SchemaName, c => c.TableName).MapBy(g => g.Key1, g => g.Key2, false, StringComparer.OrdinalIgnoreCase, StringComparer.OrdinalIgnoreCase);
        var tablePKeys = schemasLoader.LoadTablePKeyInfos(session).MGroupBy(c => c.SchemaName, c => c.TableName).MapBy(g => g.Key1, g => g.Key2, false, StringComparer.OrdinalIgnoreCase, StringComparer.OrdinalIgnoreCase);
        var tableFKeys = schemasLoader.LoadTableFKeyInfos(session).MGroupBy(c => c.SchemaName, c => c.TableName).MapBy(g => g.Key1, g => g.Key2, false, StringComparer.OrdinalIgnoreCase, StringComparer.OrdinalIgnoreCase);

        foreach (var tables in tableses)
        {
            if (database.Schemas.TryGet(tables.Key, out var schema))
            {
                foreach (var table in tables)
                {
                    var tmc = modellerContext.GetTableModellingContext(schema, table);
                    if (handler.Handle(tmc, out var drt))
                    {
                        // True only for a non-null definition with no columns; a definition the
                        // handler already filled keeps its columns and gets no primary key from
                        // here.
                        if (drt?.Columns.Count == 0)
                        {
                            var tb = drt.Name;
                            if (drt is TableSetDefinition ts)
                            {
                                // For a table set, columns and primary key are read under the
                                // first subtable's name; for example, subtables orders_a and
                                // orders_b take their columns from orders_a.
                                tb = ts.Subtables.First().Name;
                            }
                            // The lookup uses the definition's schema and table names, not those
                            // of the TableInfo.
                            if (tableColumns.TryGet(drt.Schema.Name, tb, out var tgs))
                            {
                                // Maps each column Index to its new definition so that the primary
                                // key indexes can be resolved.
                                var cols = new Dictionary<int, ColumnDefinition>();
                                foreach (var column in tgs)
                                {
                                    try
                                    {
                                        var ds = drt.Columns.Add(column.Index, column.Name, column.Name, null, column.ColumnDataType, column.Default, column.Comment);
                                        cols.Add(column.Index, ds);
                                    }
                                    catch (Exception ex)
                                    {
                                        // Logs which column failed before the exception is
                                        // rethrown.
                                        System.Diagnostics.Debug.WriteLine($"Add column error: {table.SchemaName}.{table.Name}.{column.Name}:{column.Index}");
                                        throw ex;
                                    }
                                }
                                if (tablePKeys.TryGet(drt.Schema.Name, tb, out var pkeys))
                                {
                                    // Only the first primary key entry for the table is used.
                                    var pk = pkeys.First();
                                    // Each key index must exist among the columns just added, or
                                    // the dictionary lookup throws; every member is ordered
                                    // ascending.
                                    drt.SetPrimaryKey(pk.Name, pk.KeyColumns.Select(i => cols[i]).Select(c => new PrimaryKeyMember(c, Ordering.Ascent)).ToArray(), pk.Comment);
                                }
                            }
                        }
                    }
                }
            }
        }

        // Relations are added only after all tables exist, so a key can refer to a table that was
        // handled later.
        foreach (var table in database.Schemas.SelectMany(s => s.Tables))
        {
            var tb = table.Name;
            if (table is TableSetDefinition ts)
            {
                tb = ts.Subtables.First().Name;
            }
            if (tableFKeys.TryGet(table.Schema.Name, tb, out var tgs))
            {
                // Every foreign key of the table is turned into a relation.
                foreach (var fk in tgs)
                {
                    // A foreign key whose source or referenced table is not in the database is
                    // skipped without error.
                    if (database.TryFind(fk.SchemaName, fk.TableName, out var relFromTb) && database.TryFind(fk.RefSchemaName, fk.RefTableName, out var relToTb))
                    {
                        // Columns are keyed by Index; a table with two columns sharing an Index
                        // makes ToDictionary throw.
                        var cols = relFromTb.Columns.ToDictionary(c => c.Index);
                        var fkCols = fk.KeyColumns.Select(i => cols[i]).ToArray();
                        cols = relToTb.Columns.ToDictionary(c => c.Index);
                        var fkRefCols = fk.RefKeyColumns.Select(i => cols[i]).ToArray();

                        // The relation is added to the referencing table, with the key name as
                        // both id and name.
                        relFromTb.Relations.Add(fk.Name, fk.Name, fkCols, fkRefCols, fk.Comment);
                    }
                }
            }
        }

        // Views are handled after tables and relations, and they get columns only, with no primary
        // key or relations.
        var viewses = schemasLoader.LoadViewInfos(session).GroupBy(t => t.SchemaName).ToArray();

        foreach (var tables in viewses)
        {
            if (database.Schemas.TryGet(tables.Key, out var schema))
            {
                foreach (var table in tables)
                {
                    var tmc = modellerContext.GetViewModellingContext(schema, table);
                    if (handler.Handle(tmc, out var drt))
                    {
                        if (drt != null)
                        {
                            // Unlike tables, views get columns whenever the handler returns a
                            // definition, even if that definition already has columns.
                            if (tableColumns.TryGet(drt.Schema.Name, drt.Name, out var tgs))
                            {
                                var cols = new Dictionary<int, ColumnDefinition>();
                                foreach (var column in tgs)
                                {
                                    cols.Add(column.Index, drt.Columns.Add(column.Index, column.Name, column.Name, null, column.ColumnDataType, column.Default, column.Comment));
                                }
                            }
                        }
                    }
                }
            }
        }

        return database;
    }

    /// <summary>
    /// Runs the optional callback on a fresh builder, builds a handler for this modeler and
    /// delegates to the GetDatabaseInfo overload that takes that handler.
    /// </summary>
    public static DatabaseDefinition GetDatabaseInfo(this IModeler modeler, ISQLSession session, Action<IModellingHandlerBuilder>? builderAction = null)
    {
        var builder = new ModellingHandlerBuilder();
        builderAction?.Invoke(builder);
        return modeler.GetDatabaseInfo(session, builder.Build(modeler));
    }

    public static bool TryResolveDataType(this IModeler modeler, string name, int? size, int? scale, bool isNotNull, [NotNullWhen(true)] out DataType? dataType)
    {
        string type_name;

        // Size and scale are appended in SQL style: decimal with size 10 and scale 2 gives
        // decimal(10,2), and varchar with size 50 gives varchar(50); a scale without a size is
        // ignored.
        if (size != null)
        {
            if (scale != null)
            {
                type_name = $"{name}({size.Value},{scale.Value})";
            }
            else
            {
                type_name = $"{name}({size.Value})";
            }
        }
        else
        {
            type_name = name;
        }

        // Nullability is the inverse of isNotNull; on failure, dataType is set to null and false
        // is returned.
        var result = modeler.ResolveDataType(type_name, false, !isNotNull);
        if (result.IsSuccess)
        {
            dataType = result.Result;
            return true;
        }
        dataType = null;
        return false;
    }
}
