/*
 * Collects rows in a temporary comma-separated file, then loads that file into one table with
 * MySqlBulkLoader in local mode and commits the session. WriteRow appends one line per call, with
 * values in the order of the columns given at construction. Commit closes the file before running
 * the load. Dispose deletes the file whether or not Commit ran.
 */
namespace Evmedex.Data.MySQL;

using System.Globalization;
using MySql.Data.MySqlClient;

internal sealed class MySQLReplicator
    : IReplicator, IDisposable
{
    private readonly MySQLSession _Session;
#pragma warning disable CA2213 // Die ordnungsgemäß weggefallenen Verwerfung für nicht verwaltete Typen m. Felder.
    private readonly MySqlBulkLoader _BulkLoader;
#pragma warning restore CA2213 // Die ordnungsgemäß weggefallenen Verwerfung für nicht verwaltete Typen m. Felder.
    private readonly string _TmpFileName;

    private int _Rows;
    private TextWriter? _Writer;

    public MySQLReplicator(MySQLSession session, string table, params string[] columns)
    {
        _Session = session;
        // GetTempFileName creates the empty file at once, so the file exists even if no row is
        // written.
        _TmpFileName = Path.GetTempFileName();
        // These settings must match WriteRow's output: comma-separated fields, a double quote as
        // both quote and escape character, CRLF line ends and no header line to skip. The as cast
        // yields null unless the session's connection is a MySqlConnection.
        _BulkLoader = new MySqlBulkLoader(session.Connection as MySqlConnection)
        {
            TableName = table,
            FieldTerminator = ",",
            FieldQuotationCharacter = '\"',
            EscapeCharacter = '\"',
            LineTerminator = "\r\n",
            FileName = _TmpFileName,
            NumberOfLinesToSkip = 0,
            Local = true
        };
        _BulkLoader.Columns.AddRange(columns);
        _Writer = new StreamWriter(_TmpFileName);
    }

    /// <summary>
    /// Flushing and closing come before Load so the loader reads every written row. The method
    /// returns the count from Load.
    /// </summary>
    public int Commit()
    {
        _Writer!.Flush();
        _Writer.Close();
        // Clearing the field stops Dispose from disposing the closed writer again.
        _Writer = null;
        int r = _BulkLoader.Load();
        _Session.Commit();
        return r;
    }

    public void Dispose()
    {
        _Writer?.Dispose();
        File.Delete(_TmpFileName);
    }

    /// <summary>
    /// This counts WriteRow calls, not rows the loader accepted.
    /// </summary>
    public bool IsEmpty => _Rows == 0;

    public void WriteRow(params object?[] values)
    {
        bool first = true;
        foreach (object? value in values)
        {
            if (first)
            {
                first = false;
            }
            else
            {
                _Writer!.Write(',');
            }

            if (value == null)
            {
                _Writer!.Write("NULL");
            }
            else if (value is string s)
            {
                // Strings containing the field terminator, a quote or a line break are quoted; embedded quotes are
                // doubled to match the escape character. Example: a,"b becomes "a,""b".
                if (s.Contains(',') || s.Contains('"') || s.Contains('\r') || s.Contains('\n'))
                {
                    _Writer!.Write('"');
                    foreach (char c in s)
                    {
                        if (c == '"')
                            _Writer.Write('"');
                        _Writer.Write(c);
                    }

                    _Writer.Write('"');
                }
                else
                {
                    _Writer!.Write(s);
                }
            }
            else
            {
                // Non-string values use the invariant culture, so a double 1.5 is written as 1.5
                // and never as 1,5, which would split the field.
                _Writer!.Write(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
        }

        _Writer!.Write("\r\n");
        _Rows++;
    }
}
