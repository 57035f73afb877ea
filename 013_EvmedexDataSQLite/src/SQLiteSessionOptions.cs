/*
 * An immutable pair of database path and read-only flag, which SQLiteSessionBuilder exposes to its
 * sessions.
 */
namespace Evmedex.Data.SQLite
{
    internal sealed class SQLiteSessionOptions
    {
        public SQLiteSessionOptions(string path, bool @readonly)
        {
            Path = path;
            Readonly = @readonly;
        }

        public string Path { get; }
        public bool Readonly { get; }
    }
}
