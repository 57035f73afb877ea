/*
 * Builds a read-only load scheme from an XML element tree: each class wraps one element and reads
 * its attributes and child elements once in its constructor, so all parsing, and any parse
 * exception, happens while the scheme is being built. Construction flows top-down: the scheme
 * builds the data source collection from "sources" first, then hands it to the task collection so
 * that each task source can resolve its "source" id against it. Child elements are looked up in
 * the namespace of the element being read. Parsed items sit in arrays or keyed collections behind
 * get-only properties.
 */
using Evmedex.Collections;
using Evmedex.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using static Evmedex.Collections.Collection;

namespace Evmedex.ETL
{
    /// <summary>
    /// Root of the parsed model; id, name and comment come from the caller, everything else comes
    /// from the element.
    /// </summary>
    public sealed class StandaloneDataLoadScheme
        : IDataLoadScheme
    {
        public StandaloneDataLoadScheme(int id, string name, string? comment, XElement e)
        {
            Id = id;
            Name = name;
            Comment = comment;

            // Child lookups use the root element's namespace, so a document with a default
            // namespace still matches "sources" and "tasks".
            var ns = e.Name.Namespace;
            // The ! only silences the nullable warning: XContainer.Element returns null for an
            // absent child, and the collection constructor then dereferences that null.
            DataSources = new StandaloneDataSourceCollection(e.Element(ns + "sources")!);
            // Sources must be built first, because each task source resolves its source id through
            // this collection while it is constructed.
            DataLoadTasks = new StandaloneDataLoadTaskCollection(DataSources, e.Element(ns + "tasks")!);
        }

        public int Id { get; }

        public string Name { get; }

        public string? Comment { get; }

        public IDataSourceCollection DataSources { get; }

        public IReadOnlyCollection<IDataLoadTask> DataLoadTasks { get; }
    }

    /// <summary>
    /// Data sources read from the "source" children of "sources" and looked up by id.
    /// </summary>
    internal sealed class StandaloneDataSourceCollection
        : IDataSourceCollection
    {
        private readonly IdentifiedObjectCollection<IDataSource, int> _DataSources;

        public StandaloneDataSourceCollection(XElement e)
        {
            var ns = e.Name.Namespace;
            _DataSources = Collection.IdentifiedFor<IDataSource, int>(e.Elements(ns + "source").Select(e1 => new StandaloneDataSource(e1)), true);
        }

        #region IDataSourceCollection

        /// <summary>
        /// The argument is a source id as read from an "id" attribute, passed straight to the
        /// identified collection; task sources call this with their "source" attribute value.
        /// </summary>
        public IDataSource this[int id] => _DataSources[id];

        #endregion

        #region IReadOnlyCollection<IDataSource>

        public int Count => _DataSources.Count;

        public IEnumerator<IDataSource> GetEnumerator() => _DataSources.GetEnumerator();

        #endregion

        #region IEnumerable

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _DataSources.GetEnumerator();

        #endregion
    }

    /// <summary>
    /// One "source" element: an int id and a description.
    /// </summary>
    internal sealed class StandaloneDataSource
        : IDataSource
    {
        public StandaloneDataSource(XElement e)
        {
            // int.Parse throws on null and on non-numeric text: "7" gives 7, "x" throws, and so
            // does the whole scheme build.
            Id = int.Parse(e.ReadAttribute("id")!);
            Description = e.ReadAttribute("description")!;
        }

        #region IDataSource

        public string Description { get; }

        #endregion

        #region IIdentified<int>

        public int Id { get; }

        #endregion
    }

    /// <summary>
    /// Tasks parsed from the "task" children of "tasks", each given the shared data source
    /// collection.
    /// </summary>
    internal sealed class StandaloneDataLoadTaskCollection
        : IReadOnlyCollection<IDataLoadTask>
    {
        private readonly NamedObjectCollection<IDataLoadTask> _Tasks;

        public StandaloneDataLoadTaskCollection(IDataSourceCollection dataSources, XElement e)
        {
            var ns = e.Name.Namespace;
            // Tasks go into a NamedObjectCollection whose names come from INamed.Name, which is
            // the task Id.
            _Tasks = Collection.NamedFor<IDataLoadTask>(e.Elements(ns + "task").Select(e1 => new StandaloneDataLoadTask(dataSources, e1)), true, true);
        }

        #region IReadOnlyCollection<IDataLoadTask>

        public int Count => _Tasks.Count;

        public IEnumerator<IDataLoadTask> GetEnumerator() => _Tasks.GetEnumerator();

        #endregion

        #region IEnumerable

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _Tasks.GetEnumerator();

        #endregion
    }

