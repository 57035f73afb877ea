// Written for the build: the driver's connection, which TDengineSession and TDengineFactory use.
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using Evmedex.Data.TDengine.Taos.Driver;

namespace Evmedex.Data.TDengine.Taos
{
    /// <summary>
    /// A connection to a TDengine server. Open reads the connection string through DatabaseServer
    /// (host, port, db, user, password, protocol and options) and builds the client of its protocol.
    /// TDengine has no transactions.
    /// </summary>
    public sealed class TDengineConnection(string connectionString) : DbConnection
    {
        private IClient? _Client;
        private string _Database = string.Empty;
        private string _DataSource = string.Empty;

        [AllowNull]
        public override string ConnectionString { get; set; } = connectionString;

        public override string Database => _Database;

        public override string DataSource => _DataSource;

        public override string ServerVersion => Client.ServerVersion;

        public string ClientVersion => Client.ClientVersion;

        public override ConnectionState State => _Client is null ? ConnectionState.Closed : ConnectionState.Open;

        internal IClient Client => _Client ?? throw new InvalidOperationException("The connection is not open.");

        public override void Open()
        {
            if (_Client is not null)
                return;
            if (!DatabaseServer.TryParse(ConnectionString, out var server))
                throw new InvalidOperationException("The connection string is empty.");
            _Client = server.Protocol.Build(server);
            _Database = server.Database ?? string.Empty;
            _DataSource = $"{server.Host}:{server.Port}";
        }

        public override void Close()
        {
            _Client?.Dispose();
            _Client = null;
        }

        /// <summary>
        /// Makes the database current on the open connection.
        /// </summary>
        public override void ChangeDatabase(string databaseName)
        {
            Client.Execute($"USE `{databaseName}`", []);
            _Database = databaseName;
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
            => throw new NotSupportedException("TDengine has no transactions.");

        protected override DbCommand CreateDbCommand() => new TDengineCommand { Connection = this };

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Close();
            base.Dispose(disposing);
        }
    }
}
