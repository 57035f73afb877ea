/*
 * Converts a database model between in-memory definitions and an XML document, and can also emit a
 * short SQL-comment header for each database. BuildElement walks databases, then schemas, then
 * tables, views and tablesets, and writes them all into one namespaced tree; the Save overloads
 * write that tree out. The static Load overloads parse XML into a new DataScheme through the
 * private Load. That method rebuilds the definitions in document order and holds back relation
 * elements until every schema of the same database exists. The shared IModeler supplies the
 * provider name on save and turns type names back into data types on load.
 */
namespace Evmedex.Data.Modelling {
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Xml.Linq;

    using Amicable;
    using Evmedex.Utils;

    /// <summary>
    /// Owns the database collection and the modeler it was created with. Both are fixed at
    /// construction and read by the save and load paths.
    /// </summary>
    public sealed class DataScheme {

        public DataScheme(IModeler modeller) {
            this.Modeler = modeller;
            // The collection receives this instance so its definitions can reach back to the
            // scheme, for example to its Modeler.
            this.Databases = new(this);
        }

        /// <summary>
        /// 转换为配置简介的架构配置内容
        /// </summary>
        private XElement BuildElement() {
            // Every element is created in this namespace, so the root declares it as the default
            // namespace and no prefixes appear in the output. The loader reads the namespace from
            // the root instead of from this constant.
            XNamespace ns = "http://schemas.evmedex.com/data/2020/01/scheme";
            // The provider attribute records the modeler's provider name. Load does not read it
            // back.
            var root = new XElement(ns + "scheme"
                , new XAttribute("provider", this.Modeler.Provider.Name)
                );
            // Databases follow collection order. Each database element always carries id and name,
            // and carries a comment only when it is non-empty.
            foreach (var database in this.Databases) {
                var xdata = new XElement(ns + "database"
                    , new XAttribute("id", database.Id)
                    , new XAttribute("name", database.Name)
                    );
                root.Add(xdata);
                if (!String.IsNullOrEmpty(database.Comment)) {
                    xdata.Add(new XAttribute("comment", database.Comment));
                }
                // Properties with a null value are filtered out after the Count check. A
                // collection whose values are all null therefore still produces an empty
                // properties element.
                if (database.Properties.Count > 0) {
                    xdata.Add(new XElement(ns + "properties"
                        , database.Properties.AllKeys
                            .Where(k => database.Properties[k] != null)
                            .Select(k => new XElement(ns + "property", new XAttribute("name", k), new XAttribute("value", database.Properties[k])))
                        ));
                }
                // The schemas element is added even when the database has no schema, because Load
                // reads it without a null check.
                var xschemas = new XElement(ns + "schemas");
                xdata.Add(xschemas);
                foreach (var schema in database.Schemas) {
                    var xschema = new XElement(ns + "schema", new XAttribute("id", schema.Id));
                    xschemas.Add(xschema);
                    if (!String.IsNullOrEmpty(schema.Name)) {
                        xschema.Add(new XAttribute("name", schema.Name));
                    }
                    if (!String.IsNullOrEmpty(schema.Comment)) {
                        xschema.Add(new XAttribute("comment", schema.Comment));
                    }
                    // Tables, views and tablesets all go into this one tables element and are told
                    // apart only by element name. Load selects each kind by name, so their
                    // relative order in the file does not matter.
                    var xtables = new XElement(ns + "tables");
                    xschema.Add(xtables);

                    // Each table element always has an id. Name, symbol and comment are optional
                    // attributes, matching the four values Load passes to Tables.Add.
                    foreach (var table in schema.Tables) {
                        var xtable = new XElement(ns + "table"
                            , new XAttribute("id", table.Id)
                            );
                        xtables.Add(xtable);
                        if (!String.IsNullOrEmpty(table.Name)) {
                            xtable.Add(new XAttribute("name", table.Name));
                        }
                        if (!String.IsNullOrEmpty(table.Symbol)) {
                            xtable.Add(new XAttribute("symbol", table.Symbol));
                        }
                        if (!String.IsNullOrEmpty(table.Comment)) {
                            xtable.Add(new XAttribute("comment", table.Comment));
                        }
                        if (table.Properties.Count > 0) {
                            xtable.Add(new XElement(ns + "properties"
                                , table.Properties.AllKeys
                                    .Where(k => table.Properties[k] != null)
                                    .Select(k => new XElement(ns + "property", new XAttribute("name", k), new XAttribute("value", table.Properties[k])))
                                ));
                        }

                        var xcolumns = new XElement(ns + "columns");
                        xtable.Add(xcolumns);
                        // Columns are written sorted by Index, and the index is also stored as an
                        // attribute, so Load restores each index explicitly rather than from
                        // position. For example, columns with indexes 2, 0 and 1 are written in
                        // the order 0, 1, 2.
                        foreach (var column in table.Columns.OrderBy(c => c.Index)) {
                            var xcol = new XElement(ns + "column"
                                , new XAttribute("id", column.Id)
                                , new XAttribute("name", column.Name)
                                , new XAttribute("index", column.Index)
                                );
                            xcolumns.Add(xcol);
                            if (!String.IsNullOrEmpty(column.Symbol)) {
                                xcol.Add(new XAttribute("symbol", column.Symbol));
                            }
                            // The type name and the accessor symbol are always written. Load
                            // resolves the column type from the type attribute and the flags
                            // alone; it does not read mapTo.
                            xcol.Add(new XAttribute("type", column.DataType.Name));
                            xcol.Add(new XAttribute("mapTo", column.DataType.Accessor.Symbol));
                            // Boolean flags are written only when true. An absent autoInc or
                            // nullable attribute therefore stands for false in this format.
                            if (column.DataType.IsAutoInc) {
                                xcol.Add(new XAttribute("autoInc", true));
                            }
                            if (column.DataType.IsNullable) {
                                xcol.Add(new XAttribute("nullable", true));
                            }
                            if (!String.IsNullOrEmpty(column.Default)) {
                                xcol.Add(new XAttribute("default", column.Default));
                            }
                            if (!String.IsNullOrEmpty(column.Comment)) {
                                xcol.Add(new XAttribute("comment", column.Comment));
                            }
                        }

                        // A table's primary key refers to its columns by name. Tableset keys
                        // further down use column Index instead, and Load follows the same split.
                        if (table.PrimaryKey != null) {
                            var xPK = new XElement(ns + "primaryKey"
                                , new XAttribute("name", table.PrimaryKey.Name)
                                );
                            xtable.Add(xPK);
                            if (!String.IsNullOrEmpty(table.PrimaryKey.Comment)) {
                                xPK.Add(new XAttribute("comment", table.PrimaryKey.Comment));
                            }
                            var xmembers = new XElement(ns + "columns");
                            xPK.Add(xmembers);
                            foreach (var m in table.PrimaryKey.Members) {
                                var xmember = new XElement(ns + "column"
                                , new XAttribute("name", m.Column.Name)
                                );
                                xmembers.Add(xmember);
                                // Ascending order is the unmarked case; only descending members
                                // get the descent flag.
                                if (m.Ordering == Ordering.Descent) {
                                    xmember.Add(new XAttribute("descent", true));
                                }
                            }
                        }

                        // The relations element is left out when there are none. Load's null check
                        // on this element decides whether the table is queued for relation
                        // resolution.
                        if (table.Relations.Count > 0) {
                            var xrelations = new XElement(ns + "relations");
                            xtable.Add(xrelations);
                            foreach (var r in table.Relations) {
                                // A null Symbol yields null content, which XElement ignores, so
                                // the attribute is omitted; unlike the other optional attributes,
                                // an empty string is still written. The target schema and table
                                // come from the first referenced column, so ReferenceTo must not
                                // be empty. Column lists are space-joined names, for example
                                // columns A and B give "A B".
                                var x = new XElement(ns + "relation"
                                , new XAttribute("name", r.Name)
                                    , r.Symbol == null ? null : new XAttribute("symbol", r.Symbol)
                                , new XAttribute("columns", String.Join(" ", r.ReferenceFrom.Select(c => c.Name)))
                                , new XAttribute("schema", r.ReferenceTo[0].Table.Schema.Name)
                                , new XAttribute("table", r.ReferenceTo[0].Table.Name)
                                , new XAttribute("references", String.Join(" ", r.ReferenceTo.Select(c => c.Name)))
                                );
                                xrelations.Add(x);
                                if (!String.IsNullOrEmpty(r.Comment)) {
                                    x.Add(new XAttribute("comment", r.Comment));
                                }
                            }
                        }
                    }

                    // Views are written after all tables of the schema, into the same tables
                    // element as the tables.
                    foreach (var view in schema.Views) {
                        var xview = new XElement(ns + "view"
                            , new XAttribute("id", view.Id)
                            );
                        xtables.Add(xview);
                        if (!String.IsNullOrEmpty(view.Name)) {
                            xview.Add(new XAttribute("name", view.Name));
                        }
                        if (!String.IsNullOrEmpty(view.Symbol)) {
                            xview.Add(new XAttribute("symbol", view.Symbol));
                        }
                        if (view.IsMaterialized) {
                            xview.Add(new XAttribute("materialized", true));
                        }
                        if (!String.IsNullOrEmpty(view.Comment)) {
                            xview.Add(new XAttribute("comment", view.Comment));
                        }
                        if (view.Properties.Count > 0) {
                            xview.Add(new XElement(ns + "properties"
                                , view.Properties.AllKeys
                                    .Where(k => view.Properties[k] != null)
                                    .Select(k => new XElement(ns + "property", new XAttribute("name", k), new XAttribute("value", view.Properties[k])))
                                ));
                        }
                        // The view script is stored as CDATA, so SQL text containing angle
                        // brackets or ampersands stays unescaped. Load reads it back through the
                        // element's Value.
                        var xScript = new XElement(ns + "definition");
                        xview.Add(xScript);
                        xScript.Add(new XCData(view.Script));
                        var xcolumns = new XElement(ns + "columns");
                        xview.Add(xcolumns);
                        foreach (var column in view.Columns.OrderBy(c => c.Index)) {
                            var xcol = new XElement(ns + "column"
                                , new XAttribute("id", column.Id)
                                , new XAttribute("name", column.Name)
                                , new XAttribute("index", column.Index)
                                );
                            xcolumns.Add(xcol);
                            if (!String.IsNullOrEmpty(column.Symbol)) {
                                xcol.Add(new XAttribute("symbol", column.Symbol));
                            }
                            xcol.Add(new XAttribute("type", column.DataType.Name));
                            xcol.Add(new XAttribute("mapTo", column.DataType.Accessor.Symbol));
                            if (column.DataType.IsAutoInc) {
                                xcol.Add(new XAttribute("autoInc", true));
                            }
                            if (column.DataType.IsNullable) {
                                xcol.Add(new XAttribute("nullable", true));
                            }
                            if (!String.IsNullOrEmpty(column.Comment)) {
                                xcol.Add(new XAttribute("comment", column.Comment));
                            }
                        }
                    }

                    // Tablesets are written last. Beyond the table-like parts, they add tag
                    // declarations and subtables that hold a value per tag.
                    foreach (var ts in schema.TableSets) {
                        var xTableSet = new XElement(ns + "tableset"
                            , new XAttribute("id", ts.Id)
                            );
                        xtables.Add(xTableSet);
                        if (!String.IsNullOrEmpty(ts.Name)) {
                            xTableSet.Add(new XAttribute("name", ts.Name));
                        }
                        if (!String.IsNullOrEmpty(ts.Symbol)) {
                            xTableSet.Add(new XAttribute("symbol", ts.Symbol));
                        }
                        if (!String.IsNullOrEmpty(ts.Comment)) {
                            xTableSet.Add(new XAttribute("comment", ts.Comment));
                        }
                        if (ts.Properties.Count > 0) {
                            xTableSet.Add(new XElement(ns + "properties"
                                , ts.Properties.AllKeys
                                    .Where(k => ts.Properties[k] != null)
                                    .Select(k => new XElement(ns + "property", new XAttribute("name", k), new XAttribute("value", ts.Properties[k])))
                                ));
                        }

                        var xcolumns = new XElement(ns + "columns");
                        xTableSet.Add(xcolumns);
                        foreach (var column in ts.Columns.OrderBy(c => c.Index)) {
                            var xcol = new XElement(ns + "column"
                                , new XAttribute("id", column.Id)
                                , new XAttribute("name", column.Name)
                                , new XAttribute("index", column.Index)
                                );
                            xcolumns.Add(xcol);
                            if (!String.IsNullOrEmpty(column.Symbol)) {
                                xcol.Add(new XAttribute("symbol", column.Symbol));
                            }
                            xcol.Add(new XAttribute("type", column.DataType.Name));
                            xcol.Add(new XAttribute("mapTo", column.DataType.Accessor.Symbol));
                            if (column.DataType.IsAutoInc) {
                                xcol.Add(new XAttribute("autoInc", true));
                            }
                            if (column.DataType.IsNullable) {
                                xcol.Add(new XAttribute("nullable", true));
                            }
                            if (!String.IsNullOrEmpty(column.Comment)) {
                                xcol.Add(new XAttribute("comment", column.Comment));
                            }
                        }

                        // Tableset key members are stored by column Index. For example, a key over
                        // the columns with Index 0 and 3 gives two column elements, one with index
                        // 0 and one with index 3. No comment attribute is written for this key.
                        if (ts.PrimaryKey != null) {
                            var xPK = new XElement(ns + "primaryKey"
                                , new XAttribute("name", ts.PrimaryKey.Name)
                                );
                            xTableSet.Add(xPK);
                            var xmembers = new XElement(ns + "columns");
                            xPK.Add(xmembers);
                            foreach (var m in ts.PrimaryKey.Members) {
                                var xmember = new XElement(ns + "column"
                                , new XAttribute("index", m.Column.Index)
                                );
                                xmembers.Add(xmember);
                                if (m.Ordering == Ordering.Descent) {
                                    xmember.Add(new XAttribute("descent", true));
                                }
                            }
                        }

                        if (ts.Relations.Count > 0) {
                            var xrelations = new XElement(ns + "relations");
                            xTableSet.Add(xrelations);
                            foreach (var r in ts.Relations) {
                                // The layout matches table relations, except that both column
                                // lists hold Index values, for example "0 2" referencing "1 4".
                                // Load detects this form because the parent element is a tableset.
                                var x = new XElement(ns + "relation"
                                , new XAttribute("name", r.Name)
                                    , r.Symbol == null ? null : new XAttribute("symbol", r.Symbol)
                                , new XAttribute("columns", String.Join(" ", r.ReferenceFrom.Select(c => c.Index)))
                                , new XAttribute("schema", r.ReferenceTo[0].Table.Schema.Name)
                                , new XAttribute("table", r.ReferenceTo[0].Table.Name)
                                , new XAttribute("references", String.Join(" ", r.ReferenceTo.Select(c => c.Index)))
                                );
                                xrelations.Add(x);
                                if (!String.IsNullOrEmpty(r.Comment)) {
                                    x.Add(new XAttribute("comment", r.Comment));
                                }
                            }
                        }

                        // Each tag declares a name and a data type. Subtable tag values refer to
                        // tags by that name, so the name is what ties values back to their tag on
                        // load.
                        var xtags = new XElement(ns + "tags");
                        xTableSet.Add(xtags);
                        foreach (var tag in ts.Tags) {
                            var xtag = new XElement(ns + "tag"
                                , new XAttribute("name", tag.Name)
                                );
                            xtags.Add(xtag);
                            if (!String.IsNullOrEmpty(tag.Symbol)) {
                                xtag.Add(new XAttribute("symbol", tag.Symbol));
                            }
                            xtag.Add(new XAttribute("type", tag.DataType.Name));
                            // Size and scale are written only when present and positive; a zero or
                            // missing value leaves the attribute out.
                            if (tag.DataType.Size.HasValue && tag.DataType.Size.Value > 0) {
                                xtag.Add(new XAttribute("size", tag.DataType.Size.Value));
                            }
                            if (tag.DataType.Scale.HasValue && tag.DataType.Scale.Value > 0) {
                                xtag.Add(new XAttribute("scale", tag.DataType.Scale.Value));
                            }
                            if (tag.DataType.IsNullable) {
                                xtag.Add(new XAttribute("nullable", true));
                            }
                            if (!String.IsNullOrEmpty(tag.Comment)) {
                                xtag.Add(new XAttribute("comment", tag.Comment));
                            }
                        }

                        // The subtables element is always present, even when empty, because Load
                        // reads it without a null check. The same holds for the tags element
                        // above.
                        var xsubtables = new XElement(ns + "subtables");
                        xTableSet.Add(xsubtables);

                        // Each subtable always carries id and name. It may also carry a comment,
                        // and it has a list of tag values and optional properties.
                        foreach (var subtable in ts.Subtables) {
                            var xSubTable = new XElement(ns + "subtable"
                                , new XAttribute("id", subtable.Id)
                                , new XAttribute("name", subtable.Name)
                                );
                            xsubtables.Add(xSubTable);
                            if (!String.IsNullOrEmpty(subtable.Comment)) {
                                xSubTable.Add(new XAttribute("comment", subtable.Comment));
                            }
                            // A tagvalue element is written for every entry. Its value attribute
                            // appears only when the value is non-null and the tag's data type
                            // formats it to a non-null string. On load, whatever ReadAttribute
                            // yields is handed to TryParseValue.
                            var xtdatas = new XElement(ns + "tagvalues");
                            xSubTable.Add(xtdatas);
                            foreach (var td in subtable.TagValues) {
                                var xtdata = new XElement(ns + "tagvalue"
                                    , new XAttribute("tag", td.Tag.Name)
                                    );
                                xtdatas.Add(xtdata);
                                if (td.Value != null) {
                                    var textValue = td.Tag.DataType.ToString(td.Value);
                                    if (textValue != null) {
                                        xtdata.Add(new XAttribute("value", textValue));
                                    }
                                }
                            }
                            if (subtable.Properties.Count > 0) {
                                xSubTable.Add(new XElement(ns + "properties"
                                    , subtable.Properties.AllKeys
                                        .Where(k => subtable.Properties[k] != null)
                                        .Select(k => new XElement(ns + "property", new XAttribute("name", k), new XAttribute("value", subtable.Properties[k])))
                                    ));
                            }
                        }
                    }
                }
            }

            return root;
        }

