/*
 * Holds the options for one SQLite database and hands out sessions on it. The writable getters
 * resolve the path to a full path, create the missing folder so SQLite can create the file on
 * open, and build a SQLiteSession that reads Path and ReadOnly back from this builder. An empty
 * path gives a writable session on SQLite's private temporary database. The creation callback is
 * told whether the database is new.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace Evmedex.Data.SQLite
{
    internal sealed class SQLiteSessionBuilder : ILocalSQLSessionBuilder
    {
        private readonly SQLiteSessionOptions _Options;
        private readonly bool _ReadOnly;

        public SQLiteSessionBuilder(SQLiteSessionBuilderProvider provider, SQLiteSessionOptions options)
        {
            Provider = provider;
            _Options = options;
        }

        public string Path => _Options.Path;
        public bool ReadOnly => _Options.Readonly;
        /// <summary>
        /// Names the synchronous Backup and the Purge that SQLiteSession implements.
        /// </summary>
        public DatabaseFeatures Features => DatabaseFeatures.Backup | DatabaseFeatures.Purge;

        public ILocalSQLSessionBuilderProvider Provider { get; }

        public ILocalSQLSession GetSession(ILocalCreation creation)
        {
            if (string.IsNullOrEmpty(Path))
            {
                // An empty data source makes SQLite open a private temporary database, so the
                // session is forced writable and reported as new.
                var tmp = new SQLiteSession(this, false);
                creation.OnSession(tmp, true);
                return tmp;
            }
            else
            {
                // isNew is fixed before the session opens, because opening in read-write-create
                // mode creates the missing file.
                var isNew = false;
                var dbPath = System.IO.Path.GetFullPath(Path);
                if (!File.Exists(dbPath))
                {
                    var folder = System.IO.Path.GetDirectoryName(dbPath);
                    if (!Directory.Exists(folder))
                    {
                        Directory.CreateDirectory(folder);
                    }
                    isNew = true;
                }
                var tmp = new SQLiteSession(this);
                creation?.OnSession(tmp, isNew);
                return tmp;
            }
        }
        /// <summary>
        /// Unlike the other getters, this one treats a missing file as an error, since a read-only
        /// connection cannot create it.
        /// </summary>
        public ILocalSQLSession GetReadonlySession()
        {
            var dbPath = System.IO.Path.GetFullPath(Path);
            if (File.Exists(dbPath))
            {
                return new SQLiteSession(this, true);
            }
            else
            {
                throw new ArgumentException($"数据库文件{dbPath}不存在", "path");
            }
        }
        /// <summary>
        /// Prepares the folder as GetSession(creation) does but does not report whether the file is
        /// new. Build delegates here.
        /// </summary>
        public ILocalSQLSession GetSession()
        {
            if (string.IsNullOrEmpty(Path))
            {
                return new SQLiteSession(this, false);
            }
            else
            {
                var dbPath = System.IO.Path.GetFullPath(Path);
                if (!File.Exists(dbPath))
                {
                    var folder = System.IO.Path.GetDirectoryName(dbPath);
                    if (!Directory.Exists(folder))
                    {
                        Directory.CreateDirectory(folder);
                    }
                }
                return new SQLiteSession(this);
            }
        }
        public ILocalSQLSession Build() => GetSession();

        /// <summary>
        /// For path data/a.db, this gives SQLite=data/a.db.
        /// </summary>
        public override string ToString()
        {
            return $"SQLite={Path}";
        }
    }
}