    /// <summary>
    /// One "task" element with its sources and its single destination.
    /// </summary>
    internal sealed class StandaloneDataLoadTask
        : IDataLoadTask
    {
        public StandaloneDataLoadTask(IDataSourceCollection dataSources, XElement e)
        {
            Id = e.ReadAttribute("id")!;
            TaskName = e.ReadAttribute("name")!;
            Comment = e.ReadAttribute("comment");
            // Using stays false unless "using" passes bool.TryParse, which ignores case and
            // surrounding whitespace: "True" gives true, while "1" or "yes" leaves false.
            var us = e.ReadAttribute("using");
            if (bool.TryParse(us, out var ubl))
            {
                Using = ubl;
            }
            PostAction = e.ReadAttribute("post-action");

            var ns = e.Name.Namespace;
            // Both child elements are required: an absent one is passed as null, and the child
            // constructor dereferences it.
            DataLoadTaskSources = new StandaloneDataLoadTaskSourceCollection(dataSources, e.Element(ns + "task-sources")!);
            DataLoadTaskDestination = new StandaloneDataLoadTaskDestination(e.Element(ns + "task-destination")!);
        }

        #region IDataLoadTask

        public string Id { get; }

        public string TaskName { get; }

        public string? Comment { get; }

        public bool Using { get; }

        public string? PostAction { get; }

        public IDataLoadTaskSourceCollection DataLoadTaskSources { get; }

        public IDataLoadTaskDestination DataLoadTaskDestination { get; }

        #endregion

        #region INamed

        /// <summary>
        /// Name returns Id rather than TaskName, so the task collection names tasks by their id
        /// attribute.
        /// </summary>
        public string Name => Id;

        #endregion
    }

    /// <summary>
    /// The "task-sources" element: one load mode shared by all of its sources, plus the parsed
    /// sources.
    /// </summary>
    internal sealed class StandaloneDataLoadTaskSourceCollection
        : IDataLoadTaskSourceCollection
    {
        private readonly StandaloneDataLoadTaskSource[] _Sources;

        public StandaloneDataLoadTaskSourceCollection(IDataSourceCollection dataSources, XElement e)
        {
            // load-mode is required and is matched case-insensitively: "fully" gives Fully, and a
            // numeric string such as "2" gives Incremental; an unknown name or null throws.
            Mode = (DataLoadMode)Enum.Parse(typeof(DataLoadMode), e.ReadAttribute("load-mode")!, true);
            Parameters = e.ReadAttribute("load-parameters");

            var ns = e.Name.Namespace;
            // ToArray parses every task source now, so each source id is resolved, and any bad id
            // throws, while the task is being built.
            _Sources = e.Elements(ns + "task-source")
                .Select(e1 => new StandaloneDataLoadTaskSource(dataSources, e1))
                .ToArray();
        }

        #region IDataLoadTaskSourceCollection

        public DataLoadMode Mode { get; }

        public string? Parameters { get; }

        #endregion

        #region IReadOnlyCollection<IDataLoadTaskSource>

        public int Count => _Sources.Length;

        public IEnumerator<IDataLoadTaskSource> GetEnumerator() => ((IEnumerable<IDataLoadTaskSource>)_Sources).GetEnumerator();

        #endregion

        #region IEnumerable

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _Sources.GetEnumerator();

        #endregion
    }

