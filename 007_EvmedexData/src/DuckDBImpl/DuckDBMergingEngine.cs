/*
 * Copies rows from several kinds of source into DuckDB tables through the DuckDB.NET appender.
 * DuckDBTableToken splits a dotted table name into catalog, schema and name and opens an appender
 * for it. DuckDBField describes one target column and holds a delegate that writes a boxed value
 * into an appender row. GetFields builds those descriptors from the catalog metadata, including
 * primary-key positions and the update-timestamp flag. The static Merge and MergeAsync methods
 * pass the context's session and fields to CreateEngine, which picks an engine for the source's
 * runtime kind, then hand the context to that engine.
 */
using System.Data.Common;
using System.Linq;
using System.Numerics;

namespace Evmedex.Data.DuckDBImpl;


/// <summary>
/// Identifies a sequence by catalog, schema, owning table name and sequence name.
/// </summary>
internal record SequenceBody ( string Catalog, string Schema, string TableName, string SeqName );

/// <summary>
///  序列
/// </summary>
internal record Sequence ( string Key, SequenceBody Body );

/// <summary>
/// DuckDB表
/// </summary>
#pragma warning disable 交叉数据管理层
internal sealed class DuckDBTableToken {
    public DuckDBTableToken ( string? catalog, string? schema, string name ) {
        this.Catalog = catalog;
        this.Schema = schema;
        this.Name = name;
    }

    public string? Catalog { get; }
    public string? Schema { get; }
    public string Name { get; }
    /// <summary>
    /// Joins only the parts that are present, so a token with schema "s" and name "t" and no
    /// catalog yields "s.t". Parse never sets a catalog without also setting a schema.
    /// </summary>
    public string TableName {
        get {
            if ( this.Catalog == null ) {
                if ( this.Schema == null ) {
                    return this.Name;
                }

                return $"{this.Schema}.{this.Name}";
            }

            return $"{this.Catalog}.{this.Schema}.{this.Name}";
        }
    }

    /// <summary>
    /// Returns a new token in the same catalog and schema with another table name, and leaves this
    /// token as it was.
    /// </summary>
    public DuckDBTableToken Change ( string name ) {
        return new DuckDBTableToken(
            this.Catalog,
            this.Schema,
            name
        );
    }

    /// <summary>
    /// Chooses the CreateAppender overload by which parts are present, in the same way TableName
    /// builds its text.
    /// </summary>
    public DuckDB.NET.Data.DuckDBAppender CreateAppender ( DuckDB.NET.Data.DuckDBConnection connection ) {
        if ( this.Catalog == null ) {
            if ( this.Schema == null ) {
                return connection.CreateAppender(this.Name);
            }

            return connection.CreateAppender(this.Schema , this.Name);
        }

        return connection.CreateAppender(this.Catalog , this.Schema , this.Name);
    }

    /// <summary>
    /// Splits on every '.', so "main.orders" gives schema "main" and table "orders". Parts after
    /// the third are ignored, and an input with no dot becomes a bare name.
    /// </summary>
    public static DuckDBTableToken Parse ( string tableName ) {
        var parties = tableName.Split('.');
        if ( parties.Length == 1 ) {
            return new DuckDBTableToken(null , null , parties[ 0 ]);
        }

        if ( parties.Length == 2 ) {
            return new DuckDBTableToken(null , parties[ 0 ] , parties[ 1 ]);
        }

        return new DuckDBTableToken(parties[ 0 ] , parties[ 1 ] , parties[ 2 ]);
    }

}
#pragma warning restore 交叉数据管理层