        /// <summary>
        /// Rebuilds the definitions for each database element in three stages: first properties,
        /// then each schema's tables, views and tablesets with their columns, keys, tags and
        /// subtables, and finally the queued relations. Relations wait until the end because a
        /// relation may name a table in a schema that appears later in the document. The database
        /// is added to Databases only after its relations are resolved. An exception part-way
        /// therefore keeps earlier databases and drops the current one.
        /// </summary>
        private void Load(XElement root) {
            // The namespace is taken from the root rather than fixed. A document whose elements
            // all share another namespace URI, or none at all, is therefore read the same way.
            XNamespace ns = root.Name.Namespace;
            foreach (var data in root.Elements(ns + "database")) {
                var properties = new NameValueCollection();
                var dataProps = data.Element(ns + "properties");
                var databaseDef = new DatabaseDefinition(this
                    , data.ReadAttribute("id")
                    , data.ReadAttribute("name")
                    , properties
                    , data.ReadAttribute("comment")
                    );
                // The properties element is optional, matching BuildElement, which writes it only
                // for a non-empty collection.
                if (dataProps != null) {
                    foreach (var prop in dataProps.Elements(ns + "property")) {
                        databaseDef.Properties.Add(prop.ReadAttribute("name"), prop.ReadAttribute("value"));
                    }
                }

                // Collects every table or tableset that has a relations element, paired with that
                // element, for the resolution stage after all schemas of this database are built.
                var ptables = new List<Tuple<TableDefinition, XElement>>();
                var schemaElms = data.Element(ns + "schemas");
                // A database element must contain a schemas element, since its children are read
                // without a null check.
                foreach (var schemaElm in schemaElms.Elements(ns + "schema")) {
                    var schema = databaseDef.Schemas.Add(schemaElm.ReadAttribute("id")
                        , schemaElm.ReadAttribute("name")
                        , schemaElm.ReadAttribute("comment")
                        );
                    var tablesElm = schemaElm.Element(ns + "tables");
                    foreach (var table in tablesElm.Elements(ns + "table")) {
                        var tableDef = schema.Tables.Add(table.ReadAttribute("id")
                            , table.ReadAttribute("name")
                            , table.ReadAttribute("symbol")
                            , table.ReadAttribute("comment")
                            );
                        var props = table.Element(ns + "properties");
                        if (props != null) {
                            foreach (var prop in props.Elements(ns + "property")) {
                                tableDef.Properties.Add(prop.ReadAttribute("name"), prop.ReadAttribute("value"));
                            }
                        }
                        // The columns element is required. Each column's type is resolved by the
                        // modeler from the stored type name plus the autoInc and nullable flags,
                        // and its Result is used as the column type.
                        foreach (var column in table.Element(ns + "columns").Elements(ns + "column")) {
                            bool autoInc = column.Attribute<bool>("autoInc", s => Boolean.Parse(s));
                            bool nullable = column.Attribute<bool>("nullable", s => Boolean.Parse(s));
                            var ctxType = this.Modeler.ResolveDataType(column.ReadAttribute("type"), autoInc, nullable);
                            var ctx = ctxType.Result;
                            tableDef.Columns.Add(column.Attribute<int>("index", s => Int32.Parse(s))
                                , column.ReadAttribute("id")
                                , column.ReadAttribute("name")
                                , column.ReadAttribute("symbol")
                                , ctx
                                , column.ReadAttribute("default")
                                , column.ReadAttribute("comment")
                                );
                        }

                        var primaryKeyElm = table.Element(ns + "primaryKey");
                        if (primaryKeyElm != null) {
                            var pkName = primaryKeyElm.ReadAttribute("name");
                            var keyMembers = new List<PrimaryKeyMember>();
                            foreach (var memberElm in primaryKeyElm.Element(ns + "columns").Elements(ns + "column")) {
                                // Key members are matched to columns already added, by name. A
                                // name with no matching column is skipped without an error, so the
                                // key can end up with fewer members than the file lists, or with
                                // none.
                                var find = tableDef.Columns.FirstOrDefault(c => c.Name == memberElm.ReadAttribute("name"));
                                if (find != null) {
                                    var ordering = Ordering.Ascent;
                                    if (memberElm.Attribute<bool>("descent", s => Boolean.Parse(s))) {
                                        ordering = Ordering.Descent;
                                    }
                                    keyMembers.Add(new(find, ordering));
                                }
                            }
                            // SetPrimaryKey runs after all columns of the table exist, with
                            // whatever members matched.
                            tableDef.SetPrimaryKey(pkName, keyMembers.ToArray(), primaryKeyElm.ReadAttribute("comment"));
                        }
                        // Relations cannot be resolved yet because the referenced table may not be
                        // loaded, so the element is queued in ptables.
                        var relationsElm = table.Element(ns + "relations");
                        if (relationsElm != null) {
                            ptables.Add(Tuple.Create(tableDef, relationsElm));
                        }
                    }

                    // Views are read after all tables of the schema. The definition element is
                    // required, and its text becomes the view script.
                    foreach (var viewElm in tablesElm.Elements(ns + "view")) {
                        var view = schema.Views.Add(viewElm.ReadAttribute("id")
                                , viewElm.ReadAttribute("name")
                                , viewElm.ReadAttribute("symbol")
                                , viewElm.Element(ns + "definition").Value
                                , viewElm.Attribute<bool>("materialized", s => Boolean.Parse(s))
                                 , viewElm.ReadAttribute("comment")
                                );
                        var viewProps = viewElm.Element(ns + "properties");
                        if (viewProps != null) {
                            foreach (var prop in viewProps.Elements(ns + "property")) {
                                view.Properties.Add(prop.ReadAttribute("name"), prop.ReadAttribute("value"));
                            }
                        }

                        // View columns are rebuilt the same way as table columns: index, id, name,
                        // symbol, resolved type, default and comment.
                        foreach (var column in viewElm.Element(ns + "columns").Elements(ns + "column")) {
                            bool autoInc = column.Attribute<bool>("autoInc", s => Boolean.Parse(s));
                            bool nullable = column.Attribute<bool>("nullable", s => Boolean.Parse(s));
                            var ctxType = this.Modeler.ResolveDataType(column.ReadAttribute("type"), autoInc, nullable);
                            var ctx = ctxType.Result;
                            view.Columns.Add(column.Attribute<int>("index", s => Int32.Parse(s))
                                , column.ReadAttribute("id")
                                , column.ReadAttribute("name")
                                , column.ReadAttribute("symbol")
                                , ctx
                                , column.ReadAttribute("default")
                                , column.ReadAttribute("comment")
                                );
                        }
                    }

                    // Tablesets are read after views. Tags are read before columns and subtables
                    // because subtable tag values look tags up by name.
                    foreach (var tableset in tablesElm.Elements(ns + "tableset")) {
                        var tableSet = schema.TableSets.Add(tableset.ReadAttribute("id")
                                , tableset.ReadAttribute("name")
                                , tableset.ReadAttribute("symbol")
                                , tableset.ReadAttribute("comment")
                                );

                        var props = tableset.Element(ns + "properties");
                        if (props != null) {
                            foreach (var prop in props.Elements(ns + "property")) {
                                tableSet.Properties.Add(prop.ReadAttribute("name"), prop.ReadAttribute("value"));
                            }
                        }

                        foreach (var tagElm in tableset.Element(ns + "tags").Elements(ns + "tag")) {
                            var tagName = tagElm.ReadAttribute("name");
                            var tagType = tagElm.ReadAttribute("type");
                            var tagSize = tagElm.Attribute<int?>("size", s => Int32.Parse(s));
                            var tagScale = tagElm.Attribute<int?>("scale", s => Int32.Parse(s));
                            var tagNullable = tagElm.Attribute<bool>("nullable", s => Boolean.Parse(s));
                            // Tag types go through TryResolveDataType with the size, the scale and
                            // the inverted nullable flag. A type name that cannot be resolved
                            // stops the whole load with InvalidDataException.
                            if (this.Modeler.TryResolveDataType(tagType, tagSize, tagScale, !tagNullable, out var dt)) {
                                var tagSymbol = tagElm.ReadAttribute("symbol");
                                var tagComment = tagElm.ReadAttribute("comment");
                                tableSet.Tags.Add(tagName, tagSymbol, dt, tagComment);
                            }
                            else {
                                throw new InvalidDataException("无效的标签数据类型：" + tagType);
                            }
                        }

                        foreach (var column in tableset.Element(ns + "columns").Elements(ns + "column")) {
                            bool autoInc = column.Attribute<bool>("autoInc", s => Boolean.Parse(s));
                            bool nullable = column.Attribute<bool>("nullable", s => Boolean.Parse(s));
                            var ctxType = this.Modeler.ResolveDataType(column.ReadAttribute("type"), autoInc, nullable);
                            var ctx = ctxType.Result;
                            tableSet.Columns.Add(column.Attribute<int>("index", s => Int32.Parse(s))
                                , column.ReadAttribute("id")
                                , column.ReadAttribute("name")
                                , column.ReadAttribute("symbol")
                                , ctx
                                , column.ReadAttribute("default")
                                , column.ReadAttribute("comment")
                                );
                        }
                        // Tableset key members are found through the column collection's integer
                        // indexer with the stored index, matching the index form BuildElement
                        // writes. A null result skips the member.
                        var primaryKeyElm = tableset.Element(ns + "primaryKey");
                        if (primaryKeyElm != null) {
                            var pkName = primaryKeyElm.ReadAttribute("name");
                            var keyMembers = new List<PrimaryKeyMember>();
                            foreach (var memberElm in primaryKeyElm.Element(ns + "columns").Elements(ns + "column")) {
                                var find = tableSet.Columns[memberElm.Attribute<int>("index", s => Int32.Parse(s))];
                                if (find != null) {
                                    var ordering = Ordering.Ascent;
                                    if (memberElm.Attribute<bool>("descent", s => Boolean.Parse(s))) {
                                        ordering = Ordering.Descent;
                                    }
                                    keyMembers.Add(new(find, ordering));
                                }
                            }
                            tableSet.SetPrimaryKey(pkName, keyMembers.ToArray(), primaryKeyElm.ReadAttribute("comment"));
                        }
                        // The tableset is queued as a TableDefinition alongside plain tables. The
                        // resolution stage recognises it by its element's parent name.
                        var relationsElm = tableset.Element(ns + "relations");
                        if (relationsElm != null) {
                            ptables.Add(Tuple.Create<TableDefinition, XElement>(tableSet, relationsElm));
                        }

                        foreach (var subTableElm in tableset.Element(ns + "subtables").Elements(ns + "subtable")) {
                            var subTable = tableSet.Subtables.Add(subTableElm.ReadAttribute("id")
                                , subTableElm.ReadAttribute("name")
                                , subTableElm.ReadAttribute("comment"));

                            // Each tag value is matched to a declared tag by name, and if the
                            // lookup yields null the entry is skipped. If a found tag's data type
                            // cannot parse the stored text, the load aborts with
                            // InvalidCastException naming the type and the text.
                            foreach (var tdataElm in subTableElm.Element(ns + "tagvalues").Elements(ns + "tagvalue")) {
                                var tag = tableSet.Tags[tdataElm.ReadAttribute("tag")];
                                if (tag != null) {
                                    var value = tdataElm.ReadAttribute("value");
                                    if (tag.DataType.TryParseValue(value, out object dvalue)) {
                                        subTable.TagValues.Add(tag, dvalue);
                                    }
                                    else {
                                        throw new InvalidCastException($"无效的{tag.DataType}类型的标签值：{value}");
                                    }
                                }
                            }
                            var subProps = subTableElm.Element(ns + "properties");
                            if (subProps != null) {
                                foreach (var prop in subProps.Elements(ns + "property")) {
                                    subTable.Properties.Add(prop.ReadAttribute("name"), prop.ReadAttribute("value"));
                                }
                            }
                        }
                    }
                }

                // The first schema of the database is the fallback for relations with no schema
                // attribute. A database with no schema makes First throw.
                var defaultSchema = databaseDef.Schemas.First();

                // Column lists may be separated by spaces or commas, although BuildElement writes
                // spaces. Split keeps empty entries, so two separators in a row produce an empty
                // item.
                char[] separator = new char[] { ' ', ',' };
                foreach (var tableTuple in ptables) {
                    var table = tableTuple.Item1;
                    var relationsElms = tableTuple.Item2;
                    var relations = table.Relations;
                    // Tablesets store relation columns as Index values and tables store names, so
                    // the parent element's name picks the lookup. For a tableset, "0 2" gives the
                    // columns at indexes 0 and 2 through the integer indexer. For a table, "A B"
                    // gives the first columns named A and B, or null where no name matches.
                    var byIndex = relationsElms.Parent.Name == ns + "tableset";
                    foreach (var relationElm in relationsElms.Elements(ns + "relation")) {
                        // Schema and table are resolved by name through the collections' string
                        // indexers. A missing schema attribute falls back to defaultSchema, and a
                        // missing table attribute falls back to null.
                        var schema = relationElm.Attribute<SchemaDefinition>("schema", s => databaseDef.Schemas[s], defaultSchema);
                        var rt = relationElm.Attribute<TableDefinition>("table", s => schema.Tables[s], null);
                        // Source columns are looked up in the queued table itself and reference
                        // columns in rt, so rt must be found before any referenced column can
                        // resolve.
                        relations.Add(relationElm.ReadAttribute("name"), relationElm.ReadAttribute("symbol"),
                            relationElm.ReadAttribute("columns").Split(separator).Select(c => byIndex ? tableTuple.Item1.Columns[Int32.Parse(c)] : tableTuple.Item1.Columns.FirstOrDefault(x => x.Name == c)).ToArray(),
                            relationElm.ReadAttribute("references").Split(separator).Select(c => byIndex ? rt.Columns[Int32.Parse(c)] : rt.Columns.FirstOrDefault(x => x.Name == c)).ToArray(),
                            relationElm.ReadAttribute("comment")
                            );
                    }
                }

                // The database joins the collection only once all its schemas, tables and
                // relations are in place.
                this.Databases.Add(databaseDef);
            }
        }

