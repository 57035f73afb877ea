/*
 * Describes how to turn context objects into DataRow values for a bulk copy into one table. A
 * builder collects column parts in call order and gives each the next column index; Build then
 * freezes the parts with the table settings into an options object. Each part pairs a column name
 * and SQL type name with a getter. CopyValue runs the getter for a context and writes the result
 * into the row at the part's index, so the row's columns must follow the order in which the parts
 * were added.
 */
using System.Data;

namespace Evmedex.Data;

public abstract class BulkCopyOptionsPart<TContext>
{
    public abstract Type FieldType { get; }

    public abstract string DataType { get; }

    public abstract void CopyValue(TContext context, DataRow row);

    protected BulkCopyOptionsPart(string fieldName)
    {
        FieldName = fieldName;
    }

    public string FieldName { get; }

    /// <summary>
    /// Unwraps Nullable&lt;T&gt; to T, so int? yields int. A non-generic type passes through
    /// unchanged, and any other generic type such as List&lt;int&gt; throws NotSupportedException.
    /// </summary>
    protected static Type StripType(Type fieldType)
    {
        if (fieldType.IsGenericType)
        {
            if (fieldType.GetGenericTypeDefinition() == typeof(Nullable<>))
                return fieldType.GetGenericArguments()[0];
            throw new NotSupportedException($"The field type {fieldType} is not supported.");
        }
        return fieldType;
    }

    /// <summary>
    /// Maps the stripped CLR type to a SQL type name by exact match. An unlisted type such as Guid
    /// throws, so such parts need an explicit data type.
    /// </summary>
    protected static string BuildDataType(Type dataType)
    {
        if (dataType == typeof(int))
            return "INT";
        if (dataType == typeof(long))
            return "BIGINT";
        if (dataType == typeof(short))
            return "SMALLINT";
        if (dataType == typeof(string))
            return "TEXT";
        if (dataType == typeof(decimal))
            return "DECIMAL";
        if (dataType == typeof(double))
            return "DOUBLE";
        if (dataType == typeof(float))
            return "FLOAT";
        if (dataType == typeof(bool))
            return "BOOL";
        if (dataType == typeof(DateTime))
            return "TIMESTAMP";
        if (dataType == typeof(byte[]))
            return "BLOB";
        throw new Exception($"Type {dataType} not supported.");
    }
}

sealed class BulkCopyOptionsPart<TContext, T> : BulkCopyOptionsPart<TContext>
{
    public BulkCopyOptionsPart(string fieldName, string dataType, int index, Func<TContext, T> valueGetter) : base(fieldName)
    {
        Index = index;
        ValueGetter = valueGetter;
        // StripType runs even when a data type is given, so a generic T other than Nullable<T>
        // fails here either way.
        FieldType = StripType(typeof(T));
        // An explicit data type wins; otherwise it is derived. For example, T = long? strips to
        // long and gives BIGINT.
        DataType = dataType ?? BuildDataType(FieldType);
    }

    public override Type FieldType { get; }

    public override string DataType { get; }

    public Func<TContext, T> ValueGetter { get; }

    public int Index { get; }

    public override void CopyValue(TContext context, DataRow row)
    {
        if (ValueGetter != null)
        {
            var value = ValueGetter.Invoke(context);
            // A null result, including an empty Nullable<T>, leaves the cell as it was and writes
            // nothing.
            if (value != null)
                row[Index] = value;
        }
    }
}

sealed class BulkCopyOptionsPart<TContext, TARG, T> : BulkCopyOptionsPart<TContext>
{
    public BulkCopyOptionsPart(string fieldName, string dataType, int index, TARG argument, Func<TContext, TARG, T> valueGetter) : base(fieldName)
    {
        Index = index;
        Argument = argument;
        ValueGetter = valueGetter;
        FieldType = StripType(typeof(T));
        DataType = dataType ?? BuildDataType(FieldType);
    }

    public override Type FieldType { get; }

    public override string DataType { get; }

    public Func<TContext, TARG, T> ValueGetter { get; }

    public int Index { get; }

    public TARG Argument { get; }

    public override void CopyValue(TContext context, DataRow row)
    {
        if (ValueGetter != null)
        {
            // Works like the single-argument part, except that the argument stored at construction
            // is passed to the getter on every row.
            var value = ValueGetter.Invoke(context, Argument);
            if (value != null)
                row[Index] = value;
        }
    }
}

public sealed class BulkCopyOptions<TContext>
{
    /// <summary>
    /// The builder's Build passes every argument explicitly, so the true default for requireCommit
    /// does not apply there; builder output gets the builder's RequireCommit, which starts false.
    /// </summary>
    internal BulkCopyOptions(string tableName, BulkCopyOptionsPart<TContext>[] parts, int chunkSIze = 0, bool requireEmpty = false, bool requiredIntermediaryTable = false, bool requireCommit = true)
    {
        TableName = tableName;
        Parts = parts;
        ChunkSize = chunkSIze;
        RequireEmpty = requireEmpty;
        RequiredIntermediaryTable = requiredIntermediaryTable;
        RequireCommit = requireCommit;
    }

    public string TableName { get; }

    public BulkCopyOptionsPart<TContext>[] Parts { get; }

    public int ChunkSize { get; }

    public bool RequireEmpty { get; }

    public bool RequiredIntermediaryTable { get; }

    public bool RequireCommit { get; }
}

public sealed class BulkCopyOptionsBuilder<TContext>
{
    readonly List<BulkCopyOptionsPart<TContext>> _Parts;

    BulkCopyOptionsBuilder(string tableName)
    {
        TableName = tableName;
        _Parts = [];
    }

    public string TableName { get; }

    public int ChunkSize { get; set; }

    public bool RequireEmpty { get; set; }

    public bool RequiredIntermediaryTable { get; set; }

    public bool RequireCommit { get; set; }

    public BulkCopyOptionsBuilder<TContext> AddPart<T>(string fieldName, Func<TContext, T> valueGetter, string dataType = null)
    {
        // The index is the part count before adding, so parts get 0, 1, 2 in call order. A type
        // that can't be mapped throws here, not at copy time.
        _Parts.Add(new BulkCopyOptionsPart<TContext, T>(fieldName, dataType, _Parts.Count, valueGetter));
        return this;
    }

    public BulkCopyOptionsBuilder<TContext> AddPart<TARG, T>(string fieldName, TARG arg, Func<TContext, TARG, T> valueGetter, string dataType = null)
    {
        _Parts.Add(new BulkCopyOptionsPart<TContext, TARG, T>(fieldName, dataType, _Parts.Count, arg, valueGetter));
        return this;
    }

    public BulkCopyOptions<TContext> Build()
    {
        // ToArray copies the list, so parts added after Build do not reach options already built.
        return new BulkCopyOptions<TContext>(TableName, _Parts.ToArray(), ChunkSize, RequireEmpty, RequiredIntermediaryTable, RequireCommit);
    }

    public static BulkCopyOptionsBuilder<TContext> Create(string tableName)
    {
        return new BulkCopyOptionsBuilder<TContext>(tableName);
    }
}
