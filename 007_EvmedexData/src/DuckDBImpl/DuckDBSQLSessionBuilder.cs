/*
 * Creates DuckDB sessions from fixed options, deciding read-only mode and preparing the database
 * file's folder before a session opens. With no path, every session is writable and no file
 * handling happens. With a path, sessions use the configured read-only flag, and missing parent
 * directories are created first. The creation overload also tells a callback whether the database
 * file was absent before the call.
 */
using Evmedex.Data;
using DuckDB.NET.Data;

namespace Evmedex.Data.DuckDBImpl;

#region DuckDBSQLSessionBuilder - Builds DuckDB session

/// <summary>
/// DuckDB session builder for DuckDB database access.
/// </summary>
internal sealed class DuckDBSQLSessionBuilder : ILocalSQLSessionBuilder
{
    //=> Behavioral methods

    #region Construction - Creates the DuckDBSQLSessionBuilder

    private readonly DuckDBSessionBuilderProvider _Provider;
    private readonly DuckDBSessionOptions _Options;

    public DuckDBSQLSessionBuilder(DuckDBSessionBuilderProvider provider, DuckDBSessionOptions options)
    {
        _Provider = provider;
        _Options = options;
    }

    #endregion


    public string? Path => _Options.Path;

    /// <summary>
    /// A null extension list becomes an empty array, so callers can iterate without a null check.
    /// </summary>
    public string[] Extensions => _Options.Extensions ?? [];

    public ILocalSQLSessionBuilderProvider Provider => _Provider;

    public DatabaseFeatures Features => DatabaseFeatures.Bulkcopy | DatabaseFeatures.Merge | DatabaseFeatures.Purge;


    /// <inheritdoc/>
    public ILocalSQLSession Build() => GetSession();

    /// <inheritdoc/>
    public ILocalSQLSession GetReadonlySession()
    {
        // Read-only whatever the path or options say, and no directory is created.
        return new DuckDBSQLSession(this,
            @readonly: true);
    }

    /// <inheritdoc/>
    public ILocalSQLSession GetSession()
    {
        // A null or empty path gives a writable session and skips all file handling.
        if (string.IsNullOrEmpty(Path))
        {
            return new DuckDBSQLSession(this,
                @readonly: false);
        }

        // A relative path resolves against the current working directory, so "data/x.db" becomes
        // an absolute path under it.
        var fullPath = System.IO.Path.GetFullPath(Path);
        if (!System.IO.File.Exists(fullPath))
        {
            var dirPath = System.IO.Path.GetDirectoryName(fullPath);
            if (!System.IO.Directory.Exists(dirPath))
            {
                // CreateDirectory also creates any missing parent folders along the way.
                System.IO.Directory.CreateDirectory(dirPath!);
            }
        }

        return new DuckDBSQLSession(this, _Options.Readonly);
    }

    /// <inheritdoc/>
    public ILocalSQLSession GetSession(ILocalCreation? creation)
    {
        if (string.IsNullOrEmpty(Path))
        {
            var s = new DuckDBSQLSession(this, @readonly: false);
            // With no path there is no file to check, so the callback is always told the session
            // is empty.
            creation?.OnSession(s, true);
            return s;
        }

        bool empty = false;
        var fullPath = System.IO.Path.GetFullPath(Path);
        if (!System.IO.File.Exists(fullPath))
        {
            var dirPath = System.IO.Path.GetDirectoryName(fullPath);
            if (!System.IO.Directory.Exists(dirPath))
            {
                System.IO.Directory.CreateDirectory(dirPath!);
            }
            // Set only when the file was absent before this call; an existing file leaves it
            // false.
            empty = true;
        }

        var session = new DuckDBSQLSession(this, _Options.Readonly);
        // The callback runs after the session object is built and before it is returned.
        creation?.OnSession(session, empty);

        return session;
    }
}

#endregion