    /// <summary>
    /// One "task-source" element; which range attributes get read depends on table-format and on
    /// whether the fixed range values parsed.
    /// </summary>
    internal sealed class StandaloneDataLoadTaskSource
        : IDataLoadTaskSource
    {
        public StandaloneDataLoadTaskSource(IDataSourceCollection dataSources, XElement e)
        {
            // Resolves the numeric "source" attribute through the scheme's data source collection;
            // non-numeric text throws in int.Parse.
            Source = dataSources[int.Parse(e.ReadAttribute("source")!)];
            Table = e.ReadAttribute("table");
            // A non-empty table wins: table-template is read only when table is null or empty, so
            // TablePattern is always null whenever Table has text.
            if (string.IsNullOrEmpty(Table))
            {
                var t = e.ReadAttribute("table-template");
                if (!string.IsNullOrEmpty(t))
                {
                    // The template becomes a regex matched case-insensitively in Singleline mode
                    // (where . also matches a newline) and compiled once here.
                    TablePattern = new(t, System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Compiled);
                }
            }

            Comment = e.ReadAttribute("comment");
            TableFormat = e.ReadAttribute("table-format");
            if (bool.TryParse(e.ReadAttribute("using"), out var us))
            {
                Using = us;
            }

            string trs;
            // range-start is optional: empty text, or text that DateTime.TryParse rejects under
            // the current culture, leaves RangeStart null instead of failing.
            if (!string.IsNullOrEmpty(trs = e.ReadAttribute("range-start")!))
            {
                if (DateTime.TryParse(trs, out var trs1))
                {
                    RangeStart = trs1;
                }
            }

            string tre;
            // range-end follows the same rule as range-start, independently of it.
            if (!string.IsNullOrEmpty(tre = e.ReadAttribute("range-end")!))
            {
                if (DateTime.TryParse(tre, out var tre1))
                {
                    RangeEnd = tre1;
                }
            }

            // The derived range settings are read only when table-format is set, and each only
            // when its fixed counterpart is absent: a parsed range-start suppresses the format,
            // advance and postpone attributes, and a parsed range-end suppresses range-length.
            if (!string.IsNullOrEmpty(TableFormat))
            {
                if (!RangeStart.HasValue)
                {
                    RangeStartFormat = e.ReadAttribute("range-start-format");
                    // The converter maps text that Interval.TryParse rejects to null instead of
                    // throwing; postpone is read only when advance yields no value, so at most one
                    // of the two is set.
                    RangeStartAdvance = e.Attribute<Interval?>("range-start-advance", ns => { if (Interval.TryParse(ns!, out var intv)) { return intv; } else return null; })!;
                    if (!RangeStartAdvance.HasValue)
                    {
                        RangeStartPostpone = e.Attribute<Interval?>("range-start-postpone", ns => { if (Interval.TryParse(ns!, out var intv)) { return intv; } else return null; })!;
                    }
                }
                if (!RangeEnd.HasValue)
                {
                    // range-length uses the same null-on-failure conversion.
                    RangeLength = e.Attribute<Interval?>("range-length", ns => { if (Interval.TryParse(ns!, out var intv)) { return intv; } else return null; })!;
                }
            }

            // Property names compare with ordinal ignore-case, so "Key" and "key" are one entry; a
            // repeated name makes NameValueCollection.Add append the value, so "a" then "b" under
            // "k" read back as "a,b".
            Properties = new(StringComparer.OrdinalIgnoreCase);
            var pse = e.Element(e.Name.Namespace + "properties");
            // The properties element is optional; without it Properties is empty but not null.
            if (pse is not null)
            {
                foreach (var pe in pse.Elements(e.Name.Namespace + "property"))
                {
                    Properties.Add(pe.ReadAttribute("name")!, pe.ReadAttribute("value")!);
                }
            }
        }

        #region IDataLoadTaskSource

        public IDataSource Source { get; }

        public string? Table { get; }

        public System.Text.RegularExpressions.Regex? TablePattern { get; }

        public string? Comment { get; }

        public string? TableFormat { get; }

        public bool Using { get; }

        public DateTime? RangeStart { get; }

        public DateTime? RangeEnd { get; }

        public string? RangeStartFormat { get; }

        public Interval? RangeStartAdvance { get; }

        public Interval? RangeStartPostpone { get; }

        public Interval? RangeLength { get; }

        public System.Collections.Specialized.NameValueCollection Properties { get; }

        #endregion
    }

    /// <summary>
    /// The "task-destination" element with its indices and columns.
    /// </summary>
    internal sealed class StandaloneDataLoadTaskDestination
        : IDataLoadTaskDestination
    {
        public StandaloneDataLoadTaskDestination(XElement e)
        {
            // Only table is read with !; the other strings stay nullable.
            Table = e.ReadAttribute("table")!;
            Comment = e.ReadAttribute("comment");
            PrimaryKey = e.ReadAttribute("primary-key");
            Distributed = e.ReadAttribute("distributed");
            // AppendOnly stays false unless append-only passes bool.TryParse.
            if (bool.TryParse(e.ReadAttribute("append-only"), out var aobl))
            {
                AppendOnly = aobl;
            }
            Orientation = e.ReadAttribute("orientation");

            var ns = e.Name.Namespace;
            // indices may be absent, because the index collection accepts null, but columns must
            // be present, because its constructor dereferences the element.
            Indices = new StandaloneDataLoadDestinationIndexCollection(e.Element(ns + "indices")!);
            Columns = new StandaloneDataLoadDesinationColumnCollection(e.Element(ns + "columns")!);
        }

        #region IDataLoadTaskDestination

        public string Table { get; }

        public string? Comment { get; }

        public string? PrimaryKey { get; }

        public string? Distributed { get; }

        public bool AppendOnly { get; }

        public string? Orientation { get; }

        public IDataLoadDestinationIndexCollection Indices { get; }

        public IDataLoadDesinationColumnCollection Columns { get; }

        #endregion
    }

