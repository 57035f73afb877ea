/*
 * Assembles SQL text from ordered fragments and defers parameter binding to callbacks that run
 * against an executor. Fragments live in _Parts and are joined in insertion order. _NamedParts
 * maps a name to one fragment's index so text can be added to that slot later. _Actions holds
 * callbacks whose index is written into the text as a placeholder. CreateExecutor hands the joined
 * text to a session and replays every callback on the executor it returns, while LiteralString
 * replays them on the nested FakeExecutor, which renders each value as SQL literal text and
 * substitutes it to give one self-contained statement.
 */
using Evmedex.Utils;
using System.Linq;
using System.Data.Common;
using System.Globalization;
using System.Numerics;
using System.Text;

namespace Evmedex.Data;

/// <summary>
/// Every Append method returns this, so calls chain; the three collections must stay in step, since
/// names hold indices into _Parts and placeholders hold indices into _Actions.
/// </summary>
public class SQLStatementBuilder
{
    /// <summary>
    /// Maps a name, compared ignoring case, to the index in _Parts of a slot reserved by
    /// AppendNamed; the indices stay valid because fragments are only added or replaced in place,
    /// and removed only by Reset.
    /// </summary>
    private readonly Dictionary<string, int> _NamedParts;
    /// <summary>
    /// SQL fragments in output order, joined with string.Concat by every output method.
    /// </summary>
    private readonly List<string> _Parts;
    /// <summary>
    /// Parameter callbacks in registration order; a callback's index is the number written into the
    /// text for it, and LiteralString and CreateExecutor replay them in this order.
    /// </summary>
    private readonly List<Action<IExecutor>> _Actions;

    /// <summary>
    /// Executor that never touches a database: it records the values the callbacks add, already
    /// rendered as literal SQL text, and Command merges them into the statement. Positional values
    /// land in _Parameters in call order, so the value at index i fills placeholder {i}.
    /// </summary>
    private sealed class FakeExecutor : IExecutor
    {
        private readonly string _SQL;
        private readonly LiteralStringOptions _Options;
        private string? _Command;
        private readonly List<object?> _Parameters = [];
        /// <summary>
        /// Named values keyed by parameter name; Dictionary.Add throws ArgumentException when
        /// callbacks add the same name twice.
        /// </summary>
        private readonly IDictionary<string, object?> _NamedParameters = new Dictionary<string, object?>();

        public FakeExecutor(string sql, LiteralStringOptions options)
        {
            _SQL = sql;
            _Options = options;
        }

        private string BuildLiteralSQL()
        {
            // Positional values go through string.Format first, so any brace that is not a
            // placeholder in the assembled SQL breaks the rendering. Named values are then
            // replaced through the Replace extension, whose matching rules live in Evmedex.Utils.
            return string.Format(_SQL, _Parameters.ToArray()).Replace(_NamedParameters);
        }

        /// <summary>
        /// Wraps the value in the configured quote character and doubles each embedded one, e.g.
        /// with ' the value O'Brien becomes 'O''Brien'; when QuotedChar formats to an empty string
        /// the value is returned as is.
        /// </summary>
        private string Quote(string value)
        {
            var quote = $"{_Options.QuotedChar}";
            if (quote.Length == 0) return value;
            return quote + value.Replace(quote, quote + quote) + quote;
        }

        /// <summary>
        /// Renders one value as SQL literal text into builder, for object-typed parameters and for
        /// each item of an enumerable. Strings go through Quote, while dates, times and GUIDs are
        /// only wrapped in QuotedChar, without doubling, using the format strings from the options.
        /// </summary>
        private void ToString(object? obj, StringBuilder builder)
        {
            switch (obj)
            {
                case null:
                    builder.Append("NULL");
                    break;
                case string str:
                    builder.Append(Quote(str));
                    break;
                case DateTime tm:
                    builder.Append(_Options.QuotedChar)
                        .Append(tm.ToString(_Options.TimestampFormatString))
                        .Append(_Options.QuotedChar);
                    break;
                case TimeOnly time:
                    builder.Append(_Options.QuotedChar)
                        .Append(time.ToString(_Options.TimeOnlyFormatString))
                        .Append(_Options.QuotedChar);
                    break;
                // A TimeSpan is written unquoted as its total milliseconds, e.g. 1.5 seconds gives
                // 1500.
                case TimeSpan t:
                    builder.Append(t.TotalMilliseconds);
                    break;
                case Guid g:
                    builder.Append(_Options.QuotedChar).Append(g).Append(_Options.QuotedChar);
                    break;
                case DateOnly d:
                    builder.Append(_Options.QuotedChar)
                        .Append(d.ToString(_Options.DateOnlyFormatString))
                        .Append(_Options.QuotedChar);
                    break;
                default:
                    // Other values are written in the invariant culture, so numbers use '.' as the
                    // decimal separator.
                    builder.Append(Convert.ToString(obj, CultureInfo.InvariantCulture));
                    break;
            }
        }