/// <summary>
/// DuckDB字段信息
/// </summary>
#pragma warning disable 交叉数据管理层
internal sealed class DuckDBField {
    /// <summary>
    /// dataTypeNameAction overrides the reported type name, and fieldNameAction rewrites the column
    /// expression. A false typeCompatible marks a column whose values need conversion inside
    /// DuckDB.
    /// </summary>
    private DuckDBField ( string name ,
        int index ,
        int indexOfKey ,
        bool isUpdateTimestampColumn ,
        DuckDBColumnDataType columnDataType ,
        Action<DuckDB.NET.Data.IDuckDBAppenderRow , object> addValueAction ,
        Func<DuckDBField , string>?             dataTypeNameAction = null, 
        Func<string , string>?                  fieldNameAction    = null ,
        bool typeCompatible      = true) {
        this.Name                 = name;
        this.Index                = index;
        this.IndexOfKey           = indexOfKey;
        this.IsUpdateTimestampColumn = isUpdateTimestampColumn;
        this.ColumnDataType       = columnDataType;
        this.AddValueAction       = addValueAction;
        this.DataTypeNameAction   = dataTypeNameAction;
        this.FieldNameAction      = fieldNameAction;
        this.TypeCompatible       = typeCompatible;
    }

    public string                  Name                 { get; }
    /// <summary>
    /// One-based column position in the table; the readers use Index - 1 as the ordinal.
    /// </summary>
    public int                     Index                { get; }
    /// <summary>
    /// Position of this column within the primary-key columns, or -1 when it is not a key column or
    /// the table has no key.
    /// </summary>
    public int                     IndexOfKey           { get; }
    public bool                    IsUpdateTimestampColumn { get; }
    public DuckDBColumnDataType    ColumnDataType       { get; }
    public DataAccessor            Accessor             => this.ColumnDataType.Accessor;
    public Func<DuckDBField , string>? DataTypeNameAction   { get; }
    public Func<string , string>?      FieldNameAction      { get; }
    public Action<DuckDB.NET.Data.IDuckDBAppenderRow , object> AddValueAction { get; }
    /// <summary>
    /// Falls back to the column type's own name when no override is set.
    /// </summary>
    public string             DataTypeName => this.DataTypeNameAction?.Invoke(this) ?? this.ColumnDataType.Name;
    public bool TypeCompatible { get; }

    /// <summary>
    /// Turns "s.geo" into "ST_GeomFromGeoJSON(s.geo) AS geo", which keeps the bare column name as
    /// the alias. Because the check is index &gt; 0, a name that starts with '.' is not split.
    /// </summary>
    private static string WrapWithFunction ( string function , string name ) {
        var index = name.LastIndexOf(".");
        var tableColumnName = name;
        if ( index > 0 ) {
            tableColumnName = name.Substring(index + 1);
        }
        return $"{function}({name}) AS {tableColumnName}";
    }


    /// <summary>
    /// 字段名称
    /// </summary>
    public string FieldName {
        // Used as the column expression. For GEOMETRY it is the wrapped function call, not the
        // plain name.
        get {
            if ( this.FieldNameAction != null ) {
                return this.FieldNameAction(this.Name);
            }

            return this.Name;
        }
    }

    /// <summary>
    /// 添加值
    /// </summary>
    public object? AddValue ( DuckDB.NET.Data.IDuckDBAppenderRow row , DbDataReader reader ) {
        // Reads ordinal Index - 1, so the reader's columns must come in the same order as the
        // table's columns.
        if ( reader.IsDBNull(this.Index - 1) ) {
            row.AppendNullValue();
            return null;
        }

        // Returns the value it writes, or null, so the caller can use it after appending.
        var value = this.Accessor.Read(reader , this.Index - 1);
        // The value cannot be null here because IsDBNull was already checked.
        this.AddValueAction(row , value!);
        return value;
    }

    /// <summary>
    /// 添加值
    /// </summary>
    public object? AddValue<T>( DuckDB.NET.Data.IDuckDBAppenderRow row , T source , DataMergingPart<T> part ) {
        // The merging part pulls this column's value out of the source object, and null becomes a
        // SQL NULL.
        var value = part.GetValue(source);
        if ( value == null ) {
            row.AppendNullValue();
            return null;
        }
        this.AddValueAction(row , value);
        return value;
    }

    /// <summary>
    /// 添加值
    /// </summary>
    public void AddValue ( DuckDB.NET.Data.IDuckDBAppenderRow row , object? value ) {
        // A non-null value must be of the exact CLR type that AddValueAction unboxes, otherwise
        // the cast throws.
        if ( value == null ) {
            row.AppendNullValue();
            return;
        }
        this.AddValueAction(row , value);
    }