    /// <summary>
    /// Index definitions from the optional "indices" element.
    /// </summary>
    internal sealed class StandaloneDataLoadDestinationIndexCollection
        : IDataLoadDestinationIndexCollection
    {
        private readonly IDataLoadDestinationIndex[] _Indices;

        public StandaloneDataLoadDestinationIndexCollection(XElement? e)
        {
            // An absent indices element gives an empty array, so Count is 0 and enumeration yields
            // nothing.
            if (e is null)
            {
                _Indices = new IDataLoadDestinationIndex[0];
            }
            else
            {
                var ns = e!.Name.Namespace;
                _Indices = e.Elements(ns + "index")
                    .Select(e1 => new StandaloneDataLoadDestinationIndex(e1))
                    .ToArray();
            }
        }

        #region IDataLoadDestinationIndexCollection

        /// <summary>
        /// Reads by position; an index outside 0..Count-1 throws IndexOutOfRangeException from the
        /// array.
        /// </summary>
        public IDataLoadDestinationIndex this[int index] => _Indices[index];

        #endregion

        #region IReadOnlyCollection<IDataLoadDestinationIndex>

        public int Count => _Indices.Length;

        public IEnumerator<IDataLoadDestinationIndex> GetEnumerator() => ((IEnumerable<IDataLoadDestinationIndex>)_Indices).GetEnumerator();

        #endregion

        #region IEnumerable

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _Indices.GetEnumerator();

        #endregion
    }

    internal sealed class StandaloneDataLoadDestinationIndex
        : IDataLoadDestinationIndex
    {
        /// <summary>
        /// name and columns are kept as raw strings; Columns is not split here.
        /// </summary>
        public StandaloneDataLoadDestinationIndex(XElement e)
        {
            Name = e.ReadAttribute("name")!;
            Columns = e.ReadAttribute("columns")!;
        }

        #region IDataLoadDestinationIndex

        public string Name { get; }

        public string Columns { get; }

        #endregion
    }

    /// <summary>
    /// Columns from the "column" children, kept in document order so that this[0] is the first
    /// column element.
    /// </summary>
    internal sealed class StandaloneDataLoadDesinationColumnCollection
        : IDataLoadDesinationColumnCollection
    {
        private readonly IDataLoadDesinationColumn[] _Columns;

        public StandaloneDataLoadDesinationColumnCollection(XElement e)
        {
            var ns = e.Name.Namespace;
            var tes = e.Elements(ns + "column");

            _Columns = tes
                 .Select(e1 => new StandaloneDataLoadDesinationColumn(e1))
                 .ToArray();
        }

        #region IDataLoadDesinationColumnCollection

        public IDataLoadDesinationColumn this[int index] => _Columns[index];

        #endregion

        #region IReadOnlyCollection<IDataLoadDesinationColumn>

        public int Count => _Columns.Length;

        public IEnumerator<IDataLoadDesinationColumn> GetEnumerator() => ((IEnumerable<IDataLoadDesinationColumn>)_Columns).GetEnumerator();

        #endregion

        #region IEnumerable

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _Columns.GetEnumerator();

        #endregion
    }

    /// <summary>
    /// One "column" element mapping a value source onto a destination column.
    /// </summary>
    internal sealed class StandaloneDataLoadDesinationColumn
        : IDataLoadDesinationColumn
    {
        public StandaloneDataLoadDesinationColumn(XElement e)
        {
            // kind is parsed case-insensitively, with Field passed as the fallback value:
            // "constant" gives Constant, while an unknown name throws.
            SourceKind = e.Attribute("kind", s => (ColumnSourceKind)Enum.Parse(typeof(ColumnSourceKind), s!, true), ColumnSourceKind.Field)!;
            Source = e.ReadAttribute("source");
            Destination = e.ReadAttribute("destination")!;
            Type = e.ReadAttribute("type")!;

            // NotNull stays false when not-null is empty or is not a bool.
            var s = e.ReadAttribute("not-null");
            if (!string.IsNullOrEmpty(s))
            {
                if (bool.TryParse(s, out var s1))
                {
                    NotNull = s1;
                }
            }
            // If reading "transformer" gives null, the "transfomer" attribute is used; when both
            // are present, "transformer" wins.
            Transformer = e.ReadAttribute("transformer") ?? e.ReadAttribute("transfomer");
            Comment = e.ReadAttribute("comment");
        }

        #region IDataLoadDesinationColumn

        public ColumnSourceKind SourceKind { get; }

        public string? Source { get; }

        public string Destination { get; }

        public string Type { get; }

        public bool NotNull { get; }

        public string? Transformer { get; }

        public string? Comment { get; }

        #endregion
    }
}
