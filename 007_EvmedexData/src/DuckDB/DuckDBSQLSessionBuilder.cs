/*
 * Holds the options for one DuckDB database and creates sessions over it. A path gives a file
 * database whose parent directory is created when the file is missing; an empty path gives an
 * in-memory one. Each call opens a new connection through the DuckDBSQLSession constructor:
 * GetSession gives writable sessions and GetReadonlySession gives read-only ones.
 */
using Evmedex.Common;
using Evmedex.Data;

namespace Evmedex.Data.DuckDB
{
    /// <summary>
    /// DuckDB 会话构建对象。
    /// </summary>
    /// <param name="provider"> 会话构建对象的服务提供者。 </param>
    /// <param name="options"> 会话选项。 </param>
    internal sealed class DuckDBSQLSessionBuilder(DuckDBSessionBuilderProvider provider, DuckDBSessionOptions options)
        : ILocalSQLSessionBuilder
    {
        private readonly DuckDBSessionBuilderProvider _Provider = provider;

        private readonly DuckDBSessionOptions _Options = options;

        /// <inheritdoc />
        public string Path => _Options.Path;

        /// <inheritdoc />
        public string[] Extensions => _Options.Extensions ?? [];

        /// <inheritdoc />
        public ILocalSQLSessionBuilderProvider Provider  => _Provider;

        /// <inheritdoc />
        public DatabaseFeatures Features => DatabaseFeatures.FullTextSearch;

        /// <inheritdoc />
        public ILocalSQLSession GetReadonlySession()
        {
            // Always opened with ACCESS_MODE READ_ONLY and without a transaction.
            return new DuckDBSQLSession(this, true);
        }

        /// <inheritdoc />
        public ILocalSQLSession GetSession()
        {
            // 判断是否指定了数据库文件路径：

            if (string.IsNullOrEmpty(Path))
            {
                return new DuckDBSQLSession(this, false);
            }
            else
            {
                // A relative path is resolved against the process's current directory before the
                // file check.
                var fullPath = System.IO.Path.GetFullPath(Path);

                // 文件不存在则创建所在目录：

                if (!System.IO.File.Exists(fullPath))
                {
                    var directory = System.IO.Path.GetDirectoryName(fullPath);
                    if (!System.IO.Directory.Exists(directory))
                    {
                        System.IO.Directory.CreateDirectory(directory);
                    }
                }

                // No flag is passed, and IsReadOnly treats null as false, so this session is
                // writable like the in-memory one.
                var sqlite = new DuckDBSQLSession(this);

                return sqlite;
            }
        }

        /// <inheritdoc />
        public ILocalSQLSession GetSession(ILocalCreation creation)
        {
            // 判断是否指定了数据库文件路径：

            if (string.IsNullOrEmpty(Path))
            {
                var ses = new DuckDBSQLSession(this, false);
                // An in-memory database always starts empty, so the callback is always told it is
                // new.
                creation.OnSession(ses, true);
                return ses;
            }
            else
            {
                // 获取完整路径：

                var filepath = System.IO.Path.GetFullPath(Path);

                // 文件不存在则创建所在目录：

                var isNew = false;

                if (!System.IO.File.Exists(filepath))
                {
                    var directory = System.IO.Path.GetDirectoryName(filepath);
                    if (!System.IO.Directory.Exists(directory))
                    {
                        System.IO.Directory.CreateDirectory(directory);
                    }
                    // isNew is true only when the file did not exist before the session opened it.
                    isNew = true;
                }

                // 新建会话连接：

                var sqlite = new DuckDBSQLSession(this);

                // 用户生成回调：

                creation?.OnSession(sqlite, isNew);

                return sqlite;
            }
        }
    }
}