    /// <summary>
    /// 读取值
    /// </summary>
    public object? ReadValue ( DbDataReader reader , int ordinal ) {
        // Unlike AddValue, this takes an explicit ordinal and does not assume the table's column
        // order.
        if ( reader.IsDBNull(ordinal) ) {
            return null;
        }

        return this.Accessor.Read(reader , ordinal);
    }



    public static DuckDBField Create (string name ,
        int index ,
        int indexOfKey , 
        bool isUpdateTimestampColumn,
        DuckDBColumnDataType columnDataType ) {
        // Matches the exact type name. Each lambda does an unboxing cast, so the boxed value must
        // have that exact type: a boxed int given to a BIGINT field throws InvalidCastException on
        // the (long) cast.
        switch ( columnDataType.Name ) {
            case "SMALLINT": return new DuckDBField(name , index , indexOfKey,isUpdateTimestampColumn , columnDataType , ( row , value ) => row.AppendValue((short)value));
            case "INTEGER": return new DuckDBField(name , index , indexOfKey,isUpdateTimestampColumn , columnDataType , ( row , value ) => row.AppendValue((int)value));
            case "BIGINT": return new DuckDBField(name , index , indexOfKey,isUpdateTimestampColumn , columnDataType , ( row , value ) => row.AppendValue((long)value));
            case "FLOAT": return new DuckDBField(name , index , indexOfKey,isUpdateTimestampColumn , columnDataType , ( row , value ) => row.AppendValue((float)value));
            case "DOUBLE": return new DuckDBField(name , index , indexOfKey,isUpdateTimestampColumn , columnDataType , ( row , value ) => row.AppendValue((double)value));
            case "TINYINT": return new DuckDBField(name , index , indexOfKey,isUpdateTimestampColumn , columnDataType , ( row , value ) => row.AppendValue((sbyte)value));
            case "VARCHAR": return new DuckDBField(name , index , indexOfKey  ,isUpdateTimestampColumn, columnDataType , ( row , value ) => row.AppendValue((string)value));
            case "BLOB": return new DuckDBField(name , index , indexOfKey ,isUpdateTimestampColumn, columnDataType , ( row , value ) => row.AppendValue((byte[])value));
            case "DATE" :
            case "TIME" :
            // All three types take a DateTime value.
            case "TIMESTAMP" :  return new DuckDBField(name , index , indexOfKey ,isUpdateTimestampColumn, columnDataType , ( row , value ) => row.AppendValue((DateTime)value));
            case "TIMESTAMP WITH TIME ZONE" :
            {
                // Converts to UTC before appending. A DateTime whose Kind is Unspecified is
                // treated as local time by ToUniversalTime.
                return new DuckDBField(name , index , indexOfKey , isUpdateTimestampColumn, columnDataType , ( row , value ) => row.AppendValue(((DateTime)value).ToUniversalTime()));
            }
            case "INTERVAL" :
            {
                return new DuckDBField(name , index , indexOfKey , isUpdateTimestampColumn, columnDataType , ( row , value ) => row.AppendValue(( TimeSpan )value));
            }
            case "BOOLEAN": return new DuckDBField(name , index , indexOfKey ,isUpdateTimestampColumn, columnDataType , ( row , value ) => row.AppendValue((bool)value));
            case "BIT": return new DuckDBField(name , index , indexOfKey,isUpdateTimestampColumn , columnDataType , ( row , value ) => row.AppendValue((bool[])value));
            case "UUID": return new DuckDBField(name , index , indexOfKey ,isUpdateTimestampColumn, columnDataType , ( row , value ) => row.AppendValue((Guid)value));
            // HUGEINT and UHUGEINT both take a BigInteger.
            case "HUGEINT": return new DuckDBField(name , index , indexOfKey,isUpdateTimestampColumn , columnDataType , ( row , value ) => row.AppendValue((BigInteger)value));
            case "UHUGEINT": return new DuckDBField(name , index , indexOfKey,isUpdateTimestampColumn , columnDataType , ( row , value ) => row.AppendValue((BigInteger)value));
            case "USMALLINT": return new DuckDBField(name , index , indexOfKey ,isUpdateTimestampColumn, columnDataType , ( row , value ) => row.AppendValue((ushort)value));
            case "UINTEGER": return new DuckDBField(name , index , indexOfKey,isUpdateTimestampColumn , columnDataType , ( row , value ) => row.AppendValue((uint)value));
            case "UBIGINT": return new DuckDBField(name , index , indexOfKey ,isUpdateTimestampColumn, columnDataType , ( row , value ) => row.AppendValue((ulong)value));
            case "UTINYINT": return new DuckDBField(name , index , indexOfKey,isUpdateTimestampColumn , columnDataType , ( row , value ) => row.AppendValue((byte)value));
            case "JSON": return new DuckDBField(name , index , indexOfKey,isUpdateTimestampColumn, columnDataType , ( row , value ) => row.AppendValue((string)value));
            // A GEOMETRY column is staged as VARCHAR GeoJSON text, reports "VARCHAR" as its type,
            // and selects through ST_GeomFromGeoJSON. Because it is marked not type-compatible,
            // CreateEngine avoids the direct engine for embedded queries.
            case "GEOMETRY": return new DuckDBField(name , index , indexOfKey , isUpdateTimestampColumn, DuckDBColumnDataType.VARCHAR(true) as DuckDBColumnDataType , ( row , value ) => row.AppendValue((string)value) , _ => "VARCHAR" , c=>WrapWithFunction("ST_GeomFromGeoJSON" ,c), false) ;
        }

        // Checked after the switch because the name includes precision and scale, such as
        // "DECIMAL(18,2)".
        if ( columnDataType.Name.StartsWith("DECIMAL(") ) {
            return new DuckDBField(name , index , indexOfKey ,isUpdateTimestampColumn, columnDataType , (row , value) => row.AppendValue((decimal)value));
        }

        // Any other type name stops field construction with an exception.
        throw new Exception("Invalid column type " + columnDataType.Name);
    }