        /// <summary>
        /// Used by BuildElement for the provider name and by Load to turn stored type names into
        /// data types.
        /// </summary>
        internal IModeler Modeler { get; }


        /// <summary>
        /// 将当前数据本体架构保存到指定文件
        /// </summary>
        /// <param name="file"></param>
        public void Save(String file) {
            // A fresh tree is built from the current definitions on each call, so the file
            // reflects the state at the moment of saving.
            var root = this.BuildElement();
            root.Save(file);
        }


        /// <summary>
        /// 将当前数据本体架构保存到指定数据流
        /// </summary>
        /// <param name="stream"></param>
        public void Save(Stream stream) {
            // Same tree as the file overload, written to the given stream instead.
            XElement root = this.BuildElement();
            root.Save(stream);
        }

        /// <summary>
        /// 获取数据库集合
        /// </summary>
        public DatabaseDefinitionCollection Databases { get; }

        /// <summary>
        /// Writes only a header for each database: a SQL line comment with the name and, when
        /// present, the comment in brackets, followed by a blank line. For example, a database
        /// named main with comment core gives "-- main [core]" and an empty line.
        /// </summary>
        public void BuildScripts(StringBuilder builder) {
            foreach (var database in this.Databases) {
                builder.Append("-- ").Append(database.Name);
                if (!String.IsNullOrEmpty(database.Comment)) {
                    builder.Append(" [").Append(database.Comment).Append(']');
                }
                builder.AppendLine();
                builder.AppendLine();

            }
        }

        /// <summary>
        /// 将指定文件的配置数据加载到新的数据本体配置实例
        /// </summary>
        /// <param name="file"></param>
        public static DataScheme Load(String file, IModeler modelProvider) {
            // The instance is created before parsing so the private Load can add databases to it
            // and use the given modeler. If parsing or loading throws, no DataScheme is returned.
            var ds = new DataScheme(modelProvider);
            var root = XElement.Load(file);
            ds.Load(root);
            return ds;
        }

        /// <summary>
        /// 将指定数据流的配置数据加载到新的数据本体配置实例
        /// </summary>
        /// <param name="stream"></param>
        public static DataScheme Load(Stream stream, IModeler modelProvider) {
            // Same as the file overload, except the XML is read from the stream.
            var ds = new DataScheme(modelProvider);
            var root = XElement.Load(stream);
            ds.Load(root);
            return ds;
        }

    }
}
