/*
 * Hands out SQLite sessions for one configured path. Writable sessions use an in-memory database
 * when the path is null or empty; otherwise they open the file at its full path, creating the
 * missing parent folder first. The optional creation callback receives each writable session with
 * a flag saying whether the database is new. Read-only sessions need the file to exist already.
 */
#nullable enable

using System;
using System.IO;

namespace Evmedex.Data.SQLite
{
    /// <summary>
    /// 本地数据库。这个实现里面，如果创建连接时指定的文件不存在，会先创建。
    /// </summary>
    internal sealed class LocalSQLSessionBuilder : ILocalSQLSessionBuilder
    {
        /// <summary>
        /// A null or empty value selects the in-memory database in GetSession.
        /// </summary>
        private readonly string _Path;
        /// <summary>
        /// 构建本地数据库
        /// </summary>
        public LocalSQLSessionBuilder(string path)
        {
            _Path = path;
        }

        /// <summary>
        /// 文件路径
        /// </summary>
        public string Path => _Path;

        /// <summary>
        /// 数据库功能
        /// </summary>
        public DatabaseFeatures Features => DatabaseFeatures.Local;

        /// <summary>
        /// 获取可写会话
        /// </summary>
        public ISQLSession GetSession(ILocalCreation? creation)
        {
            if (string.IsNullOrEmpty(_Path)) //内存数据库
            {
                SQLiteSession res = new SQLiteSession(":memory:", false);
                // An in-memory database starts empty on every open, so it is always reported as
                // new.
                creation?.OnSession(res, true);
                return res;
            }
            else
            {
                bool isnew = false;
                string path = System.IO.Path.GetFullPath(_Path);
                if (!File.Exists(path))
                {
                    // Only the parent folder is created here; no file is written before the
                    // session opens.
                    string d = System.IO.Path.GetDirectoryName(path);
                    if (!Directory.Exists(d))
                        Directory.CreateDirectory(d);
                    // The flag is set before the session opens, because a check made after opening
                    // could see a file the open had just made.
                    isnew = true;

                }

                SQLiteSession res = new SQLiteSession(path, false);
                creation?.OnSession(res, isnew);
                return res;
            }
        }

        /// <summary>
        /// 获取只读会话
        /// </summary>
        public ISQLSession GetReadonlySession()
        {
            //如果文件不存在，会出错
            string path = System.IO.Path.GetFullPath(_Path);
            if (File.Exists(path))
                return new SQLiteSession(path, true);
            else
                throw new ArgumentException("数据库文件" + path + "不存在", nameof(path));
        }

        /// <summary>
        /// ToString
        /// </summary>
        public override string ToString()
        {
            // Shows the path as configured, not the resolved full path.
            return "SQLite=" + _Path;
        }
    }
}
