/*
 * Turns a database model (databases, their schemas, and each schema's tables, views and table sets
 * with columns, keys, relations, tags and subtables) into an XML tree, and rebuilds that model
 * from such a tree. Save calls BuildElement, which walks Databases depth-first, adding one element
 * per model object and writing optional attributes only when they carry a value. The static Load
 * methods wrap an IModeler in an empty DataScheme and pass the parsed root to the private Load.
 * That method reads the same element layout back and asks the modeler to turn stored type names
 * into data types. Relations are resolved in a second pass for each database, after every schema's
 * tables exist, because a relation may point at a table that is read later.
 */
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Xml.Linq;
using Evmedex.Utils;

namespace Evmedex.Data.Modelling;

/// <summary>
/// Holds the Databases collection and the IModeler used to resolve data types. Both are set once,
/// at construction.
/// </summary>
public sealed class DataScheme
{
    /// <summary>
    /// The modeler is stored first, and the collection receives this instance as its owner, so
    /// databases added later belong to this scheme.
    /// </summary>
    public DataScheme(IModeler modeller)
    {
        Modeler = modeller;
        Databases = new(this);
    }

    /// <summary>
    /// Builds a fresh tree on every call, so each Save reflects the model as it is at that moment.
    /// Each child element is added to its parent right after it is created and gets its attributes
    /// afterwards. This works because LINQ to XML keeps a parentless element by reference when it
    /// is added, rather than cloning it.
    /// </summary>
    private XElement BuildElement()
    {
        // This fixed namespace is put on every element name. Load does not check it; it adopts
        // whatever namespace the root element carries.
        XNamespace ns = "http://schemas.evmedex.com/data/2020/01/scheme";

        // The provider name is recorded on the root. The null-forgiving operator lets a null name
        // reach XAttribute, which throws ArgumentNullException.
        var scheme = new XElement(ns + "scheme", new XAttribute("provider", Modeler.Provider.Name!));

        // Databases, schemas and their members are written in collection enumeration order. Only
        // columns are re-sorted, by Index.
        foreach (var database in Databases)
        {
            var databaseElement = new XElement(ns + "database"
                , new XAttribute("id", database.Id)
                , new XAttribute("name", database.Name));

            scheme.Add(databaseElement);

            if (!string.IsNullOrEmpty(database.Comment))
                databaseElement.Add(new XAttribute("comment", database.Comment));

            if (database.Properties.Count > 0)
            {
                // Entries whose value is null are filtered out, because XAttribute throws on a
                // null value. The property blocks below filter the same way.
                databaseElement.Add(new XElement(ns + "properties", database.Properties.AllKeys
                    .Where(k => database.Properties[k] is not null)
                    .Select(k => new XElement(ns + "property", new XAttribute("name", k), new XAttribute("value", database.Properties[k]!))))
                );
            }

            // The schemas container is written even when a database has no schemas. Load
            // dereferences it with the null-forgiving operator and would throw
            // NullReferenceException if it were absent.
            var schemas = new XElement(ns + "schemas");

            databaseElement.Add(schemas);

            foreach (var schema in database.Schemas)
            {
                var schemaElement = new XElement(ns + "schema", new XAttribute("id", schema.Id));

                schemas.Add(schemaElement);

                if (!string.IsNullOrEmpty(schema.Name))
                    schemaElement.Add(new XAttribute("name", schema.Name));

                if (!string.IsNullOrEmpty(schema.Comment))
                    schemaElement.Add(new XAttribute("comment", schema.Comment));

                // Tables, views and table sets all go into this one container. Load tells them
                // apart by element name: table, view or tableset.
                var tables = new XElement(ns + "tables");

                schemaElement.Add(tables);

                foreach (var table in schema.Tables)
                {
                    var le = new XElement(ns + "table", new XAttribute("id", table.Id));

                    tables.Add(le);

                    if (!string.IsNullOrEmpty(table.Name))
                        le.Add(new XAttribute("name", table.Name));

                    if (!string.IsNullOrEmpty(table.Symbol))
                        le.Add(new XAttribute("symbol", table.Symbol));

                    if (!string.IsNullOrEmpty(table.Comment))
                        le.Add(new XAttribute("comment", table.Comment));

                    if (table.Properties.Count > 0)
                    {
                        le.Add(new XElement(ns + "properties", table.Properties.AllKeys
                            .Where(k => table.Properties[k] is not null)
                            .Select(k => new XElement(ns + "property", new XAttribute("name", k), new XAttribute("value", table.Properties[k]!))))
                        );
                    }

                    // Written even for a table with no columns, because Load requires a columns
                    // child on every table.
                    var te = new XElement(ns + "columns");

                    le.Add(te);

                    // Sorting by Index makes the output order independent of collection order; for
                    // example, columns with Index 2, 0, 1 are written as 0, 1, 2. The index value
                    // itself is stored too, because primary keys and relations refer to columns by
                    // it.
                    foreach (var column in table.Columns.OrderBy(c => c.Index))
                    {
                        var coe = new XElement(ns + "column"
                            , new XAttribute("id", column.Id)
                            , new XAttribute("name", column.Name)
                            , new XAttribute("index", column.Index));

                        te.Add(coe);

                        if (!string.IsNullOrEmpty(column.Symbol))
                            coe.Add(new XAttribute("symbol", column.Symbol));

                        // type holds the data type name that Load hands to
                        // Modeler.ResolveDataType, and mapTo records the symbol of the type's
                        // accessor.
                        coe.Add(new XAttribute("type", column.DataType.Name));

                        coe.Add(new XAttribute("mapTo", column.DataType.Accessor.Symbol));

                        // Boolean flags are written only when true, and Load defaults them to
                        // false. An absent attribute therefore means the same as false.
                        if (column.DataType.IsAutoInc)
                            coe.Add(new XAttribute("autoInc", true));

                        if (column.DataType.IsNullable)
                            coe.Add(new XAttribute("nullable", true));

                        // The default attribute is written for table columns only; the view and
                        // table set column loops below leave it out.
                        if (!string.IsNullOrEmpty(column.Default))
                            coe.Add(new XAttribute("default", column.Default));

                        if (!string.IsNullOrEmpty(column.Comment))
                            coe.Add(new XAttribute("comment", column.Comment));
                    }

                    // Primary key members point at columns by Index rather than by id, so Load has
                    // to rebuild the columns before the key. Members are written in key order, not
                    // column order.
                    if (table.PrimaryKey is not null)
                    {
                        var pkElement = new XElement(ns + "primaryKey", new XAttribute("name", table.PrimaryKey.Name));

                        le.Add(pkElement);

                        if (!string.IsNullOrEmpty(table.PrimaryKey.Comment))
                            pkElement.Add(new XAttribute("comment", table.PrimaryKey.Comment));

                        var pkColumns = new XElement(ns + "columns");

                        pkElement.Add(pkColumns);

                        foreach (var key in table.PrimaryKey.Members)
                        {
                            var pkColum = new XElement(ns + "column", new XAttribute("index", key.Column.Index));

                            pkColumns.Add(pkColum);

                            // Ascending order is the implicit default, so only descending members
                            // carry the flag.
                            if (key.Ordering == Ordering.Descent)
                                pkColum.Add(new XAttribute("descent", true));
                        }
                    }

                    // Unlike columns, the relations container is omitted entirely when there are
                    // no relations. Load treats its absence as having no relations.
                    if (table.Relations.Count > 0)
                    {
                        var replations = new XElement(ns + "relations");

                        le.Add(replations);

                        foreach (var rel in table.Relations)
                        {
                            // Source and target columns are stored as space-separated indices. The
                            // target schema and table come from the first referenced column, so
                            // ReferenceTo must hold at least one column, and every target index is
                            // read against that table. Example: ReferenceFrom at indices 1 and 3,
                            // referencing indices 0 and 2, gives columns="1 3" and references="0
                            // 2". A null symbol becomes a null content item, which the XElement
                            // constructor ignores.
                            var reElement = new XElement(ns + "relation", new XAttribute("name", rel.Name)
                                , rel.Symbol is null ? null : new XAttribute("symbol", rel.Symbol)
                                , new XAttribute("columns", string.Join(" ", rel.ReferenceFrom.Select(c => c.Index)))
                                , new XAttribute("schema", rel.ReferenceTo[0].Table.Schema.Name)
                                , new XAttribute("table", rel.ReferenceTo[0].Table.Name)
                                , new XAttribute("references", string.Join(" ", rel.ReferenceTo.Select(c => c.Index))));

                            replations.Add(reElement);

                            if (!string.IsNullOrEmpty(rel.Comment))
                                reElement.Add(new XAttribute("comment", rel.Comment));
                        }
                    }
                }

                // Views are added to the same tables container after all of the schema's tables,
                // the same order in which Load reads them.
                foreach (var view in schema.Views)
                {
                    var ve = new XElement(ns + "view", new XAttribute("id", view.Id));

                    tables.Add(ve);

                    if (!string.IsNullOrEmpty(view.Name))
                        ve.Add(new XAttribute("name", view.Name));

                    if (!string.IsNullOrEmpty(view.Symbol))
                        ve.Add(new XAttribute("symbol", view.Symbol));

                    if (view.IsMaterialized)
                        ve.Add(new XAttribute("materialized", true));

                    if (!string.IsNullOrEmpty(view.Comment))
                        ve.Add(new XAttribute("comment", view.Comment));

                    if (view.Properties.Count > 0)
                    {
                        ve.Add(new XElement(ns + "properties", view.Properties.AllKeys
                            .Where(k => view.Properties[k] is not null)
                            .Select(k => new XElement(ns + "property", new XAttribute("name", k), new XAttribute("value", view.Properties[k]!))))
                        );
                    }

                    // The definition element is always written because Load dereferences it
                    // unconditionally. The script is wrapped in CDATA so SQL text with angle
                    // brackets or ampersands is stored without escaping, and Load reads it back
                    // through the element's Value.
                    var def = new XElement(ns + "definition");

                    ve.Add(def);

                    def.Add(new XCData(view.Script));
                    
                    var vce = new XElement(ns + "columns");

                    ve.Add(vce);

                    // View columns are written like table columns but without a default attribute.
                    foreach (var column in view.Columns.OrderBy(c => c.Index))
                    {
                        var vcoe = new XElement(ns + "column"
                            , new XAttribute("id", column.Id)
                            , new XAttribute("name", column.Name)
                            , new XAttribute("index", column.Index));

                        vce.Add(vcoe);

                        if (!string.IsNullOrEmpty(column.Symbol))
                            vcoe.Add(new XAttribute("symbol", column.Symbol));

                        vcoe.Add(new XAttribute("type", column.DataType.Name));

                        vcoe.Add(new XAttribute("mapTo", column.DataType.Accessor.Symbol));

                        if (column.DataType.IsAutoInc)
                            vcoe.Add(new XAttribute("autoInc", true));

                        if (column.DataType.IsNullable)
                            vcoe.Add(new XAttribute("nullable", true));

                        if (!string.IsNullOrEmpty(column.Comment))
                            vcoe.Add(new XAttribute("comment", column.Comment));
                    }
                }

                // Table sets come last in the shared container. Each one carries the same columns,
                // key and relations as a table, plus tags and subtables.
                foreach (var tableset in schema.TableSets)
                {
                    var tse = new XElement(ns + "tableset", new XAttribute("id", tableset.Id));

                    tables.Add(tse);

                    if (!string.IsNullOrEmpty(tableset.Name))
                        tse.Add(new XAttribute("name", tableset.Name));

                    if (!string.IsNullOrEmpty(tableset.Symbol))
                        tse.Add(new XAttribute("symbol", tableset.Symbol));

                    if (!string.IsNullOrEmpty(tableset.Comment))
                        tse.Add(new XAttribute("comment", tableset.Comment));

                    if (tableset.Properties.Count > 0)
                    {
                        tse.Add(new XElement(ns + "properties", tableset.Properties.AllKeys
                            .Where(k => tableset.Properties[k] is not null)
                            .Select(k => new XElement(ns + "property", new XAttribute("name", k), new XAttribute("value", tableset.Properties[k]!))))
                        );
                    }

                    var te = new XElement(ns + "columns");

                    tse.Add(te);

                    foreach (var column in tableset.Columns.OrderBy(c => c.Index))
                    {
                        var coe = new XElement(ns + "column"
                            , new XAttribute("id", column.Id)
                            , new XAttribute("name", column.Name)
                            , new XAttribute("index", column.Index));

                        te.Add(coe);

                        if (!string.IsNullOrEmpty(column.Symbol))
                            coe.Add(new XAttribute("symbol", column.Symbol));

                        coe.Add(new XAttribute("type", column.DataType.Name));

                        coe.Add(new XAttribute("mapTo", column.DataType.Accessor.Symbol));

                        if (column.DataType.IsAutoInc)
                            coe.Add(new XAttribute("autoInc", true));

                        if (column.DataType.IsNullable)
                            coe.Add(new XAttribute("nullable", true));

                        if (!string.IsNullOrEmpty(column.Comment))
                            coe.Add(new XAttribute("comment", column.Comment));
                    }

                    if (tableset.PrimaryKey is not null)
                    {
                        var pkElement = new XElement(ns + "primaryKey", new XAttribute("name", tableset.PrimaryKey.Name));

                        tse.Add(pkElement);

                        var pkColumns = new XElement(ns + "columns");

                        pkElement.Add(pkColumns);

                        foreach (var key in tableset.PrimaryKey.Members)
                        {
                            var pkColum = new XElement(ns + "column", new XAttribute("index", key.Column.Index));

                            pkColumns.Add(pkColum);

                            if (key.Ordering == Ordering.Descent)
                                pkColum.Add(new XAttribute("descent", true));
                        }
                    }

                    if (tableset.Relations.Count > 0)
                    {
                        var replations = new XElement(ns + "relations");

                        tse.Add(replations);

                        foreach (var rel in tableset.Relations)
                        {
                            var reElement = new XElement(ns + "relation", new XAttribute("name", rel.Name)
                                , rel.Symbol is null ? null : new XAttribute("symbol", rel.Symbol)
                                , new XAttribute("columns", string.Join(" ", rel.ReferenceFrom.Select(c => c.Index)))
                                , new XAttribute("schema", rel.ReferenceTo[0].Table.Schema.Name)
                                , new XAttribute("table", rel.ReferenceTo[0].Table.Name)
                                , new XAttribute("references", string.Join(" ", rel.ReferenceTo.Select(c => c.Index))));

                            replations.Add(reElement);

                            if (!string.IsNullOrEmpty(rel.Comment))
                                reElement.Add(new XAttribute("comment", rel.Comment));
                        }
                    }

                    // The tags and subtables containers are written even when empty, because Load
                    // dereferences both without a null check.
                    var tags = new XElement(ns + "tags");

                    tse.Add(tags);

                    // Tags store a type name plus size and scale instead of a mapTo symbol. Load
                    // passes those three values to TryResolveDataType.
                    foreach (var tag in tableset.Tags)
                    {
                        var tae = new XElement(ns + "tag", new XAttribute("name", tag.Name));

                        tags.Add(tae);

                        if (!string.IsNullOrEmpty(tag.Symbol))
                            tae.Add(new XAttribute("symbol", tag.Symbol));

                        tae.Add(new XAttribute("type", tag.DataType.Name));

                        // Size and scale are written only when they are present and greater than
                        // zero, so a size of 0 comes back as null on load. Example: Size 20 with
                        // Scale 0 writes size="20" and no scale attribute.
                        if (tag.DataType.Size.HasValue)
                            if (tag.DataType.Size.Value > 0)
                                tae.Add(new XAttribute("size", tag.DataType.Size.Value));

                        if (tag.DataType.Scale.HasValue)
                            if (tag.DataType.Scale.Value > 0)
                                tae.Add(new XAttribute("scale", tag.DataType.Scale.Value));

                        if (tag.DataType.IsNullable)
                            tae.Add(new XAttribute("nullable", true));

                        if (!string.IsNullOrEmpty(tag.Comment))
                            tae.Add(new XAttribute("comment", tag.Comment));
                    }

                    var subtables = new XElement(ns + "subtables");

                    tse.Add(subtables);

                    foreach (var subtable in tableset.Subtables)
                    {
                        var sube = new XElement(ns + "subtable", new XAttribute("id", subtable.Id), new XAttribute("name", subtable.Name));

                        subtables.Add(sube);

                        if (!string.IsNullOrEmpty(subtable.Comment))
                            sube.Add(new XAttribute("comment", subtable.Comment));

                        var tagvlues = new XElement(ns + "tagvalues");

                        sube.Add(tagvlues);

                        // Each tag value is keyed by tag name. Load looks that name up among the
                        // tags of the same table set.
                        foreach (var tagv in subtable.TagValues)
                        {
                            var tvEeement = new XElement(ns + "tagvalue", new XAttribute("tag", tagv.Tag.Name));

                            tagvlues.Add(tvEeement);

                            // A null value, or one that the tag's data type formats as null,
                            // leaves the value attribute off the tagvalue element.
                            if (tagv.Value is not null)
                            {
                                var val = tagv.Tag.DataType.ToString(tagv.Value);
                                if (val is not null)
                                    tvEeement.Add(new XAttribute("value", val));
                            }
                        }

                        if (subtable.Properties.Count > 0)
                        {
                            sube.Add(new XElement(ns + "properties", subtable.Properties.AllKeys
                                .Where(k => subtable.Properties[k] is not null)
                                .Select(k => new XElement(ns + "property", new XAttribute("name", k), new XAttribute("value", subtable.Properties[k]!))))
                            );
                        }
                    }
                }
            }
        }

        return scheme;
    }

