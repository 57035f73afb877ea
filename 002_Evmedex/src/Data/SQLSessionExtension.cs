/*
 * Bulk inserts through IDbSQLSession and narrows the last row id to int. The array overloads pass
 * the whole array on as the range 0 to Length. The generic overloads apply the caller's config to
 * a BulkCopyOptionsBuilder, build a DataTable schema from the option parts, and may first clear
 * the table. They then turn each source item into a DataRow and send the rows in chunks through
 * the array overloads, with a fixed before callback and an after callback that returns
 * RequireCommit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Threading.Tasks;

namespace Evmedex.Data
{

    /// <summary>
    /// IDbSQLSession 的扩展方法类。
    /// </summary>
    public static class SQLSessionExtension
    {

        /// <summary>
        /// 执行批量复制操作（需要 ADO.Net 提供程序支持），并根据回调决定最终是否提交。
        /// </summary>
        /// <param name="session">会话。</param>
        /// <param name="tableName">要插入表的名称。</param>
        /// <param name="rows">要写入的批量数据。</param>
        /// <param name="before">会话初始化操作。</param>
        /// <param name="after">会话收尾操作。</param>
        /// <remarks>
        /// 允许省略会话初始化操作和收尾操作。
        /// 如果收尾操作为 null，将在批量插入成功后提交会话。如果希望保持会话开启，应在收尾操作中返回 false。
        /// </remarks>
        public static void InsertBulkBy(this IDbSQLSession session, string tableName, DataRow[] rows, Func<IDbSQLSession, bool> before, Func<IDbSQLSession, bool> after)
        {
            // Forwards the full array as offset 0 and count Length. A null rows array throws
            // NullReferenceException here.
            session.InsertBulkBy(tableName, rows, 0, rows.Length, before, after);
        }

        /// <summary>
        /// 异步执行批量复制操作（需要 ADO.Net 提供程序支持），并根据回调决定最终是否提交。
        /// </summary>
        /// <param name="session">会话。</param>
        /// <param name="tableName">要插入表的名称。</param>
        /// <param name="rows">要写入的批量数据。</param>
        /// <param name="before">会话初始化操作。</param>
        /// <param name="after">会话收尾操作。</param>
        /// <param name="token">取消指示器。</param>
        /// <remarks>
        /// 允许省略会话初始化操作和收尾操作。
        /// 如果收尾操作为 null，将在批量插入成功后提交会话。如果希望保持会话开启，应在收尾操作中返回 false。
        /// </remarks>
        /// <returns>异步操作。</returns>
        public static Task InsertBulkByAsync(this IDbSQLSession session, string tableName, DataRow[] rows, Func<IDbSQLSession, bool> before, Func<IDbSQLSession, bool> after, CancellationToken token)
        {
            return session.InsertBulkByAsync(tableName, rows, 0, rows.Length, before, after, token);
        }

        /// <summary>
        /// 从数据源批量插入到表中（需要 ADO.Net 提供程序支持），要求调用方配置拷贝选项，会根据设置决定会话的自动提交。
        /// </summary>
        /// <typeparam name="TContext"></typeparam>
        /// <param name="session">会话。</param>
        /// <param name="tableName">要插入表的名称。</param>
        /// <param name="sources">要插入的数据的来源。</param>
        /// <param name="config">配置选项的委托。</param>
        /// <returns>成功写入的行数。</returns>
        public static int InsertBulkBy<TContext>(this IDbSQLSession session, string tableName, IEnumerable<TContext> sources, Action<BulkCopyOptionsBuilder<TContext>> config)
        {
            // The builder is created, mutated by config and then built, so options reflect
            // whatever config set.
            var builder = BulkCopyOptionsBuilder<TContext>.Create(tableName);
            config(builder);
            BulkCopyOptions<TContext> options = builder.Build();
            using DataTable table = new DataTable(options.TableName);
            // Each option part defines one column by FieldName and FieldType, and CopyValue later
            // fills that same column for each item.
            foreach (BulkCopyOptionsPart<TContext> part in options.Parts)
            {
                table.Columns.Add(part.FieldName, part.FieldType);
            }
            if (options.RequireEmpty)
            {
                // Runs through the same session before any row is built. The name is passed
                // through CheckTableName first.
                session.NewExecutor(string.Format("DELETE FROM {0};", CheckTableName(tableName))).Execute();
            }
            int total = 0;
            var rows = new List<DataRow>();
            foreach (TContext item in sources)
            {
                DataRow row = table.NewRow();
                rows.Add(row);
                foreach (BulkCopyOptionsPart<TContext> part in options.Parts)
                {
                    part.CopyValue(item, row);
                }
                // A ChunkSize of 0 or less sends all rows in one call at the end. With ChunkSize
                // 1000 and 2500 items, calls go out at 1000 and 2000 rows, and the last 500 are
                // sent after the loop.
                if (options.ChunkSize > 0 && rows.Count >= options.ChunkSize)
                {
                    total += rows.Count;
                    // Each chunk is its own bulk call whose after callback returns RequireCommit.
                    // The commit decision is therefore made once per chunk, not once for the whole
                    // source.
                    session.InsertBulkBy(tableName, rows.ToArray(), s => false, s => options.RequireCommit);
                    // The list is reused for the next chunk.
                    rows.Clear();
                    table.Rows.Clear();
                }
            }
            // Sends the final partial chunk. An empty source sends nothing and returns 0, although
            // the DELETE above may already have run.
            if (rows.Count > 0)
            {
                total += rows.Count;
                session.InsertBulkBy(tableName, rows.ToArray(), s => false, s => options.RequireCommit);
                rows.Clear();
                table.Rows.Clear();
            }
            // The count of rows handed to the bulk calls, not a count reported by the database.
            return total;
        }

        /// <summary>
        /// 异步执行，从数据源批量插入到表中（需要 ADO.Net 提供程序支持），要求调用方配置拷贝选项，会根据设置决定会话的自动提交。
        /// </summary>
        /// <typeparam name="TContext"></typeparam>
        /// <param name="session">会话。</param>
        /// <param name="tableName">要插入表的名称。</param>
        /// <param name="sources">要插入的数据的来源。</param>
        /// <param name="config">配置选项的委托。</param>
        /// <param name="token">取消指示器。</param>
        /// <returns>成功写入的行数。异步操作。</returns>
        public static async Task<int> InsertBulkByAsync<TContext>(this IDbSQLSession session, string tableName, IEnumerable<TContext> sources, Action<BulkCopyOptionsBuilder<TContext>> config, CancellationToken token)
        {
            // Mirrors the synchronous overload step for step. The token is passed to the DELETE
            // and to every chunk.
            var builder = BulkCopyOptionsBuilder<TContext>.Create(tableName);
            config(builder);
            BulkCopyOptions<TContext> options = builder.Build();
            using DataTable table = new DataTable(options.TableName);
            foreach (BulkCopyOptionsPart<TContext> part in options.Parts)
            {
                table.Columns.Add(part.FieldName, part.FieldType);
            }
            if (options.RequireEmpty)
            {
                await session.NewExecutor(string.Format("DELETE FROM {0};", CheckTableName(tableName))).ExecuteAsync(token);
            }
            int total = 0;
            var rows = new List<DataRow>();
            foreach (TContext item in sources)
            {
                DataRow row = table.NewRow();
                rows.Add(row);
                foreach (BulkCopyOptionsPart<TContext> part in options.Parts)
                {
                    part.CopyValue(item, row);
                }
                if (options.ChunkSize > 0 && rows.Count >= options.ChunkSize)
                {
                    total += rows.Count;
                    await session.InsertBulkByAsync(tableName, rows.ToArray(), s => false, s => options.RequireCommit, token);
                    rows.Clear();
                    table.Rows.Clear();
                }
            }
            if (rows.Count > 0)
            {
                total += rows.Count;
                await session.InsertBulkByAsync(tableName, rows.ToArray(), s => false, s => options.RequireCommit, token);
                rows.Clear();
                table.Rows.Clear();
            }
            return total;
        }

        /// <summary>
        /// 尝试在指定的表中获得最近插入的行的 ID。如果表中没有绑定标识，可能返回 NULL。如果数据表中没有此类型的值，则将返回
        /// null。
        /// </summary>
        /// <param name="session"></param>
        /// <param name="table">表的名称。</param>
        /// <returns></returns>
        public static int? GetLastRowId32(this IDbSQLSession session, string table)
        {
            long? num = session.GetLastRowId(table);
            // An unchecked narrowing cast in the default context. An id above int.MaxValue wraps,
            // so 2147483648 becomes -2147483648.
            return num == null ? null : (int?)num.GetValueOrDefault();
        }

        /// <summary>
        /// 检查表名称中是否含有可能截断或注入 SQL 语句的字符。
        /// </summary>
        /// <param name="tableName">表的名称。</param>
        /// <returns>原表名称。</returns>
        private static string CheckTableName(string tableName)
        {
            if (tableName != null && (tableName.IndexOfAny(new[] { ';', '\'' }) >= 0 || tableName.Contains("--") || tableName.Contains("/*")))
                throw new ArgumentException("表名称中包含非法字符。", nameof(tableName));
            return tableName;
        }

    }

}