    /// <summary>
    /// Reaches the modeler through the session builder and its provider. If either 'as' cast yields
    /// null, the null-forgiving dereference throws NullReferenceException.
    /// </summary>
    public static DuckDBField[] GetFields ( DuckDBSQLSession session , string tableName ,
        string updateTimestampColumnName ) {
        var modeler = ( ( session.Builder as DuckDBSQLSessionBuilder )!.Provider as DuckDBSessionBuilderProvider )!.Modeler as DuckDBModeler;
        var token   = DuckDBTableToken.Parse(tableName);
        // The catalog queries match the bare table name within its schema; a name without a
        // schema falls back to "main", as the staging table does.
        var schema  = token.Schema ?? "main";
        modeler!.LoadTableInfo(session , schema, token.Name);
        var keys    = modeler.LoadTablePKeyInfo(session , schema, token.Name);
        var fields = modeler.LoadTableColumnInfos(session , schema, token.Name).Select(c =>
        {
            var        columnIndex = c.Index;
            // KeyColumns holds column indexes. With KeyColumns [1, 3], column 3 gets IndexOfKey 1.
            var        indexOfKey  = keys == null ? -1 : Array.IndexOf(keys.KeyColumns , columnIndex);
            var        dataType    = c.ColumnDataType as DuckDBColumnDataType;
            var        isUpdateTimestampColumn         = false;
            // The comparison ignores case. A null or empty name leaves every column unflagged.
            if ( !string.IsNullOrEmpty(updateTimestampColumnName) ) {
                isUpdateTimestampColumn =
                    string.Equals(c.Name , updateTimestampColumnName , StringComparison.OrdinalIgnoreCase);
            }
            var        field       = Create(c.Name , columnIndex , indexOfKey ,isUpdateTimestampColumn , dataType!);
            return field;
        }).ToArray();
        return fields;
    }
}
#pragma warning restore 交叉数据管理层



#pragma warning disable 交叉数据管理层
/// <summary>
/// DuckDB数据合并引擎
/// </summary>
internal abstract class DuckDBMergingEngine {
    #region 核心逻辑

    /// <summary>
    /// Subclasses carry out the actual transfer for the context they are given.
    /// </summary>
    protected abstract DataMergingResult Merge ( DuckDBMergingContext context);

