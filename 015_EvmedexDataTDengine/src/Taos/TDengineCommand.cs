// Written for the build: the driver's command, which TDengineSession and TDengineFactory use.
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Evmedex.Data.TDengine.Taos.Driver;

namespace Evmedex.Data.TDengine.Taos
{
    /// <summary>
    /// A statement run on the client of its connection. Its parameters bind the '?' placeholders of
    /// the text in order: each value through the TDengineType of its runtime type, a DateTime as a
    /// timestamp in an INSERT and as text elsewhere.
    /// </summary>
    public sealed class TDengineCommand : DbCommand
    {
        private readonly TDengineParameterCollection _Parameters = new();

        [AllowNull]
        public override string CommandText { get; set; } = string.Empty;

        public override int CommandTimeout { get; set; }

        public override CommandType CommandType { get; set; } = CommandType.Text;

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource { get; set; }

        protected override DbConnection? DbConnection { get; set; }

        protected override DbParameterCollection DbParameterCollection => _Parameters;

        protected override DbTransaction? DbTransaction { get; set; }

        public override void Cancel()
        {
        }

        public override void Prepare()
        {
        }

        protected override DbParameter CreateDbParameter() => new TDengineParameter();

        public override int ExecuteNonQuery() => Run(static (c, sql, binds) => c.Execute(sql, binds));

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => Run(static (c, sql, binds) => c.Query(sql, binds));

        public override object? ExecuteScalar()
        {
            using var reader = ExecuteReader();
            return reader.Read() ? reader.GetValue(0) : null;
        }

        /// <summary>
        /// Binds the parameters into native blocks, which are freed once the client has run the
        /// statement.
        /// </summary>
        private T Run<T>(Func<IClient, string, TAOS_MULTI_BIND[], T> run)
        {
            var client = (DbConnection as TDengineConnection ?? throw new InvalidOperationException("The command has no connection.")).Client;
            var occupancies = new List<nint>();
            try
            {
                bool isInsert = CommandText.TrimStart().StartsWith("INSERT", StringComparison.OrdinalIgnoreCase);
                var binds = _Parameters.Items.Select(p => TDengineType.BindParameter(p.Value!, occupancies, isInsert, client.Precision)).ToArray();
                return run(client, CommandText, binds);
            }
            finally
            {
                foreach (var p in occupancies)
                    Marshal.FreeHGlobal(p);
            }
        }
    }
}