    /// <summary>
    /// Expects the layout that BuildElement writes and appends to Databases. A database is added
    /// only after its relations resolve, so an exception part-way through keeps the databases
    /// already loaded and drops the current one.
    /// </summary>
    private void Load(XElement root)
    {
        // Every lookup uses the root's own namespace, so a document in any namespace loads as long
        // as all of its elements share it.
        var ns = root.Name.Namespace;

        foreach (var database in root.Elements(ns + "database"))
        {
            var properties = new NameValueCollection();
            var pElement = database.Element(ns + "properties");

            var databaseModel = new DatabaseDefinition(this, database.ReadAttribute("id"), database.ReadAttribute("name"), properties, database.ReadAttribute("comment"));

            if (pElement is not null)
            {
                foreach (var pe in pElement.Elements(ns + "property"))
                    databaseModel.Properties.Add(pe.ReadAttribute("name"), pe.ReadAttribute("value"));
            }

            // Relations are collected here and resolved only after every schema of this database
            // has been read, because a relation may name a table that has not been created yet.
            // Each entry pairs the owning table with its relations element.
            var joinings = new List<Tuple<TableDefinition, XElement>>();

            // The schemas, tables, columns, tags, subtables and tagvalues containers are required:
            // a missing one throws NullReferenceException through the null-forgiving dereference.
            foreach (var schema in database.Element(ns + "schemas")!.Elements(ns + "schema"))
            {                
                var schemaModel = databaseModel.Schemas.Add(schema.ReadAttribute("id"), schema.ReadAttribute("name"), schema.ReadAttribute("comment"));

                var tables = schema.Element(ns + "tables")!;

                foreach (var table in tables.Elements(ns + "table"))
                {
                    var tableModel = schemaModel.Tables.Add(table.ReadAttribute("id"), table.ReadAttribute("name"), table.ReadAttribute("symbol"), table.ReadAttribute("comment"));

                    var tProperties = table.Element(ns + "properties");
                    if (tProperties is not null)
                    {
                        foreach (var tpe in tProperties.Elements(ns + "property"))
                            tableModel.Properties.Add(tpe.ReadAttribute("name"), tpe.ReadAttribute("value"));
                    }

                    // Columns are loaded before the primary key and before the relation pass,
                    // because both look columns up by index.
                    foreach (var column in table.Element(ns + "columns")!.Elements(ns + "column"))
                    {
                        var autoInc = column.Attribute("autoInc", s => bool.Parse(s), false);
                        var nullable = column.Attribute("nullable", s => bool.Parse(s), false);
                        // The stored type name and the two flags go to the modeler, and the
                        // column's data type is taken from the Result of the returned value.
                        var dt = Modeler.ResolveDataType(column.ReadAttribute("type"), autoInc, nullable);

                        var dtm = dt.Result;

                        // The stored index is passed back as the column's index, which keeps the
                        // numbers that primary keys and relations refer to.
                        tableModel.Columns.Add(column.Attribute("index", s => int.Parse(s)), column.ReadAttribute("id"), column.ReadAttribute("name"), column.ReadAttribute("symbol"), dtm, column.ReadAttribute("default"), column.ReadAttribute("comment"));
                    }

                    var primaryKey = table.Element(ns + "primaryKey");
                    if (primaryKey is not null)
                    {
                        var name = primaryKey.ReadAttribute("name");

                        var members = new List<PrimaryKeyMember>();

                        foreach (var key in primaryKey.Element(ns + "columns")!.Elements(ns + "column"))
                        {
                            // A lookup that returns null is skipped, so a key naming an unknown
                            // index keeps only the members that resolve and does not fail.
                            var clm = tableModel.Columns[key.Attribute("index", s => int.Parse(s))];

                            if (clm is not null)
                            {
                                var order = Ordering.Ascent;

                                if (key.Attribute("descent", s => bool.Parse(s)))
                                    order = Ordering.Descent;

                                members.Add(new PrimaryKeyMember(clm, order));
                            }
                        }

                        tableModel.SetPrimaryKey(name, members.ToArray(), primaryKey.ReadAttribute("comment"));
                    }

                    var relations = table.Element(ns + "relations");
                    // Only tables that have a relations element are queued for the second pass.
                    if (relations is not null)
                        joinings.Add(Tuple.Create(tableModel, relations));
                }

                foreach (var view in tables.Elements(ns + "view"))
                {
                    // The script is the text of the required definition element, and materialized
                    // defaults to false when the attribute is absent.
                    var viewModel = schemaModel.Views.Add(view.ReadAttribute("id"), view.ReadAttribute("name"), view.ReadAttribute("symbol"), view.Element(ns + "definition")!.Value, view.Attribute("materialized", s => bool.Parse(s), false), view.ReadAttribute("comment"));
                    
                    var vProperties = view.Element(ns + "properties");
                    if (vProperties is not null)
                    {
                        foreach (var vpe in vProperties.Elements(ns + "property"))
                            viewModel.Properties.Add(vpe.ReadAttribute("name"), vpe.ReadAttribute("value"));
                    }

                    foreach (var column in view.Element(ns + "columns")!.Elements(ns + "column"))
                    {
                        var autoInc = column.Attribute("autoInc", s => bool.Parse(s), false);
                        var nullable = column.Attribute("nullable", s => bool.Parse(s), false);
                        var dt = Modeler.ResolveDataType(column.ReadAttribute("type"), autoInc, nullable);

                        var dtm = dt.Result;

                        viewModel.Columns.Add(column.Attribute("index", s => int.Parse(s)), column.ReadAttribute("id"), column.ReadAttribute("name"), column.ReadAttribute("symbol"), dtm, column.ReadAttribute("default"),column.ReadAttribute("comment"));
                    }
                }

                foreach (var tableset in tables.Elements(ns + "tableset"))
                {
                    var tsm = schemaModel.TableSets.Add(tableset.ReadAttribute("id"), tableset.ReadAttribute("name"), tableset.ReadAttribute("symbol"), tableset.ReadAttribute("comment"));
                    
                    var vProperties = tableset.Element(ns + "properties");
                    if (vProperties is not null)
                    {
                        foreach (var vpe in vProperties.Elements(ns + "property"))
                            tsm.Properties.Add(vpe.ReadAttribute("name"), vpe.ReadAttribute("value"));
                    }

                    // Tags are read before columns and subtables, because subtable tag values find
                    // their tag by name within this table set.
                    foreach (var tag in tableset.Element(ns + "tags")!.Elements(ns + "tag"))
                    {
                        var name = tag.ReadAttribute("name");
                        var tp = tag.ReadAttribute("type");
                        // A missing size or scale stays null, which matches BuildElement leaving
                        // out values that are not positive.
                        var size = tag.Attribute("size", s => (int?)int.Parse(s), null);
                        var scale = tag.Attribute("scale", s => (int?)int.Parse(s), null);
                        var nullable = tag.Attribute("nullable", s => bool.Parse(s), false);

                        // A tag type that the modeler cannot resolve aborts the whole load with an
                        // InvalidDataException that includes the type text.
                        if (Modeler.TryResolveDataType(tp, size, scale, !nullable, out var dt))
                        {
                            var symbol = tag.ReadAttribute("symbol");
                            var comment = tag.ReadAttribute("comment");

                            tsm.Tags.Add(name, symbol, dt, comment);
                        }
                        else
                        {
                            throw new InvalidDataException("无效的标签数据类型：" + tp);
                        }
                    }

                    foreach (var column in tableset.Element(ns + "columns")!.Elements(ns + "column"))
                    {
                        var autoInc = column.Attribute("autoInc", s => bool.Parse(s), false);
                        var nullable = column.Attribute("nullable", s => bool.Parse(s), false);
                        var dt = Modeler.ResolveDataType(column.ReadAttribute("type"), autoInc, nullable);

                        var dtm = dt.Result;

                        tsm.Columns.Add(column.Attribute("index", s => int.Parse(s)), column.ReadAttribute("id"), column.ReadAttribute("name"), column.ReadAttribute("symbol"), dtm, column.ReadAttribute("default"), column.ReadAttribute("comment"));
                    }

                    var primaryKey = tableset.Element(ns + "primaryKey");
                    if (primaryKey is not null)
                    {
                        var name = primaryKey.ReadAttribute("name");

                        var members = new List<PrimaryKeyMember>();

                        foreach (var key in primaryKey.Element(ns + "columns")!.Elements(ns + "column"))
                        {
                            var clm = tsm.Columns[key.Attribute("index", s => int.Parse(s))];

                            if (clm is not null)
                            {
                                var order = Ordering.Ascent;

                                if (key.Attribute("descent", s => bool.Parse(s)))
                                    order = Ordering.Descent;

                                members.Add(new PrimaryKeyMember(clm, order));
                            }
                        }

                        tsm.SetPrimaryKey(name, members.ToArray(), primaryKey.ReadAttribute("comment"));
                    }

                    var relations = tableset.Element(ns + "relations");
                    if (relations is not null)
                        joinings.Add(Tuple.Create((TableDefinition)tsm, relations));

                    foreach (var subtable in tableset.Element(ns + "subtables")!.Elements(ns + "subtable"))
                    {
                        var st = tsm.Subtables.Add(subtable.ReadAttribute("id"), subtable.ReadAttribute("name"), subtable.ReadAttribute("comment"));

                        foreach (var tagValue in subtable.Element(ns + "tagvalues")!.Elements(ns + "tagvalue"))
                        {
                            var tagName = tagValue.ReadAttribute("tag");
                            // A tag value whose name matches no tag on this table set is skipped
                            // silently. A value that the tag's type fails to parse throws
                            // InvalidCastException instead.
                            var tag = tsm.Tags[tagName];

                            if (tag is not null)
                            {
                                var value = tagValue.ReadAttribute("value");
                                if (tag.DataType.TryParseValue(value, out var val))
                                {
                                    st.TagValues.Add(tag, val);
                                }
                                else
                                {
                                    throw new InvalidCastException($"无效的{tag.DataType}类型的标签值：{value}");
                                }
                            }
                        }

                        var subtableProperties = subtable.Element(ns + "properties");
                        if (subtableProperties is not null)
                        {
                            foreach (var prop in subtableProperties.Elements(ns + "property"))
                                st.Properties.Add(prop.ReadAttribute("name"), prop.ReadAttribute("value"));
                        }
                    }
                }
            }

            // The first schema is the default target when a relation has no schema attribute.
            // First throws if the database has no schemas.
            var mainSchema = databaseModel.Schemas.First();

            // Index lists may be separated by spaces or commas, with a single separator between
            // indices; BuildElement writes spaces.
            var seps = new char[] { ' ', ',' };

            foreach (var l in joinings)
            {
                var rs = l.Item1.Relations;

                foreach (var re in l.Item2.Elements(ns + "relation"))
                {
                    // A schema attribute is resolved by name through this database's schema
                    // collection; without the attribute, mainSchema is used.
                    var schema = re.Attribute("schema", s => databaseModel.Schemas[s], mainSchema);

                    // The target table is found by name in that schema; if TryFind fails, the
                    // result is null.
                    var table = re.Attribute("table", s => schema.TryFind(s, out var t) ? t : null, null!);

                    // Source indices resolve against the owning table's columns, and target
                    // indices against the found table's columns, pairing by position. For example,
                    // columns="1 3" and references="0 2" link column 1 to 0 and column 3 to 2.
                    rs.Add(re.ReadAttribute("name"), re.ReadAttribute("symbol")
                        , re.ReadAttribute("columns").Split(seps).Select(c => l.Item1.Columns[int.Parse(c)]).ToArray()
                        , re.ReadAttribute("references").Split(seps).Select(c => table.Columns[int.Parse(c)]).ToArray()
                        , re.ReadAttribute("comment"));
                }
            }

            // The database joins the collection only after all of its relations are resolved.
            Databases.Add(databaseModel);
        }
    }

