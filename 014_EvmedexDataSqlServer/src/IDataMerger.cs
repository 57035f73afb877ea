/*
 * Maps the public properties of a row type that carry ColumnDefinitionAttribute onto SQL Server
 * columns, then writes sequences of those objects into a table. PropertyValueReader handles one
 * column: it emits a small method that copies the property into a DataRow cell, and it can also
 * add the value as a command parameter. DataMerger builds the readers for a type once and caches
 * them, along with CREATE TABLE, INSERT and MERGE text. Update and UpdateAsync load rows into a
 * new temporary table, merge it into the target table, drop it and commit. CopyFrom and
 * CopyFromAsync write straight into the target table. Batches of up to ten rows go through single
 * parameterized inserts, and larger ones go through SqlBulkCopy in pages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Evmedex.Data.SqlServer
{
    /// <summary>
    /// Describes one mapped column. All members are set once in CreateFrom, so each instance is
    /// fixed after it is built and is shared by every call for its row type.
    /// </summary>
    internal sealed class PropertyValueReader
    {
        public PropertyInfo Property { get; private set; }

        /// <summary>
        /// Position of the column among the type's mapped properties. It is the DataTable column
        /// index that FillRow writes to, and it is the order in which AddParameter is called for
        /// the INSERT placeholders.
        /// </summary>
        public int Index { get; private set; }

        public string Name { get; private set; }

        public string SqlDataType { get; private set; }

        /// <summary>
        /// The type used for the DataTable column. For Nullable&lt;T&gt; it is T, so an int?
        /// property gives an Int32 column.
        /// </summary>
        public Type PrimitiveType { get; private set; }

        /// <summary>
        /// True for every Nullable&lt;T&gt; property, and for string or byte[] properties when the
        /// attribute says so. Any other value type is always false.
        /// </summary>
        public bool Nullable { get; private set; }

        public bool PrimaryKey { get; private set; }

        /// <summary>
        /// Marks a column that is compared between source and target in the MERGE, so that a
        /// matched row is updated only when this value differs.
        /// </summary>
        public bool TimeStamp { get; private set; }

        /// <summary>
        /// Calls the emitted delegate. The row must come from a table built by CreateDataTable, so
        /// that Index points at this property's column.
        /// </summary>
        public void FillRow(DataRow row, object source)
        {
            OnFillRow(row, Index, source);
        }

        /// <summary>
        /// Reads the property through reflection rather than the emitted method. When the column is
        /// nullable, a null value goes through AddNullParameter. When it is not nullable, the value
        /// is passed to AddParameter as it is.
        /// </summary>
        public void AddParameter(IExecutor executor, object source)
        {
            if (Nullable)
            {
                var val = Property.GetValue(source, EmptyArg);
                if(val == null)
                    executor.AddNullParameter();
                else
                    executor.AddParameter(val);
            }
            else
                executor.AddParameter(Property.GetValue(source, EmptyArg));
        }

        /// <summary>
        /// Sorts the property type into a category, emits a setter that fits that category, and
        /// fills in the column metadata. Examples: int gives primitive, not nullable. DateTime?
        /// gives primitive type DateTime, nullable. string gives a reference type, with nullability
        /// taken from the attribute. decimal, Guid, or Nullable of either, throws
        /// InvalidCastException.
        /// </summary>
        public static PropertyValueReader CreateFrom(int index, PropertyInfo property, ColumnDefinitionAttribute attribute)
        {
            var objType = property.DeclaringType;
            Type type = property.PropertyType;
            Type primitiveType = type;

            bool nullable = false;
            bool isPrimitive = true;

            // Primitive CLR types such as int, long, double, bool and byte skip this block and
            // keep isPrimitive true with nullable false.
            if (!type.IsPrimitive)
            {
                // DateTime is not a CLR primitive, but it is a value type, so it stays on the
                // isPrimitive path and gets boxed like the primitives.
                if (type == typeof(DateTime))
                    primitiveType = typeof(DateTime);
                else if (type == typeof(string))
                {
                    primitiveType = typeof(string);
                    nullable = attribute.Nullable;
                    isPrimitive = false;
                }
                else if (type.IsArray && type.GetElementType() == typeof(byte))
                {
                    primitiveType = typeof(byte[]);
                    nullable = attribute.Nullable;
                    isPrimitive = false;
                }
                else if (type.IsGenericType)
                {
                    // Only Nullable<T> is accepted among generic types. T must be a CLR primitive
                    // or DateTime, and T becomes the column type.
                    Type nullType = typeof(Nullable<>);
                    Type typeDef = type.GetGenericTypeDefinition();
                    if (typeDef == nullType)
                    {
                        nullable = true;
                        var genericTypes = type.GetGenericArguments();
                        if (genericTypes.Length == 1 && (genericTypes[0].IsPrimitive || genericTypes[0] == typeof(DateTime)))
                            primitiveType = genericTypes[0];
                        else
                            throw new InvalidCastException($"Invalid Nullable Type: {type}");
                    }
                    else
                        throw new InvalidCastException($"Invalid Generic Type: {type}");
                }
                else
                    throw new InvalidCastException($"Invalid Property Type: {type}");
            }

            // The emitted method takes (row, index, source) to match FillingRow, and it is hosted
            // in this class's module.
            var method = new DynamicMethod($"FillRow{index}", typeof(void), new[] { typeof(DataRow), typeof(int), typeof(object) }, typeof(PropertyValueReader).Module);
            var il = method.GetILGenerator();
            if (isPrimitive)
            {
                if (nullable)
                {
                    // Declaration order matters: the Stloc_0, Stloc_1 and Ldloc_0 opcodes below
                    // refer to these locals by slot, so localSrcValue must be slot 0 and
                    // localNullResult slot 1.
                    var localSrcValue = il.DeclareLocal(type);// localSrcValue
                    var localNullResult = il.DeclareLocal(typeof(bool));// localNullResult
                    var notEndLabel = il.DefineLabel();

                    // localSrcValue = ((dynamic)source)....;
                    il.Emit(OpCodes.Ldarg_2);
                    il.Emit(OpCodes.Callvirt, property.GetGetMethod());
                    il.Emit(OpCodes.Stloc_0);

                    // localNullResult = localSrcValue == null
                    il.Emit(OpCodes.Ldloca_S, localSrcValue);
                    // Nullable<T> is a struct, so HasValue and Value are called through the
                    // local's address, loaded by Ldloca_S, rather than on a copy.
                    il.Emit(OpCodes.Call, type.GetProperty("HasValue", BindingFlags.Public | BindingFlags.Instance).GetGetMethod());
                    il.Emit(OpCodes.Ldc_I4_0);
                    il.Emit(OpCodes.Ceq);
                    il.Emit(OpCodes.Stloc_1);

                    // if(localNullResult) goto notEndLabel
                    il.Emit(OpCodes.Ldloc_1);
                    // When the value is null, the branch skips the assignment and the cell keeps
                    // the default that NewRow gave it, which is DBNull for these columns.
                    il.Emit(OpCodes.Brtrue_S, notEndLabel);

                    // row[(int)index] = (object)localSrcValue.Value
                    il.Emit(OpCodes.Ldarg_0);
                    il.Emit(OpCodes.Ldarg_1);
                    il.Emit(OpCodes.Ldloca_S, localSrcValue);
                    il.Emit(OpCodes.Call, type.GetProperty("Value", BindingFlags.Public | BindingFlags.Instance).GetGetMethod());
                    // The DataRow indexer takes object, so the unwrapped T is boxed as the
                    // primitive type, for example Int32, before the setter call.
                    il.Emit(OpCodes.Box, primitiveType);
                    il.Emit(OpCodes.Callvirt, dataRowItemGetter);
                    //        notEndLabel:
                    il.MarkLabel(notEndLabel);
                    il.Emit(OpCodes.Ret);
                }
                else
                {
                    // row[(int)index] = (object)source.....;
                    il.Emit(OpCodes.Ldarg_0);
                    il.Emit(OpCodes.Ldarg_1);
                    il.Emit(OpCodes.Ldarg_2);
                    il.Emit(OpCodes.Callvirt, property.GetGetMethod());
                    il.Emit(OpCodes.Box, primitiveType);
                    il.Emit(OpCodes.Callvirt, dataRowItemGetter);
                    il.Emit(OpCodes.Ret);
                }
            }
            else
            {
                if (nullable)
                {
                    // For string or byte[], the local has the reference type itself, and the null
                    // test below is a plain reference comparison with Ldnull.
                    var localSrcValue = il.DeclareLocal(primitiveType);// localSrcValue
                    var localNullResult = il.DeclareLocal(typeof(bool));// localNullResult
                    var notEndLabel = il.DefineLabel();

                    // localSrcValue = ((dynamic)source)....;
                    il.Emit(OpCodes.Ldarg_2);
                    il.Emit(OpCodes.Callvirt, property.GetGetMethod());
                    il.Emit(OpCodes.Stloc_0);

                    // localNullResult = localSrcValue == null
                    il.Emit(OpCodes.Ldloc_0);
                    il.Emit(OpCodes.Ldnull);
                    il.Emit(OpCodes.Ceq);
                    il.Emit(OpCodes.Stloc_1);

                    // if(localNullResult) goto notEndLabel
                    il.Emit(OpCodes.Ldloc_1);
                    il.Emit(OpCodes.Brtrue_S, notEndLabel);

                    // row[(int)index] = (object)localSrcValue
                    il.Emit(OpCodes.Ldarg_0);
                    il.Emit(OpCodes.Ldarg_1);
                    il.Emit(OpCodes.Ldloc_0);
                    // A reference value needs no boxing, so the local goes straight into the
                    // indexer setter.
                    il.Emit(OpCodes.Callvirt, dataRowItemGetter);
                    //        notEndLabel:
                    il.MarkLabel(notEndLabel);
                    il.Emit(OpCodes.Ret);
                }
                else
                {
                    // row[(int)index] = (object)source.....;
                    il.Emit(OpCodes.Ldarg_0);
                    il.Emit(OpCodes.Ldarg_1);
                    il.Emit(OpCodes.Ldarg_2);
                    il.Emit(OpCodes.Callvirt, property.GetGetMethod());
                    // For a non-nullable string or byte[], the getter's result is stored with no
                    // null test.
                    il.Emit(OpCodes.Callvirt, dataRowItemGetter);
                    il.Emit(OpCodes.Ret);
                }
            }

            var reader = new PropertyValueReader() { Property = property };
            reader.Index = index;
            reader.Name = attribute.Name ?? property.Name;
            reader.PrimaryKey = attribute.PrimaryKey;
            reader.TimeStamp = attribute.TimeStamp;
            reader.Nullable = nullable;
            reader.PrimitiveType = primitiveType;
            // An explicit SqlDataType on the attribute wins. Otherwise the type is mapped, so a
            // float or char property without one throws here.
            reader.SqlDataType = attribute.SqlDataType ?? ConvertSqlDataType(reader.PrimitiveType);
            reader.OnFillRow = (FillingRow)method.CreateDelegate(typeof(FillingRow));
            return reader;
        }

        /// <summary>
        /// Maps a CLR column type to the SQL type used in CREATE TABLE. Strings always get
        /// NVARCHAR(100) unless the attribute overrides it. Any type not listed throws
        /// InvalidCastException.
        /// </summary>
        private static string ConvertSqlDataType(Type sqlDataType)
        {
            if (sqlDataType == typeof(Int16))
                return "SMALLINT";

            if (sqlDataType == typeof(Int32))
                return "INT";

            if (sqlDataType == typeof(double))
                return "FLOAT";

            if (sqlDataType == typeof(Int64))
                return "BIGINT";

            if (sqlDataType == typeof(DateTime))
                return "DATETIME";

            if (sqlDataType == typeof(string))
                return "NVARCHAR(100)";

            if (sqlDataType == typeof(bool))
                return "BIT";

            if (sqlDataType == typeof(Byte))
                return "TINYINT";

            if (sqlDataType == typeof(Byte[]))
                return "VARBINARY(MAX)";

            throw new InvalidCastException($"无效的SQL数据类型：{sqlDataType}");
        }

        /// <summary>
        /// Signature shared by every emitted FillRow method: target row, column index, and source
        /// object.
        /// </summary>
        delegate void FillingRow(DataRow row, int index, object source);

        /// <summary>
        /// Holds the set accessor of DataRow's object indexer taking an int, which every emitted
        /// method calls as row[index] = value.
        /// </summary>
        static readonly MethodInfo dataRowItemGetter = typeof(DataRow).GetProperty("Item", typeof(object), new Type[] { typeof(int) }).GetSetMethod();

        private FillingRow OnFillRow;

        /// <summary>
        /// Passed as the index arguments to PropertyInfo.GetValue, since mapped properties are not
        /// indexers.
        /// </summary>
        static readonly object[] EmptyArg = Array.Empty<object>();
    }

    /// <summary>
    /// Holds the per-type readers and the SQL templates. The static methods share one cached
    /// instance per row type through GetMerger.
    /// </summary>
    internal sealed class DataMerger
    {
        /// <summary>
        /// Readers are created in the order GetProperties returns the attributed properties, and
        /// each reader's Index is its position in that order. Every template below lists the
        /// columns in that same order.
        /// </summary>
        private DataMerger(Type objType)
        {
            var attr = (TableDefinitionAttribute)objType.GetCustomAttributes(typeof(TableDefinitionAttribute), false).FirstOrDefault();
            if (attr != null)
                DefaultTableName = attr.TableName;
            // Public instance properties without a ColumnDefinitionAttribute are dropped, so they
            // never become columns.
            var properties = objType.GetProperties(BindingFlags.Instance | BindingFlags.Public).Select(pi => new { Property = pi, Attribute = (ColumnDefinitionAttribute)pi.GetCustomAttributes(typeof(ColumnDefinitionAttribute), false).FirstOrDefault() }).Where(cda => cda.Attribute != null).ToArray();

            var readers = new List<PropertyValueReader>();
            for (int i = 0; i < properties.Length; i++)
                readers.Add(PropertyValueReader.CreateFrom(i, properties[i].Property, properties[i].Attribute));

            PropertyValueReaders = readers.ToArray();

            // {0} is the table name. For an INT key Id and a nullable string Name, the result is:
            // CREATE TABLE [{0}] ( [Id] INT NOT NULL, [Name] NVARCHAR(100) NULL, PRIMARY KEY
            // (Id)), with a line break after the opening parenthesis, each column, and the closing
            // parenthesis.
            var sb = new StringBuilder("CREATE TABLE [{0}] (");
            bool needSplit = true;
            foreach (var reader in PropertyValueReaders)
            {
                if (needSplit)
                {
                    needSplit = false;
                    sb.AppendLine();
                }
                else
                    sb.Append(',').AppendLine();

                sb.Append($"[{reader.Name}]").Append(' ').Append(reader.SqlDataType).Append(' ');
                if (!reader.Nullable)
                    sb.Append("NOT ");
                sb.Append("NULL");
            }
            var pkReaders = PropertyValueReaders.Where(r => r.PrimaryKey).ToArray();
            // The key clause is added only when at least one column is marked PrimaryKey. Key
            // names here are joined without brackets.
            if (pkReaders.Length > 0)
                sb.Append(',').AppendLine().Append("PRIMARY KEY (").Append(string.Join(",", pkReaders.Select(r => r.Name))).Append(')');
            sb.Append(')').AppendLine();
            CreateTableSQLFormat = sb.ToString();


            sb.Clear();
            sb.Append("INSERT INTO [{0}] (").Append(string.Join(",", PropertyValueReaders.Select(r => $"[{r.Name}]"))).Append(')').AppendLine();
            // The braces are doubled because the text goes through string.Format once more with
            // the table name. With three columns, this gives VALUES ({{0}},{{1}},{{2}}), which
            // becomes VALUES ({0},{1},{2}) after formatting, one placeholder per AddParameter
            // call.
            sb.Append("VALUES ({{").Append(string.Join<int>("}},{{", Enumerable.Range(0, PropertyValueReaders.Length))).Append("}})");
            InsertSQLFormat = sb.ToString();

            sb.Clear();
            // Format slots: {0} is the target table, inserted without brackets; {1} is the source
            // table, which Update fills with the temp table; and {2} is text placed after the
            // FROM, which Update passes as empty. Rows are matched on every primary key column
            // joined with AND.
            sb.AppendLine("MERGE {0} AS d").Append("USING (SELECT ").
                Append(string.Join(",", PropertyValueReaders.Select(r => $"[{r.Name}]"))).
                AppendLine(" FROM [{1}]{2})").Append("AS src(").Append(string.Join(",", PropertyValueReaders.Select(r => $"[{r.Name}]"))).
                Append(')').AppendLine().Append("ON (").Append(string.Join(" AND ", PropertyValueReaders.Where(r => r.PrimaryKey).Select(r => $"d.[{r.Name}]=src.[{r.Name}]"))).Append(')').
                AppendLine().Append("WHEN MATCHED");
            // Each timestamp column adds a condition like AND src.[Ts]<>d.[Ts], so matched rows
            // whose timestamps are equal are left unchanged.
            foreach (var reader in PropertyValueReaders.Where(r => r.TimeStamp))
                sb.Append(" AND ").Append($"src.[{reader.Name}]<>d.[{reader.Name}]");
            // The UPDATE sets every non-key column from src. Unmatched source rows are inserted
            // with all columns, and OUTPUT returns the deleted row, the action and the inserted
            // row.
            sb.AppendLine(" THEN").Append("UPDATE SET ").Append(string.Join(",", PropertyValueReaders.Where(r => !r.PrimaryKey).Select(r => $"[{r.Name}]=src.[{r.Name}]")));
            sb.AppendLine().AppendLine("WHEN NOT MATCHED THEN").Append("INSERT (").Append(string.Join(",", PropertyValueReaders.Select(r => $"[{r.Name}]"))).
                Append(')').
                AppendLine().Append("VALUES (").Append(string.Join(",", PropertyValueReaders.Select(r => $"src.[{r.Name}]"))).Append(')').
                AppendLine().Append("OUTPUT DELETED.*,$ACTION,INSERTED.*;");

            MergeTableSQLFormat = sb.ToString();
        }

        private readonly string DefaultTableName;

        private readonly PropertyValueReader[] PropertyValueReaders;

        private readonly string CreateTableSQLFormat;

        private readonly string InsertSQLFormat;

        private readonly string MergeTableSQLFormat;

        /// <summary>
        /// Builds an empty table whose column order matches the readers' Index values. The table
        /// name is what BulkCopy uses as the destination, so it must be the SQL table that receives
        /// the rows.
        /// </summary>
        private DataTable CreateDataTable(string tableName)
        {
            var table = new DataTable(tableName);
            foreach (var reader in PropertyValueReaders)
            {
                table.Columns.Add(new DataColumn(reader.Name, reader.PrimitiveType));
            }
            return table;
        }

        /// <summary>
        /// Requires the session to be a SqlServerSession, because the cast throws otherwise. The
        /// whole DataTable is sent, in batches of BulkSize rows, to the table named by
        /// table.TableName.
        /// </summary>
        private static Evmedex.AmicableResult BulkCopy(IDbSQLSession session, DataTable table)
        {
            using var sbc = ((SqlServerSession)session).CreateSqlBulkCopy();
            try
            {
                sbc.DestinationTableName = table.TableName;
                sbc.BatchSize = BulkSize;
                sbc.WriteToServer(table);
                // Errors are logged and rethrown, so a failed batch stops the caller before it
                // merges or commits.
                return AmicableResult.Succeed();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message + "\n" + ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Works the same way as BulkCopy, except when the token is cancelled while writing.
        /// </summary>
        private static async Task<Evmedex.AmicableResult> BulkCopyAsync(IDbSQLSession session, DataTable table, CancellationToken cancellationToken)
        {
            using var sbc = ((SqlServerSession)session).CreateSqlBulkCopy();
            try
            {
                sbc.DestinationTableName = table.TableName;
                sbc.BatchSize = BulkSize;
                await sbc.WriteToServerAsync(table, cancellationToken);
                return AmicableResult.Succeed();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message + "\n" + ex.StackTrace);
                // After cancellation, the error is turned into a Failure result instead of being
                // thrown. Callers do not check that result; they check the token next and roll
                // back.
                if (!cancellationToken.IsCancellationRequested)
                    throw;
                return AmicableResult.Failure($"执行批拷贝失败：{ex}");
            }
        }

        /// <summary>
        /// Upserts source into mainTable, or the type's default table when mainTable is null, by
        /// way of a temporary table. source is enumerated several times: by Count, by each page's
        /// Skip/Take, and again for the log line. It should therefore give the same items on every
        /// pass.
        /// </summary>
        public static void Update<T>(IDbSQLSession session, IEnumerable<T> source, string mainTable, Action<IDbSQLSession, string> postUpdate)
        {
            int size = source.Count();
            if (size == 0)
                return;

            var merger = GetMerger(typeof(T));

            // The # prefix makes a SQL Server local temp table. Replacing the GUID's hyphens gives
            // a plain name, and the GUID keeps concurrent calls on one connection apart.
            var tempTableName = $"#Temp_{Guid.NewGuid()}".Replace('-', '_');
            var watch = new Stopwatch();
            watch.Start();
            session.NewExecutor(string.Format(merger.CreateTableSQLFormat, tempTableName)).Execute();
            Console.WriteLine("Create {0} Elapsed {1} ms", mainTable, watch.ElapsedMilliseconds);
            int writen = 0;
            using (var dataTable = merger.CreateDataTable(tempTableName))
            {
                // Up to UnbulkSize rows, which is 10, each row gets its own parameterized INSERT
                // into the temp table.
                if (size <= UnbulkSize)
                {
                    foreach (var src in source)
                    {
                        var executor = session.NewExecutor(string.Format(merger.InsertSQLFormat, tempTableName));
                        foreach (var reader in merger.PropertyValueReaders)
                            reader.AddParameter(executor, src);
                        executor.Execute();
                    }
                    writen = size;
                }
                else
                {
                    // Pages hold at most BulkSize rows. For 13,500 rows the pages are 6000, 6000
                    // and 1500, with offset going 0, 6000, 12000 and then 13500.
                    int offset = 0;
                    while (offset < size)
                    {
                        int pageSize = size - offset;
                        if (pageSize > BulkSize) pageSize = BulkSize;

                        var segs = source.Skip(offset).Take(pageSize);
                        offset += pageSize;

                        // One DataTable is reused for every page. Clearing it keeps rows from the
                        // previous page from being copied again.
                        dataTable.Rows.Clear();
                        foreach (var src in segs)
                        {
                            var row = dataTable.NewRow();
                            foreach (var reader in merger.PropertyValueReaders)
                                reader.FillRow(row, src);
                            dataTable.Rows.Add(row);
                        }

                        BulkCopy(session, dataTable);
                        writen += pageSize;
                    }
                }
            }
            Console.WriteLine("Append Data {0} {1} Rows Elapsed {2} ms", mainTable, source.Count(), watch.ElapsedMilliseconds);
            if (writen > 0)
            {
                // The merge runs inside the session before commit. The temp table fills the {1}
                // slot, and the empty string fills the {2} slot.
                session.NewExecutor(string.Format(merger.MergeTableSQLFormat, mainTable ?? merger.DefaultTableName, tempTableName, string.Empty)).Execute();
                Console.WriteLine("Merge Data {0} Elapsed {1} ms", mainTable, watch.ElapsedMilliseconds);

                // The callback gets the temp table's name while the table still exists, so it can
                // read the staged rows before the DROP.
                postUpdate?.Invoke(session, tempTableName);

                session.NewExecutor($"DROP TABLE [{tempTableName}]").Execute();
                Console.WriteLine("Drop Data {0} Elapsed {1} ms", mainTable, watch.ElapsedMilliseconds);

                // The commit comes last, after the merge, the callback and the drop, so the whole
                // upsert is committed together.
                session.Commit();
            }
            watch.Stop();
            Console.WriteLine("Commit Data {0} Elapsed {1} ms", mainTable, watch.ElapsedMilliseconds);
        }

        /// <summary>
        /// Follows the same steps as Update, but checks the token between rows. When cancelled, it
        /// rolls back anything already written instead of merging.
        /// </summary>
        public static async Task UpdateAsync<T>(IDbSQLSession session, IEnumerable<T> source, string mainTable, Action<IDbSQLSession, string> postUpdate, CancellationToken cancellationToken)
        {
            int size = source.Count();
            if (size == 0)
                return;

            var merger = GetMerger(typeof(T));

            var tempTableName = $"#Temp_{Guid.NewGuid()}".Replace('-', '_');
            var watch = new Stopwatch();
            watch.Start();
            await session.NewExecutor(string.Format(merger.CreateTableSQLFormat, tempTableName)).ExecuteAsync(cancellationToken);
            Console.WriteLine("Create {0} Elapsed {1} ms", mainTable, watch.ElapsedMilliseconds);
            int writen = 0;
            // When cancellation arrives during CREATE TABLE, no rows are staged, writen stays 0,
            // and neither rollback nor merge runs.
            if (!cancellationToken.IsCancellationRequested)
            {
                using (var dataTable = merger.CreateDataTable(tempTableName))
                {
                    if (size <= UnbulkSize)
                    {
                        foreach (var src in source)
                        {
                            var executor = session.NewExecutor(string.Format(merger.InsertSQLFormat, tempTableName));
                            foreach (var reader in merger.PropertyValueReaders)
                                reader.AddParameter(executor, src);
                            await executor.ExecuteAsync(cancellationToken);
                            // Only rows whose INSERT completed before cancellation are counted, so
                            // writen can be less than size.
                            if (cancellationToken.IsCancellationRequested)
                                break;
                            writen++;
                        }
                    }
                    else
                    {
                        int offset = 0;
                        while (offset < size)
                        {
                            int pageSize = size - offset;
                            if (pageSize > BulkSize) pageSize = BulkSize;

                            var segs = source.Skip(offset).Take(pageSize);
                            offset += pageSize;

                            dataTable.Rows.Clear();
                            int rows = 0;
                            foreach (var src in segs)
                            {
                                var row = dataTable.NewRow();
                                foreach (var reader in merger.PropertyValueReaders)
                                {
                                    reader.FillRow(row, src);
                                    // The check after each cell stops partway through a row. The
                                    // check just below then drops that row before it is added to
                                    // the table.
                                    if (cancellationToken.IsCancellationRequested)
                                        break;
                                }
                                if (cancellationToken.IsCancellationRequested)
                                    break;
                                dataTable.Rows.Add(row);
                                rows++;
                            }
                            if (cancellationToken.IsCancellationRequested)
                                break;

                            await BulkCopyAsync(session, dataTable, cancellationToken);
                            writen += rows;
                        }
                    }
                }
            }
            Console.WriteLine("Append Data {0} {1} Rows Elapsed {2} ms", mainTable, source.Count(), watch.ElapsedMilliseconds);
            // Rollback is issued only when some rows were written. A cancelled call with nothing
            // written leaves the session as it was.
            if (cancellationToken.IsCancellationRequested)
            {
                if (writen > 0)
                    session.Rollback();
            }
            else
            {
                if (writen > 0)
                {
                    await session.NewExecutor(string.Format(merger.MergeTableSQLFormat, mainTable ?? merger.DefaultTableName, tempTableName, string.Empty)).ExecuteAsync(cancellationToken);
                    Console.WriteLine("Merge Data {0} Elapsed {1} ms", mainTable, watch.ElapsedMilliseconds);

                    postUpdate?.Invoke(session, tempTableName);

                    await session.NewExecutor($"DROP TABLE [{tempTableName}]").ExecuteAsync(cancellationToken);
                    Console.WriteLine("Drop Data {0} Elapsed {1} ms", mainTable, watch.ElapsedMilliseconds);

                    session.Commit();
                }
            }
            watch.Stop();
            Console.WriteLine("Commit Data {0} Elapsed {1} ms", mainTable, watch.ElapsedMilliseconds);
        }

        /// <summary>
        /// Inserts source straight into mainTable, or the default table, with no staging and no
        /// MERGE. Here the threshold test is size &lt; UnbulkSize, so exactly 10 rows take the bulk
        /// path.
        /// </summary>
        public static void CopyFrom<T>(IDbSQLSession session, IEnumerable<T> source, string mainTable, Action<IDbSQLSession, string> postUpdate)
        {
            int size = source.Count();
            if (size == 0)
                return;

            var merger = GetMerger(typeof(T));
            int writen = 0;
            var tableName = mainTable ?? merger.DefaultTableName;
            if (size < UnbulkSize)
            {
                foreach (var src in source)
                {
                    var executor = session.NewExecutor(string.Format(merger.InsertSQLFormat, tableName));
                    foreach (var reader in merger.PropertyValueReaders)
                        reader.AddParameter(executor, src);
                    executor.Execute();
                    writen++;
                }
            }
            else
            {
                using (var dataTable = merger.CreateDataTable(tableName))
                {
                    int offset = 0;
                    while (offset < size)
                    {
                        int pageSize = size - offset;
                        if (pageSize > BulkSize) pageSize = BulkSize;

                        var segs = source.Skip(offset).Take(pageSize);
                        offset += pageSize;

                        dataTable.Rows.Clear();
                        foreach (var src in segs)
                        {
                            var row = dataTable.NewRow();
                            foreach (var reader in merger.PropertyValueReaders)
                                reader.FillRow(row, src);
                            dataTable.Rows.Add(row);
                        }

                        BulkCopy(session, dataTable);
                        writen += pageSize;
                    }
                }
            }
            // Since size is at least 1 here, writen ends equal to size. The callback then sees the
            // target table's name and the session is committed.
            if (writen > 0)
            {
                postUpdate?.Invoke(session, tableName);

                session.Commit();
            }
        }

        /// <summary>
        /// Works like CopyFrom, but uses size &lt;= UnbulkSize, checks the token between rows, and
        /// rolls back instead of committing when cancelled.
        /// </summary>
        public static async Task CopyFromAsync<T>(IDbSQLSession session, IEnumerable<T> source, string mainTable, Action<IDbSQLSession, string> postUpdate, CancellationToken cancellationToken)
        {
            int size = source.Count();
            if (size == 0)
                return;

            var merger = GetMerger(typeof(T));
            int writen = 0;
            var tableName = mainTable ?? merger.DefaultTableName;
            if (size <= UnbulkSize)
            {
                foreach (var src in source)
                {
                    var executor = session.NewExecutor(string.Format(merger.InsertSQLFormat, tableName));
                    foreach (var reader in merger.PropertyValueReaders)
                        reader.AddParameter(executor, src);
                    // The token is checked after the parameters are added but before the INSERT
                    // runs, so the row that was being prepared is not sent.
                    if (cancellationToken.IsCancellationRequested) break;
                    await executor.ExecuteAsync(cancellationToken);
                    writen++;
                }
            }
            else
            {
                using (var dataTable = merger.CreateDataTable(tableName))
                {
                    int offset = 0;
                    while (offset < size)
                    {
                        int pageSize = size - offset;
                        if (pageSize > BulkSize) pageSize = BulkSize;

                        var segs = source.Skip(offset).Take(pageSize);
                        offset += pageSize;

                        int rows = 0;
                        dataTable.Rows.Clear();
                        foreach (var src in segs)
                        {
                            var row = dataTable.NewRow();
                            foreach (var reader in merger.PropertyValueReaders)
                                reader.FillRow(row, src);
                            if (cancellationToken.IsCancellationRequested)
                                break;
                            dataTable.Rows.Add(row);
                            rows++;
                        }
                        if (cancellationToken.IsCancellationRequested)
                            break;
                        await BulkCopyAsync(session, dataTable, cancellationToken);

                        writen += rows;
                    }
                }
            }
            // When the call is not cancelled, the callback and commit always run. At least one row
            // was written, because size is non-zero.
            if (cancellationToken.IsCancellationRequested)
            {
                if (writen > 0)
                    session.Rollback();
            }
            else
            {
                postUpdate?.Invoke(session, tableName);

                session.Commit();
            }
        }

        /// <summary>
        /// Maps each row type to its built merger, so reflection, IL emission and SQL building
        /// happen once per type.
        /// </summary>
        static readonly Dictionary<Type, DataMerger> _Mergers = new Dictionary<Type, DataMerger>();

        /// <summary>
        /// Builds the merger on the first request for a type. Later calls return the instance
        /// stored in _Mergers.
        /// </summary>
        private static DataMerger GetMerger(Type type)
        {
            if (_Mergers.ContainsKey(type))
                return _Mergers[type];

            var merger = new DataMerger(type);
            _Mergers.Add(type, merger);
            return merger;
        }

        /// <summary>
        /// Row count at or below which Update, UpdateAsync and CopyFromAsync use single-row INSERTs
        /// instead of bulk copy. CopyFrom uses it with a strict less-than.
        /// </summary>
        static readonly int UnbulkSize = 10;

        /// <summary>
        /// Rows per DataTable page, and the SqlBulkCopy batch size used in BulkCopy and
        /// BulkCopyAsync.
        /// </summary>
        static readonly int BulkSize = 6000;
    }
}
