/*
 * Caches SQL session builders under a 64-bit key derived from the parsed connection string. Each
 * builder from the source is wrapped so that its sessions are cached too. Parsing goes through the
 * source's own connection string builder, so the key depends on the fields that parser extracts.
 * String hash codes in .NET are randomized per process, so the same string yields a different key
 * in another run.
 */
using Evmedex.Data;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;

#nullable enable

namespace Evmedex.Internal
{
    sealed class SQLSessionBuilderProviderWrapper : ISQLSessionBuilderProvider
    {
        private readonly ISQLSessionBuilderProvider _Source;
        private readonly IDictionary<ulong, ISQLSessionBuilder> _SessionBuilders;
        private static readonly ulong _InitialHashCode = 8767327526006768977;

        public SQLSessionBuilderProviderWrapper(ISQLSessionBuilderProvider source)
        {
            _Source = source;
            _SessionBuilders = new ConcurrentDictionary<ulong, ISQLSessionBuilder>();
        }

        /// <summary>
        /// Shifts the running value left by five, folds its top five bits back into the low end and
        /// XORs in the hash code. Example: Roll(1, 0) gives 32, and Roll(0x8000000000000000, 0)
        /// gives 16, because the high bit drops out of the left shift and reappears through value
        /// &gt;&gt; 59.
        /// </summary>
        private static ulong Roll(ulong value, int hashCode) => ((value << 5) ^ ((value >> 59) ^ (ulong)hashCode)) & 0xffffffffffffffff;

        /// <summary>
        /// A null field rolls in int.MinValue, so a missing host or user still changes the key.
        /// </summary>
        private static ulong Roll(ulong value, object? obj) => Roll(value, obj?.GetHashCode() ?? int.MinValue);

        /// <summary>
        /// Host, port, server, database, user and the whole string go into the key; strings that
        /// differ in password or other options get separate builders. The order of the fields matters.
        /// </summary>
        private ulong HashConnectionString(string connectionString)
        {
            var connection = _Source.ConnectionStringBuilder.Parse(connectionString);
            ulong hash = _InitialHashCode;
            hash = Roll(hash, connection.Host);
            hash = Roll(hash, connection.Port);
            hash = Roll(hash, connection.Server);
            hash = Roll(hash, connection.Database);
            hash = Roll(hash, connection.User);
            return Roll(hash, connectionString);
        }

        #region Implementation of ISQLSessionBuilderProvider #########################################################

        public IConnectionStringBuilder ConnectionStringBuilder => _Source.ConnectionStringBuilder;

        public string Description => _Source.Description;

        public Data.Modelling.IModeler? Modeler => _Source.Modeler;

        public string Name => ((INamed)_Source).Name;

        public ISQLSessionBuilder GetSessionBuilder(string connectionString)
        {
            // The key alone identifies the builder, so two connection strings with equal keys
            // share one builder.
            ulong hashCode = HashConnectionString(connectionString);
            if (_SessionBuilders.TryGetValue(hashCode, out var r))
                return r;
            r = _Source.GetSessionBuilder(connectionString);
            r = new SQLSessionBuilderWrapper(r);
            // When another thread has already stored the same key, the indexer replaces that entry.
            _SessionBuilders[hashCode] = r;
            return r;
        }
        #endregion
    }
}