    protected abstract Task<DataMergingResult> MergeAsync ( DuckDBMergingContext context,
        CancellationToken                                             cancellationToken = default);


    /// <summary>
    /// Checks the source kinds in order: table, query, embedded query, then the generic enumerable
    /// source. Anything else throws.
    /// </summary>
    private static DuckDBMergingEngine CreateEngine ( DataMergingSource source , DuckDBSQLSession session ,
        DuckDBField[] fields ) {
        if ( source is DataMergingTableSource dataMergingTableSource ) {
            // Reads the whole source table on the source's own connection and streams the rows
            // through the intermediary engine.
            var executor                                 = dataMergingTableSource.Source.NewExecutor("SELECT * FROM " + dataMergingTableSource.Table);
            return new DuckDBIntermediaryMergingEngine(executor , fields);
        }

        if ( source is DataMergingQuerySource dataMergingQuerySource ) {
            var executor    = dataMergingQuerySource.Source.NewExecutor(dataMergingQuerySource.Query);
            // The optional Action can configure the executor before the intermediary engine runs
            // it.
            dataMergingQuerySource.Action?.Invoke(executor);
            return new DuckDBIntermediaryMergingEngine(executor , fields);
        }

        // An embedded query runs in the target DuckDB session itself. If any field needs
        // conversion, rows go through the intermediary engine. Otherwise the query text is handed
        // to the direct engine.
        if ( source is DataMergingEmbedingQuerySource dataMergingEmbedingQuerySource ) {
            if ( fields.Any(f => !f.TypeCompatible) ) {
                var executor = session.NewExecutor(dataMergingEmbedingQuerySource.Query);
                dataMergingEmbedingQuerySource.Action?.Invoke(executor);
                return new DuckDBIntermediaryMergingEngine(executor , fields);
            }

            return new DuckDBDirectlyMergingEngine(dataMergingEmbedingQuerySource.Query ,
                dataMergingEmbedingQuerySource.Action , fields);
        }

        // The element type is only known at run time, so reflection reads Source and Parts and
        // constructs DuckDBEnumerableMergingEngine<T> with them and the fields. Only a runtime
        // type that is a closed DataMergingEnumerableSource<T> matches; a subclass of it falls
        // through to the final throw.
        var type = typeof(DataMergingEnumerableSource<>);
        var runtimeType = source.GetType();
        if ( runtimeType.IsGenericType && runtimeType.GetGenericTypeDefinition() == type ) {
            var runtimeTypeGenericDefType = runtimeType.GetGenericArguments()[ 0 ];
            var defType = typeof(DuckDBEnumerableMergingEngine<>).MakeGenericType(runtimeTypeGenericDefType);
            var sourceValue = runtimeType.GetProperty("Source")!.GetValue(source);
            var partsValue = runtimeType.GetProperty("Parts")!.GetValue(source);
            if ( System.Activator.CreateInstance(defType ,
                    sourceValue ,
                    partsValue , fields) is DuckDBMergingEngine mergingEngine ) {
                return mergingEngine;
            }

            // Reached when the created instance is not a DuckDBMergingEngine.
            throw new NotSupportedException($"构建数据合并引擎失败：{defType}");
        }
        throw new NotSupportedException($"不支持的合并数据源类型：{runtimeType}");
    }
    #endregion

    #region 静态快捷调用方法

    /// <summary>
    /// 执行合并
    /// </summary>
    public static DataMergingResult Merge ( DuckDBMergingContext context , DataMergingSource source ) {
        var engine                                           = CreateEngine(source , context.Session , context.Fields);
        return engine.Merge(context);
    }

    /// <summary>
    /// 异步执行合并
    /// </summary>
    public static Task<DataMergingResult> MergeAsync ( DuckDBMergingContext context , DataMergingSource source , CancellationToken cancellationToken = default ) {
        // Engine selection runs synchronously, so an unsupported source throws here instead of
        // returning a faulted task.
        var engine                                           = CreateEngine(source , context.Session , context.Fields);
        return engine.MergeAsync(context , cancellationToken);
    }

    #endregion
}
#pragma warning restore 交叉数据管理层
