/*
 * Represents one child table of a super table and exports its rows to CSV one calendar month at a
 * time. Backup reads the earliest value of the super table's first column. For each month from
 * that one up to, but not including, the current month, it selects that month's rows and writes
 * them to Path/superTable/year/month/name.csv, one comma-separated line per row. Months without
 * rows produce no file.
 */
using System;
using System.Data.Common;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using System.IO;
using Evmedex.IO;
using IOPath = System.IO.Path;
using Evmedex.Collections;

namespace Evmedex.Data.TDengine
{
    /// <summary>
    /// 表示表的数据
    /// </summary>
    internal sealed class TableInfo
    {
        public TableInfo(SuperTableInfo superTable, string name, string createSQL)
        {
            SuperTable = superTable;
            Name = name;
            CreateSQL = createSQL;
        }

        /// <summary>
        /// Supplies the column list and the folder name used for the CSV files.
        /// </summary>
        public SuperTableInfo SuperTable { get; }

        public string Name { get; }

        public string CreateSQL { get; }

        public void Backup(BackupRestoreContext context)
        {
            context.LogInformation("开始备份表" + Name + "...");
            STableFieldInfo[] columns = SuperTable.Columns;
            // The first column is the time key: its FIRST value is read with GetDateTime and its
            // monthly bounds are compared with timestamp strings, so it must hold timestamps.
            STableFieldInfo firstCol = columns[0];
            // Every column name, used as the SELECT list so CSV fields come out in column order;
            // no header line is written to the file.
            var title = string.Join(",", columns.Select(col => col.Name));

            // Stays null when the query returns no row, and null is treated as a table without
            // data.
            DateTime? first = null;
            context.Session.NewExecutor($"SELECT FIRST({firstCol.Name}) AS T FROM {Name};")
                .Execute(r =>
                {
                    first = r.GetDateTime(0);
                });

            if (first != null)
            {
                var ym = YearMonth.CreateFrom(first.Value);
                var today = DateTime.Today;
                var last = new YearMonth(today.Year, today.Month);

                // Example: earliest row in March and today in June exports March, April and May;
                // June's rows are left out. If the earliest row is in the current month, nothing
                // is exported.
                while (ym.CompareTo(last) < 0)
                {
                    var sb = new StringBuilder("SELECT ");
                    sb.Append(title).Append(" FROM ").Append(Name)
                        .Append(" WHERE ").Append(firstCol.Name).Append(" >= '").Append(ym.FirstDay);
                    var month = ym;
                    ym = ym.Next();
                    sb.Append("' AND ").Append(firstCol.Name).Append(" < '").Append(ym.FirstDay).Append("';");

                    var sql = sb.ToString();

                    // Opened only when the first row arrives, so an empty month creates no folder
                    // or file.
                    TextWriter? writer = null;
                    context.Session.NewExecutor(sql).Execute(r =>
                    {
                        sb.Clear();
                        for (int i = 0; i < columns.Length; i++)
                        {
                            if (i > 0)
                            {
                                sb.Append(',');
                            }
                            // Values are written with WriteBlock in column order, and Restore
                            // later splits the line on commas back into the same order.
                            columns[i].WriteBlock(sb, r, i);
                        }

                        if (writer == null)
                        {
                            // The folder is named after the month the rows came from, kept in
                            // month before ym was advanced.
                            var dir = IOPath.Combine(context.Path, SuperTable.Name, month.Year.ToString(), month.Month.ToString("D2"));
                            if (!Directory.Exists(dir))
                            {
                                Directory.CreateDirectory(dir);
                            }
                            // append false overwrites a file left by an earlier backup of the same
                            // month.
                            writer = new StreamWriter(IOPath.Combine(dir, Name + ".csv"), false, Encoding.UTF8);
                        }

                        writer.WriteLine(sb.ToString());
                    });

                    // Closed after each month so every month gets a file of its own.
                    if (writer != null)
                    {
                        writer.Flush();
                        writer.Close();
                    }
                }

                context.LogInformation("表" + Name + "备份完成");
            }
            else
            {
                context.LogInformation("表" + Name + "不包含任何数据");
            }
        }

        /// <summary>
        /// Same steps as Backup, with the token passed to every query. The month loop stops once
        /// cancellation is requested, keeping the files of months already finished.
        /// </summary>
        public async Task BackupAsync(BackupRestoreContext context, CancellationToken cancellationToken)
        {
            context.LogInformation("开始备份表" + Name + "...");
            STableFieldInfo[] columns = SuperTable.Columns;
            STableFieldInfo firstCol = columns[0];
            var title = string.Join(",", columns.Select(col => col.Name));

            DateTime? first = null;
            await context.Session.NewExecutor($"SELECT FIRST({firstCol.Name}) AS T FROM {Name};")
                .ExecuteAsync(r =>
                {
                    first = r.GetDateTime(0);
                }, cancellationToken);

            if (first != null)
            {
                var ym = YearMonth.CreateFrom(first.Value);
                var today = DateTime.Today;
                var last = new YearMonth(today.Year, today.Month);

                while (ym.CompareTo(last) < 0 && !cancellationToken.IsCancellationRequested)
                {
                    var sb = new StringBuilder("SELECT ");
                    sb.Append(title).Append(" FROM ").Append(Name)
                        .Append(" WHERE ").Append(firstCol.Name).Append(" >= '").Append(ym.FirstDay);
                    var month = ym;
                    ym = ym.Next();
                    sb.Append("' AND ").Append(firstCol.Name).Append(" < '").Append(ym.FirstDay).Append("';");

                    var sql = sb.ToString();

                    TextWriter? writer = null;
                    await context.Session.NewExecutor(sql).ExecuteAsync(r =>
                    {
                        sb.Clear();
                        for (int i = 0; i < columns.Length; i++)
                        {
                            if (i > 0)
                            {
                                sb.Append(',');
                            }
                            columns[i].WriteBlock(sb, r, i);
                        }

                        if (writer == null)
                        {
                            // The folder is taken from the month before ym was advanced, as in Backup.
                            var dir = IOPath.Combine(context.Path, SuperTable.Name, month.Year.ToString(), month.Month.ToString("D2"));
                            if (!Directory.Exists(dir))
                            {
                                Directory.CreateDirectory(dir);
                            }
                            writer = new StreamWriter(IOPath.Combine(dir, Name + ".csv"), false, Encoding.UTF8);
                        }

                        writer.WriteLine(sb.ToString());
                    }, cancellationToken);

                    if (writer != null)
                    {
                        writer.Flush();
                        writer.Close();
                    }
                }

                context.LogInformation("表" + Name + "备份完成");
            }
            else
            {
                context.LogInformation("表" + Name + "不包含任何数据");
            }
        }
    }
}