    /// <summary>
    /// Load uses this modeler to turn stored type names and flags into data types.
    /// </summary>
    internal IModeler Modeler { get; }

    /// <summary>
    /// Both Save overloads rebuild the tree from the current model. The file overload creates the
    /// file or overwrites an existing one.
    /// </summary>
    public void Save(string file) => BuildElement().Save(file);

    public void Save(Stream stream) => BuildElement().Save(stream);
    
    public DatabaseDefinitionCollection Databases { get; }

    /// <summary>
    /// Appends a header for each database: "-- " and the name, then " [comment]" when a comment
    /// exists, then a line break and an empty line. Example: Name "Sales" with Comment "main"
    /// appends "-- Sales [main]" followed by a blank line. The builder is only appended to, never
    /// cleared.
    /// </summary>
    public void BuildScripts(StringBuilder builder)
    {
        foreach (var db in Databases)
        {
            builder.Append("-- ").Append(db.Name);

            if (!string.IsNullOrEmpty(db.Comment))
                builder.Append(" [").Append(db.Comment).Append(']');

            builder.AppendLine().AppendLine();
        }
    }

    /// <summary>
    /// Parses the whole file into memory before building the model. Parse and model errors
    /// propagate, so no partly built DataScheme is returned.
    /// </summary>
    public static DataScheme Load(string file, IModeler modelProvider)
    {
        var so = new DataScheme(modelProvider);

        var schemeElement = XElement.Load(file);

        so.Load(schemeElement);

        return so;
    }

    /// <summary>
    /// Same steps as the file overload, but the XML is parsed from the given stream.
    /// </summary>
    public static DataScheme Load(Stream stream, IModeler modelProvider)
    {
        var so = new DataScheme(modelProvider);

        var schemeElement = XElement.Load(stream);

        so.Load(schemeElement);

        return so;
    }
}
