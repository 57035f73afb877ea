/*
 * Disposable runtime context for loading: a logger, MaxPaceSize, scheme loading, SQL sessions and
 * table lists for each source (by int id) and for the destination, nullable last and current load
 * points by time or id for each source and table, parsing a type string into a ColumnDataType, and
 * writing IDataLoadTaskLoadRecord results.
 */
using Evmedex.Collections;
using Evmedex.Data;
using Evmedex.Data.Modelling;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;

namespace Evmedex.ETL
{
    public interface IDataLoadingContext : IDisposable
    {
        ILogger Logger { get; }

        int MaxPaceSize { get; }

        IMappedCollection<IDataLoadScheme, string> LoadSchemes();

        ISQLSession GetSourceSession(int id);

        IEnumerable<string> GetSourceTables(int id);

        ISQLSession GetDestinationSession();

        IEnumerable<string> GetDestinationTables();

        DateTime? GetLastLoadTimePoint(int source, string table);

        DateTime? GetCurrentLoadTimePoint(int source, string table);

        long? GetLastLoadIdPoint(int source, string table);

        long? GetCurrentLoadIdPoint(int source, string table);

        ColumnDataType ParseColumnType(string type);

        void WriteRecord(IDataLoadTaskLoadRecord record);
    }
}