        /// <summary>
        /// Built on the first read and cached, so values added after that are not reflected in the
        /// returned text.
        /// </summary>
        public string Command => _Command ??= BuildLiteralSQL();

        /// <summary>
        /// Array, blob and JSON values have no literal form here; each of these overloads throws
        /// NotSupportedException, so a callback using them cannot be rendered by LiteralString.
        /// </summary>
        public IExecutor AddArrayParameter<T>(string name, T[] value)
        {
            throw new NotSupportedException();
        }

        public IExecutor AddArrayParameter<T>(T[] value)
        {
            throw new NotSupportedException();
        }

        public IExecutor AddBlobParameter(string name, byte[] value, int offset, int length)
        {
            throw new NotSupportedException();
        }

        public IExecutor AddBlobParameter(byte[] value, int offset, int length)
        {
            throw new NotSupportedException();
        }

        public IExecutor AddJsonParameter<T>(string name, T value)
        {
            throw new NotSupportedException();
        }

        public IExecutor AddJsonParameter<T>(T value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Stores the bare keyword NULL, so it is substituted unquoted where the name stood.
        /// </summary>
        public IExecutor AddNullParameter(string name)
        {
            _NamedParameters.Add(name, "NULL");
            return this;
        }

        public IExecutor AddNullParameter()
        {
            _Parameters.Add("NULL");
            return this;
        }

        public IExecutor AddParameter(string name, object value)
        {
            var builder = new StringBuilder();
            ToString(value, builder);
            _NamedParameters.Add(name, builder.ToString());
            return this;
        }

        public IExecutor AddParameter(string name, string? value)
        {
            if (value == null) return AddNullParameter(name);
            _NamedParameters.Add(name, Quote(value));
            return this;
        }

        /// <summary>
        /// Integer types are stored boxed rather than as text, leaving their formatting to the
        /// named replacement or to string.Format.
        /// </summary>
        public IExecutor AddParameter(string name, int? value)
        {
            if (!value.HasValue) return AddNullParameter(name);
            _NamedParameters.Add(name, value);
            return this;
        }

        /// <summary>
        /// Floating and decimal values are formatted with the invariant culture before storing, so
        /// 1.5 stays 1.5 even under a culture that writes 1,5.
        /// </summary>
        public IExecutor AddParameter(string name, float? value)
        {
            if (!value.HasValue) return AddNullParameter(name);
            _NamedParameters.Add(name, value.Value.ToString(CultureInfo.InvariantCulture));
            return this;
        }

        public IExecutor AddParameter(string name, long? value)
        {
            if (!value.HasValue) return AddNullParameter(name);
            _NamedParameters.Add(name, value);
            return this;
        }

        public IExecutor AddParameter(string name, short? value)
        {
            if (!value.HasValue) return AddNullParameter(name);
            _NamedParameters.Add(name, value);
            return this;
        }

        public IExecutor AddParameter(string name, double? value)
        {
            if (!value.HasValue) return AddNullParameter(name);
            _NamedParameters.Add(name, value.Value.ToString(CultureInfo.InvariantCulture));
            return this;
        }

        public IExecutor AddParameter(string name, decimal? value)
        {
            if (!value.HasValue) return AddNullParameter(name);
            _NamedParameters.Add(name, value.Value.ToString(CultureInfo.InvariantCulture));
            return this;
        }

        /// <summary>
        /// Date and time values use the matching format string from the options and are wrapped in
        /// QuotedChar without escaping.
        /// </summary>
        public IExecutor AddParameter(string name, DateTime? value)
        {
            if (!value.HasValue) return AddNullParameter(name);
            var str = value.Value.ToString(_Options.TimestampFormatString);
            _NamedParameters.Add(name, _Options.QuotedChar + str + _Options.QuotedChar);
            return this;
        }

        public IExecutor AddParameter(string name, TimeSpan? value)
        {
            if (!value.HasValue) return AddNullParameter(name);
            _NamedParameters.Add(name, value.Value.TotalMilliseconds);
            return this;
        }

        public IExecutor AddParameter(string name, DateOnly? value)
        {
            if (!value.HasValue) return AddNullParameter(name);
            var str = value.Value.ToString(_Options.DateOnlyFormatString);
            _NamedParameters.Add(name, _Options.QuotedChar + str + _Options.QuotedChar);
            return this;
        }

        public IExecutor AddParameter(string name, TimeOnly? value)
        {
            if (!value.HasValue) return AddNullParameter(name);
            var str = value.Value.ToString(_Options.TimeOnlyFormatString);
            _NamedParameters.Add(name, _Options.QuotedChar + str + _Options.QuotedChar);
            return this;
        }

        public IExecutor AddParameter(string name, bool? value)
        {
            if (!value.HasValue) return AddNullParameter(name);
            _NamedParameters.Add(name, value);
            return this;
        }

        public IExecutor AddParameter(string name, Guid? value)
        {
            if (!value.HasValue) return AddNullParameter(name);
            _NamedParameters.Add(name, _Options.QuotedChar + value.Value + _Options.QuotedChar);
            return this;
        }

        public IExecutor AddParameter(string name, byte? value)
        {
            if (!value.HasValue) return AddNullParameter(name);
            _NamedParameters.Add(name, value);
            return this;
        }

        public IExecutor AddParameter(string name, ulong? value)
        {
            if (!value.HasValue) return AddNullParameter(name);
            _NamedParameters.Add(name, value);
            return this;
        }

        public IExecutor AddParameter(string name, uint? value)
        {
            if (!value.HasValue) return AddNullParameter(name);
            _NamedParameters.Add(name, value);
            return this;
        }

        public IExecutor AddParameter(string name, ushort? value)
        {
            if (!value.HasValue) return AddNullParameter(name);
            _NamedParameters.Add(name, value);
            return this;
        }

        public IExecutor AddParameter(string name, sbyte? value)
        {
            if (!value.HasValue) return AddNullParameter(name);
            _NamedParameters.Add(name, value);
            return this;
        }

        public IExecutor AddParameter(string name, BigInteger? value)
        {
            if (!value.HasValue) return AddNullParameter(name);
            _NamedParameters.Add(name, value);
            return this;
        }

        /// <summary>
        /// Positional overloads mirror the named ones but append to _Parameters, so the nth
        /// positional value added fills placeholder {n}.
        /// </summary>
        public IExecutor AddParameter(object? value)
        {
            var builder = new StringBuilder();
            ToString(value, builder);
            _Parameters.Add(builder.ToString());
            return this;
        }

        public IExecutor AddParameter(string? value)
        {
            if (value == null) return AddNullParameter();
            _Parameters.Add(Quote(value));
            return this;
        }

        public IExecutor AddParameter(int? value)
        {
            if (!value.HasValue) return AddNullParameter();
            _Parameters.Add(value);
            return this;
        }

        public IExecutor AddParameter(long? value)
        {
            if (!value.HasValue) return AddNullParameter();
            _Parameters.Add(value);
            return this;
        }

        public IExecutor AddParameter(short? value)
        {
            if (!value.HasValue) return AddNullParameter();
            _Parameters.Add(value);
            return this;
        }

        public IExecutor AddParameter(float? value)
        {
            if (!value.HasValue) return AddNullParameter();
            _Parameters.Add(value.Value.ToString(CultureInfo.InvariantCulture));
            return this;
        }

        public IExecutor AddParameter(double? value)
        {
            if (!value.HasValue) return AddNullParameter();
            _Parameters.Add(value.Value.ToString(CultureInfo.InvariantCulture));
            return this;
        }

        public IExecutor AddParameter(decimal? value)
        {
            if (!value.HasValue) return AddNullParameter();
            _Parameters.Add(value.Value.ToString(CultureInfo.InvariantCulture));
            return this;
        }

        public IExecutor AddParameter(DateTime? value)
        {
            if (!value.HasValue) return AddNullParameter();
            var str = value.Value.ToString(_Options.TimestampFormatString);
            _Parameters.Add(_Options.QuotedChar + str + _Options.QuotedChar);
            return this;
        }

        public IExecutor AddParameter(TimeSpan? value)
        {
            if (!value.HasValue) return AddNullParameter();
            _Parameters.Add(value.Value.TotalMilliseconds);
            return this;
        }

        public IExecutor AddParameter(DateOnly? value)
        {
            if (!value.HasValue) return AddNullParameter();
            var str = value.Value.ToString(_Options.DateOnlyFormatString);
            _Parameters.Add(_Options.QuotedChar + str + _Options.QuotedChar);
            return this;
        }

        public IExecutor AddParameter(TimeOnly? value)
        {
            if (!value.HasValue) return AddNullParameter();
            var str = value.Value.ToString(_Options.TimeOnlyFormatString);
            _Parameters.Add(_Options.QuotedChar + str + _Options.QuotedChar);
            return this;
        }

        public IExecutor AddParameter(bool? value)
        {
            if (!value.HasValue) return AddNullParameter();
            _Parameters.Add(value);
            return this;
        }

        public IExecutor AddParameter(Guid? value)
        {
            if (!value.HasValue) return AddNullParameter();
            _Parameters.Add(_Options.QuotedChar + value.Value + _Options.QuotedChar);
            return this;
        }

        public IExecutor AddParameter(byte? value)
        {
            if (!value.HasValue) return AddNullParameter();
            _Parameters.Add(value);
            return this;
        }

        public IExecutor AddParameter(ulong? value)
        {
            if (!value.HasValue) return AddNullParameter();
            _Parameters.Add(value);
            return this;
        }

        public IExecutor AddParameter(uint? value)
        {
            if (!value.HasValue) return AddNullParameter();
            _Parameters.Add(value);
            return this;
        }

        public IExecutor AddParameter(ushort? value)
        {
            if (!value.HasValue) return AddNullParameter();
            _Parameters.Add(value);
            return this;
        }

        public IExecutor AddParameter(sbyte? value)
        {
            if (!value.HasValue) return AddNullParameter();
            _Parameters.Add(value);
            return this;
        }

        public IExecutor AddParameter(BigInteger? value)
        {
            if (!value.HasValue) return AddNullParameter();
            _Parameters.Add(value);
            return this;
        }

        /// <summary>
        /// Renders every item and joins them with commas into one positional value, e.g. 1, "a" and
        /// null become 1,'a',NULL with a ' quote; an empty sequence gives an empty string.
        /// </summary>
        public IExecutor AddParameter(System.Collections.IEnumerable values)
        {
            var builder = new StringBuilder();
            foreach (var item in values)
            {
                if (builder.Length > 0) builder.Append(',');
                ToString(item, builder);
            }
            _Parameters.Add(builder.ToString());
            return this;
        }

        /// <summary>
        /// Running or reading is not available on this executor; these members throw
        /// NotImplementedException, and its only output is Command.
        /// </summary>
        public int Execute()
        {
            throw new NotImplementedException();
        }

        public void Execute(Action<DbDataReader> reading)
        {
            throw new NotImplementedException();
        }

        public Task<int> ExecuteAsync(CancellationToken token)
        {
            throw new NotImplementedException();
        }

        public Task ExecuteAsync(Action<DbDataReader> reading, CancellationToken token)
        {
            throw new NotImplementedException();
        }

        public void ExecuteWhile(Func<DbDataReader, bool> reading)
        {
            throw new NotImplementedException();
        }

        public Task ExecuteWhileAsync(Func<DbDataReader, bool> reading, CancellationToken token)
        {
            throw new NotImplementedException();
        }

        public IReadOnlyCollection<T> Read<T>(Func<DbDataReader, T> reading)
        {
            throw new NotImplementedException();
        }

        public void Read(IRowReader reader)
        {
            throw new NotImplementedException();
        }

        public void Read(params IRowReader[] readers)
        {
            throw new NotImplementedException();
        }

        public void Read(IDataRowHandler handler)
        {
            throw new NotImplementedException();
        }

        public Task<IReadOnlyCollection<T>> ReadAsync<T>(Func<DbDataReader, T> reading, CancellationToken token)
        {
            throw new NotImplementedException();
        }

        public Task ReadAsync(IRowReader reader, CancellationToken token)
        {
            throw new NotImplementedException();
        }

        public Task ReadAsync(CancellationToken token, params IRowReader[] readers)
        {
            throw new NotImplementedException();
        }

        public Task ReadAsync(IDataRowHandler handler, CancellationToken token)
        {
            throw new NotImplementedException();
        }

        public T? ReadFirst<T>(Func<DbDataReader, T?> handler)
        {
            throw new NotImplementedException();
        }

        public Task<T?> ReadFirstAsync<T>(Func<DbDataReader, T?> handler, CancellationToken token)
        {
            throw new NotImplementedException();
        }

        public T? ReadScalar<T>()
        {
            throw new NotImplementedException();
        }

        public Task<T?> ReadScalarAsync<T>(CancellationToken token)
        {
            throw new NotImplementedException();
        }

        public IRowIterator ReadRowIterator()
        {
            throw new NotImplementedException();
        }

        public Task<IRowIterator> ReadRowIteratorAsync(CancellationToken token)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Part names are compared ignoring case, so Where and WHERE name the same slot.
    /// </summary>
    public SQLStatementBuilder()
    {
        _NamedParts = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        _Parts = [];
        _Actions = [];
    }

    /// <summary>
    /// True only when there are neither fragments nor callbacks; a named slot counts as a fragment
    /// even when its text is empty.
    /// </summary>
    public bool IsEmpty => _Parts.Count == 0 && _Actions.Count == 0;

    /// <summary>
    /// Clears all three collections together; clearing only one would leave names or placeholders
    /// pointing at the wrong entries.
    /// </summary>
    public SQLStatementBuilder Reset()
    {
        _NamedParts.Clear();
        _Parts.Clear();
        _Actions.Clear();
        return this;
    }

    /// <summary>
    /// Extends the last fragment instead of adding one, e.g. Append("SELECT") then Append(' ')
    /// leaves the single part "SELECT ". If the last fragment is a named slot, the char joins that
    /// slot, and later AppendTo text goes after it.
    /// </summary>
    public SQLStatementBuilder Append(char part)
    {
        if (_Parts.Count == 0) _Parts.Add(new string(part, 1));
        else
        {
            var last = _Parts[_Parts.Count - 1];
            _Parts[_Parts.Count - 1] = last + part;
        }
        return this;
    }

    public SQLStatementBuilder Append(string part)
    {
        _Parts.Add(part);
        return this;
    }

    /// <summary>
    /// A null result from ToString is skipped; part itself must not be null.
    /// </summary>
    public SQLStatementBuilder Append(object part)
    {
        var str = part.ToString();
        if (str != null) _Parts.Add(str);
        return this;
    }

    /// <summary>
    /// Adds CRLF only when the last fragment does not already end with it, so repeated calls give
    /// one line break. At least one fragment must exist, or the list indexer throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public SQLStatementBuilder AppendLine()
    {
        if (!_Parts[_Parts.Count - 1].EndsWith("\r\n")) _Parts.Add("\r\n");
        return this;
    }

    /// <summary>
    /// Writes a placeholder carrying the index this action will get, e.g. with two actions stored
    /// it writes {2}. LiteralString fills it with the third positional value, which lines up only
    /// when each earlier action adds exactly one positional value.
    /// </summary>
    public SQLStatementBuilder Append(Action<IExecutor> action)
    {
        _Parts.Add($"{{{_Actions.Count}}}");
        _Actions.Add(action);
        return this;
    }

    /// <summary>
    /// Each {i} in partFormat is replaced by the index actions[i] receives in _Actions, e.g. with
    /// two actions already stored, Append("id = {0}", a) stores a at index 2 and adds "id = 2".
    /// With no actions the text is added unformatted, so its braces stay as written.
    /// </summary>
    public SQLStatementBuilder Append(string partFormat, params Action<IExecutor>[] actions)
    {
        if (actions is null || actions.Length == 0)
        {
            _Parts.Add(partFormat);
            return this;
        }

        var args = new object[actions.Length];
        for (var i = 0; i < actions.Length; i++)
        {
            args[i] = _Actions.Count;
            _Actions.Add(actions[i]);
        }
        _Parts.Add(string.Format(partFormat, args));
        return this;
    }

    /// <summary>
    /// Reserves a slot under name at the current position, empty when part is null, so AppendTo can
    /// add text there after later fragments exist. A name already used, ignoring case, makes
    /// Dictionary.Add throw ArgumentException.
    /// </summary>
    public SQLStatementBuilder AppendNamed(string name, string? part = null)
    {
        _NamedParts.Add(name, _Parts.Count);
        _Parts.Add(part ?? string.Empty);
        return this;
    }

    /// <summary>
    /// Numbers the actions the same way as Append(string, actions), but the formatted text becomes
    /// a named slot.
    /// </summary>
    public SQLStatementBuilder AppendNamed(string name, string partFormat, params Action<IExecutor>[] actions)
    {
        if (actions is null || actions.Length == 0)
        {
            _NamedParts.Add(name, _Parts.Count);
            _Parts.Add(partFormat);
            return this;
        }

        var args = new object[actions.Length];
        for (var i = 0; i < actions.Length; i++)
        {
            args[i] = _Actions.Count;
            _Actions.Add(actions[i]);
        }
        // The name is registered only after the actions are stored, so a duplicate name throws
        // with those actions already kept in _Actions.
        _NamedParts.Add(name, _Parts.Count);
        _Parts.Add(string.Format(partFormat, args));
        return this;
    }

    /// <summary>
    /// Appends to the end of a named slot while later fragments stay in place, e.g.
    /// AppendNamed("w", " WHERE a=1"), Append(" ORDER BY a"), AppendTo("w", " AND b=2") joins to
    /// WHERE a=1 AND b=2 ORDER BY a. An unknown name is ignored.
    /// </summary>
    public SQLStatementBuilder AppendTo(string name, string part)
    {
        if (_NamedParts.ContainsKey(name))
        {
            var index = _NamedParts[name];
            var str = _Parts[index];
            _Parts[index] = str + part;
        }
        return this;
    }

    /// <summary>
    /// When the name is unknown nothing happens, and the actions are then never registered or run.
    /// </summary>
    public SQLStatementBuilder AppendTo(string name, string partFormat, params Action<IExecutor>[] actions)
    {
        if (_NamedParts.ContainsKey(name))
        {
            var index = _NamedParts[name];
            var str = _Parts[index];
            if (actions is null || actions.Length == 0)
            {
                _Parts[index] = str + partFormat;
                return this;
            }

            var args = new object[actions.Length];
            for (var i = 0; i < actions.Length; i++)
            {
                args[i] = _Actions.Count;
                _Actions.Add(actions[i]);
            }
            _Parts[index] = str + string.Format(partFormat, args);
        }
        return this;
    }

    /// <summary>
    /// Joins the fragments, prefixes body and CRLF when body is non-empty, then replays every
    /// callback on a FakeExecutor whose Command substitutes the rendered values; options fall back
    /// to LiteralStringOptions.Default.
    /// </summary>
    public string LiteralString(LiteralStringOptions? options = null, string? body = null)
    {
        var op = options ?? LiteralStringOptions.Default;
        var sql = string.Concat(_Parts);
        if (!string.IsNullOrEmpty(body)) sql = body + "\r\n" + sql;

        // Without callbacks the text is returned unformatted; with them the whole text, body
        // included, passes through string.Format, so literal braces must then be doubled.
        if (_Actions.Count > 0)
        {
            var executor = new FakeExecutor(sql, op);
            foreach (var action in _Actions) action(executor);
            sql = executor.Command;
        }

        return sql;
    }

    /// <summary>
    /// Builds the same text as LiteralString but gives it to the session's executor and replays the
    /// callbacks there in registration order, so the returned executor carries all parameters; this
    /// method does not run it.
    /// </summary>
    public IExecutor CreateExecutor(ISQLSession session, string? body = null)
    {
        var sql = string.Concat(_Parts);
        if (!string.IsNullOrEmpty(body)) sql = body + "\r\n" + sql;

        var executor = session.NewExecutor(sql);
        foreach (var action in _Actions) action(executor);
        return executor;
    }

    /// <summary>
    /// The fragments are placed into format here: {0} receives CRLF, {1} the joined fragments and
    /// {2} onward the caller's args, e.g. "{1}{0}ORDER BY {2}" with args id gives the fragments, a
    /// line break and ORDER BY id. A null args array leaves only {0} and {1}.
    /// </summary>
    public IExecutor CreateExecutorFormat<TSession, TBuilder, TProvider>(TSession session, string format, params object[] args)
    where TSession : ISQLSession<TSession, TBuilder, TProvider>
    where TBuilder : ISQLSessionBuilder<TSession, TBuilder, TProvider>
    where TProvider : ISQLSessionBuilderProvider<TSession, TBuilder, TProvider>
    {
        var sql = string.Concat(_Parts);
        var tmp = new List<object> { "\r\n", sql };
        if (args != null) tmp.AddRange(args);
        var executor = session.NewExecutor(string.Format(format, tmp.ToArray()));
        foreach (var action in _Actions) action(executor);
        return executor;
    }

    /// <summary>
    /// Returns the raw joined fragments, with action placeholders unresolved and no body.
    /// </summary>
    public override string ToString()
    {
        return string.Concat(_Parts);
    }

    public static SQLStatementBuilder Create(Action<SQLStatementBuilder> building)
    {
        var builder = new SQLStatementBuilder();
        building(builder);
        return builder;
    }
}
