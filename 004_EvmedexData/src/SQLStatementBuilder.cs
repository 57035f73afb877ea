/*
 * Builds SQL text from ordered fragments and defers parameter binding to callbacks that receive an
 * IExecutor. Fragments are appended in order, and a named fragment can be extended in place later.
 * Callbacks are kept in a list and referenced in the text by index placeholders such as {0}. The
 * joined text goes either to a session-created executor, which then has every callback run on it
 * in order, or to LiteralString. LiteralString runs the callbacks against an in-memory executor
 * that renders each parameter as SQL literal text and substitutes it into the statement. The three
 * collections are the shared state, and Reset clears them together.
 */
using Evmedex.Utils;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Evmedex.Data
{
    /// <summary>
    /// Every Append, AppendNamed and AppendTo method returns this same instance, so calls can be
    /// chained.
    /// </summary>
    public class SQLStatementBuilder
    {
        public SQLStatementBuilder() { }

        /// <summary>
        /// Maps a part name, compared case-insensitively, to the index of that part in _Parts. The
        /// indices stay valid because parts are only added or edited in place, and Reset clears
        /// this map together with the parts.
        /// </summary>
        private readonly Dictionary<string, int> _NamedParts = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Text fragments in statement order. Every output path joins them with no separator, so
        /// callers must supply their own spaces and line breaks.
        /// </summary>
        private readonly List<string> _Parts = new List<string>();
        /// <summary>
        /// Parameter callbacks in registration order. The position of a callback in this list is
        /// the number written in its placeholder. For example, the third callback added is
        /// referenced as {2}.
        /// </summary>
        private readonly List<Action<IExecutor>> _Actions = new List<Action<IExecutor>>();

        /// <summary>
        /// A named part with no text still adds an entry. After AppendNamed("x") this is false,
        /// even though ToString returns an empty string.
        /// </summary>
        public bool IsEmpty => _Parts.Count == 0 && _Actions.Count == 0;

        public SQLStatementBuilder Reset()
        {
            // All three collections are cleared together, so no name points at a removed part and
            // no placeholder number outlives its callback.
            _NamedParts.Clear();
            _Parts.Clear();
            _Actions.Clear();
            return this;
        }

        public SQLStatementBuilder Append(char part)
        {
            // A char is merged into the last part instead of becoming a part of its own. If that
            // last part is a named one, the char becomes part of it, and later AppendTo text for
            // that name lands after the char.
            if (_Parts.Count == 0)
                _Parts.Add(new string(part, 1));
            else
                _Parts[_Parts.Count - 1] += part;

            return this;
        }

        public SQLStatementBuilder Append(string part)
        {
            _Parts.Add(part);
            return this;
        }

        public SQLStatementBuilder Append(object part)
        {
            // part must not be null, since ToString is called on it directly. A ToString override
            // that returns null adds nothing.
            var p = part.ToString();

            if (p is not null)
                _Parts.Add(p);

            return this;
        }

        public SQLStatementBuilder AppendLine()
        {
            // A line break is added only when the text does not already end with one, so two
            // AppendLine calls in a row still yield a single CRLF. An empty last part, such as an
            // empty named part, does not end with CRLF, so one is added after it.
            if (_Parts.Count == 0)
                _Parts.Add("\r\n");
            else if (!_Parts[_Parts.Count - 1].EndsWith("\r\n"))
                _Parts.Add("\r\n");
            return this;
        }

        public SQLStatementBuilder Append(Action<IExecutor> action)
        {
            // The interpolation writes an opening brace, the current callback count and a closing
            // brace. With two callbacks held this adds "{2}", which is the index the callback
            // receives on the next line.
            _Parts.Add($"{{{_Actions.Count}}}");
            _Actions.Add(action);
            return this;
        }

        /// <summary>
        /// The indices in partFormat are local to the actions passed here and are rewritten to
        /// global action indices. With 3 actions already held, "a = {{{0}}} AND b = {{{1}}}" is
        /// stored as "a = {3} AND b = {4}". Because string.Format runs on partFormat, any literal
        /// brace in it must be doubled.
        /// </summary>
        public SQLStatementBuilder Append(string partFormat, params Action<IExecutor>[] actions)
        {
            // Without callbacks the text is stored as given and never passed through string.Format
            // here, so doubled braces stay doubled in the part.
            if (actions is null || actions.Length == 0)
            {
                _Parts.Add(partFormat);
                return this;
            }

            var args = new object[actions.Length];

            for (int i = 0; i < actions.Length; i++)
            {
                // Each local index i is mapped to the global index the callback receives when it
                // is added, so the formatted text and _Actions stay aligned.
                args[i] = _Actions.Count;
                _Actions.Add(actions[i]);
            }

            _Parts.Add(string.Format(partFormat, args));
            return this;
        }

        public SQLStatementBuilder AppendNamed(string name, string? part = null)
        {
            // Dictionary.Add throws on a name that is already held, compared case-insensitively.
            // The index is taken before the part is added, so it points at the new part. A null
            // part stores an empty placeholder that AppendTo can fill later.
            _NamedParts.Add(name, _Parts.Count);
            _Parts.Add(part ?? string.Empty);

            return this;
        }

        /// <summary>
        /// Rewrites placeholders the same way as Append(string, actions) and records the resulting
        /// part under name. A duplicate name makes Dictionary.Add throw.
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

            for (int i = 0; i < actions.Length; i++)
            {
                args[i] = _Actions.Count;
                _Actions.Add(actions[i]);
            }

            _NamedParts.Add(name, _Parts.Count);
            _Parts.Add(string.Format(partFormat, args));
            return this;
        }

        public SQLStatementBuilder AppendTo(string name, string part)
        {
            // An unknown name is ignored and nothing changes. Text is added to the end of the
            // named part where it sits, not to the end of the statement. After AppendNamed("w",
            // "WHERE a = 1") and Append(" ORDER BY b"), AppendTo("w", " AND c = 2") yields WHERE a
            // = 1 AND c = 2 ORDER BY b.
            if (_NamedParts.ContainsKey(name))
            {
                var index = _NamedParts[name];
                var value = _Parts[index];
                _Parts[index] = value + part;
            }
            return this;
        }

        public SQLStatementBuilder AppendTo(string name, string partFormat, params Action<IExecutor>[] actions)
        {
            // The name is checked first, so with an unknown name the callbacks are not registered
            // either. Indices are still global, so a placeholder in an earlier named part can
            // carry a higher number than one later in the text. Formatting matches by number, not
            // by position.
            if (_NamedParts.ContainsKey(name))
            {
                var index = _NamedParts[name];
                var value = _Parts[index];

                if (actions is null || actions.Length == 0)
                    _Parts[index] = value + partFormat;
                else
                {

                    var args = new object[actions.Length];

                    for (int i = 0; i < actions.Length; i++)
                    {
                        args[i] = _Actions.Count;
                        _Actions.Add(actions[i]);
                    }
                    _Parts[index] = value + string.Format(partFormat, args);
                }
            }
            return this;
        }

        /// <summary>
        /// Renders the statement as SQL with the parameter values written inline as literals, using
        /// options or LiteralStringOptions.Default when none are given.
        /// </summary>
        public string LiteralString(LiteralStringOptions? options = null, string? body = null)
        {
            var opt = options ?? LiteralStringOptions.Default;

            var s = string.Concat(_Parts);

            // body is placed before the parts, with a CRLF between them.
            if (!string.IsNullOrEmpty(body))
                s = body + "\r\n" + s;

            // Without callbacks the joined text is returned verbatim: string.Format is never
            // applied, so doubled braces are not collapsed. With callbacks the whole text, body
            // included, goes through string.Format, so any literal brace in it must be doubled.
            if (_Actions.Count > 0)
            {
                var e = new FakeExecutor(s, opt);
                // Callbacks run in order and record their rendered values. Placeholder {n} is
                // filled from the nth positional parameter added overall, which matches callback n
                // only when each callback adds exactly one positional parameter. A callback that
                // adds an array, blob or JSON parameter makes this throw NotSupportedException.
                foreach (var action in _Actions)
                    action(e);

                // Reading Command is what performs the positional formatting and the named
                // substitution.
                s = e.Command;
            }

            return s;
        }

        /// <summary>
        /// Unlike LiteralString, the text handed to session.NewExecutor keeps its {n} placeholders.
        /// Each callback then runs on the returned executor in registration order, and an executor
        /// is returned even when there are no callbacks.
        /// </summary>
        public IExecutor CreateExecutor(ISQLSession session, string? body = null)
        {
            var s = string.Concat(_Parts);

            if (!string.IsNullOrEmpty(body))
                s = body + "\r\n" + s;

            var executor = session.NewExecutor(s);

            foreach (var action in _Actions)
                action(executor);

            return executor;
        }

        /// <summary>
        /// format is filled by string.Format with {0} as CRLF, {1} as the joined parts, and the
        /// caller args from {2} on. For example, "{1}{0}LIMIT {2}" with args [10] gives the parts,
        /// a line break and LIMIT 10. The parts are inserted as an argument value, so their
        /// placeholders are not reparsed by this Format call. A null args adds nothing.
        /// </summary>
        public IExecutor CreateExecutorFormat<TSession, TBuilder, TProvider>(TSession session, string format, params object[] args)
            where TSession : ISQLSession<TSession, TBuilder, TProvider>
            where TBuilder : ISQLSessionBuilder<TSession, TBuilder, TProvider>
            where TProvider : ISQLSessionBuilderProvider<TSession, TBuilder, TProvider>
        {
            var s = string.Concat(_Parts);

            var ls = new List<object>
            {
                "\r\n",
                s,
            };

            if (args is not null)
                ls.AddRange(args);

            var executor = session.NewExecutor(string.Format(format, ls.ToArray()));

            foreach (var action in _Actions)
                action(executor);

            return executor;
        }

        /// <summary>
        /// Returns the raw joined parts with placeholders unresolved and no body applied.
        /// </summary>
        public override string ToString() => string.Concat(_Parts);

        /// <summary>
        /// Runs building on a fresh builder and returns it, so a statement can be assembled in a
        /// single expression.
        /// </summary>
        public static SQLStatementBuilder Create(Action<SQLStatementBuilder> building)
        {
            var sb = new SQLStatementBuilder();
            building(sb);
            return sb;
        }

        /// <summary>
        /// In-memory executor used by LiteralString. Its parameter methods render values into SQL
        /// text, and every method that would run or read a command throws NotSupportedException.
        /// </summary>
        private sealed class FakeExecutor : IExecutor
        {
            private readonly string _SQL;
            private readonly LiteralStringOptions _Options;
            /// <summary>
            /// Filled on the first read of Command and reused afterwards, so parameters added after
            /// that read are not reflected.
            /// </summary>
            private string? _Command;
            /// <summary>
            /// Positional values in call order. Each is either rendered text or a boxed value that
            /// string.Format writes later.
            /// </summary>
            private readonly List<object> _Parameters = new List<object>();
            /// <summary>
            /// Named values keyed by name with the default case-sensitive comparer. Adding the same
            /// name twice throws.
            /// </summary>
            private readonly IDictionary<string, object> _NamedParameters = new Dictionary<string, object>();

            public FakeExecutor(string sql, LiteralStringOptions options)
            {
                _SQL = sql;
                _Options = options;
            }

            private string BuildLiteralSQL()
            {
                // Positional values fill {0}, {1} and so on by their order in _Parameters. A
                // placeholder number equal to or above the count makes string.Format throw
                // FormatException.
                var sql = string.Format(_SQL, _Parameters.ToArray());
                // Named substitution runs after positional formatting, so braces inside named
                // values never reach string.Format.
                sql = sql.Replace(_NamedParameters);
                return sql;
            }

            private string Quote(string value)
            {
                // If the quote character converts to null or an empty string, values are returned
                // unquoted and unescaped.
                var q = Convert.ToString(_Options.QuotedChar);

                if (string.IsNullOrEmpty(q))
                    return value;

                // Embedded quote characters are doubled: with ' as the quote, O'Brien becomes
                // 'O''Brien'.
                return q + value.Replace(q, q + q) + q;
            }

            /// <summary>
            /// Writes one value as SQL literal text. A null becomes the keyword NULL, and a string
            /// is quoted and escaped. DateTime, DateOnly, TimeOnly and Guid values are wrapped in the
            /// quote character without escaping. Any other type is written in the invariant culture.
            /// </summary>
            private void ToString(object? obj, StringBuilder builder)
            {
                if (obj is null)
                {
                    builder.Append("NULL");
                }
                else if (obj is string s)
                {
                    builder.Append(Quote(s));
                }
                else if (obj is DateTime dt)
                {
                    // DateTime.ToString with a format string uses the current culture for any
                    // culture-dependent parts of that format.
                    builder.Append(_Options.QuotedChar)
                        .Append(dt.ToString(_Options.TimestampFormatString))
                        .Append(_Options.QuotedChar);
                }
                else if (obj is TimeOnly to)
                {
                    builder.Append(_Options.QuotedChar)
                        .Append(to.ToString(_Options.TimeOnlyFormatString))
                        .Append(_Options.QuotedChar);
                }
                else if (obj is DateOnly d)
                {
                    builder.Append(_Options.QuotedChar)
                        .Append(d.ToString(_Options.DateOnlyFormatString))
                        .Append(_Options.QuotedChar);
                }
                else if (obj is Guid g)
                {
                    // A Guid is written in its default hyphenated form between quote characters.
                    builder.Append(_Options.QuotedChar).Append(g).Append(_Options.QuotedChar);
                }
                else if (obj is TimeSpan fs)
                {

                    // A TimeSpan is written as a bare number of total milliseconds, so 1.5 seconds
                    // gives 1500.
                    builder.Append(fs.TotalMilliseconds);
                }
                else
                {
                    // The invariant culture keeps a dot as the decimal separator, so 2.5 is
                    // written as 2.5 in any locale.
                    builder.Append(Convert.ToString(obj, CultureInfo.InvariantCulture));
                }
            }

            public string Command => _Command ??= BuildLiteralSQL();

            /// <summary>
            /// Array, blob and JSON parameters have no literal form here, so a callback that adds
            /// one makes LiteralString throw.
            /// </summary>
            public IExecutor AddArrayParameter<T>(string name, T[] value)
            {
                throw new NotSupportedException();
            }

            public IExecutor AddArrayParameter<T>(T[] value)
            {
                throw new NotSupportedException();
            }

            public IExecutor AddBlobParameter(string name, byte[]? value, int offset, int length)
            {
                throw new NotSupportedException();
            }

            public IExecutor AddBlobParameter(byte[]? value, int offset, int length)
            {
                throw new NotSupportedException();
            }

            public IExecutor AddJsonParameter<T>(string name, T? value) where T : notnull
            {
                throw new NotSupportedException();
            }

            public IExecutor AddJsonParameter<T>(T? value) where T : notnull
            {
                throw new NotSupportedException();
            }

            public IExecutor AddNullParameter(string name)
            {
                // The keyword is stored as plain text, so the named slot receives NULL unquoted.
                _NamedParameters.Add(name, "NULL");

                return this;
            }

            public IExecutor AddNullParameter()
            {
                _Parameters.Add("NULL");

                return this;
            }

            public IExecutor AddParameter(string name, object? value)
            {
                // Renders through the same type switch used for lists and untyped values. A
                // duplicate name makes Dictionary.Add throw.
                StringBuilder sb = new StringBuilder();
                ToString(value, sb);

                _NamedParameters.Add(name, sb.ToString());

                return this;
            }

            public IExecutor AddParameter(string name, string? value)
            {
                if (value is null)
                    return AddNullParameter(name);

                // The string is quoted and its embedded quote characters are doubled before it is
                // stored.
                _NamedParameters.Add(name, Quote(value));

                return this;
            }

            public IExecutor AddParameter(string name, int? value)
            {
                if (!value.HasValue)
                    return AddNullParameter(name);

                // Integer values are stored boxed rather than as text, and the Replace extension
                // receives them in that form.
                _NamedParameters.Add(name, value);

                return this;
            }

            public IExecutor AddParameter(string name, float? value)
            {
                if (!value.HasValue)
                    return AddNullParameter(name);

                // Floating and decimal values are rendered with the invariant culture, so 1.5 is
                // written as 1.5 and not with a comma.
                _NamedParameters.Add(name, value.Value.ToString(CultureInfo.InvariantCulture));

                return this;
            }

            public IExecutor AddParameter(string name, long? value)
            {
                if (!value.HasValue)
                    return AddNullParameter(name);

                _NamedParameters.Add(name, value);

                return this;
            }

            public IExecutor AddParameter(string name, short? value)
            {
                if (!value.HasValue)
                    return AddNullParameter(name);

                _NamedParameters.Add(name, value);

                return this;
            }

            public IExecutor AddParameter(string name, double? value)
            {
                if (!value.HasValue)
                    return AddNullParameter(name);

                _NamedParameters.Add(name, value.Value.ToString(CultureInfo.InvariantCulture));

                return this;
            }

            public IExecutor AddParameter(string name, decimal? value)
            {
                if (!value.HasValue)
                    return AddNullParameter(name);

                _NamedParameters.Add(name, value.Value.ToString(CultureInfo.InvariantCulture));

                return this;
            }

            public IExecutor AddParameter(string name, DateTime? value)
            {
                if (!value.HasValue)
                    return AddNullParameter(name);


                // Matches the type switch: the formatted timestamp is wrapped in the quote
                // character without escaping.
                _NamedParameters.Add(name, _Options.QuotedChar + value.Value.ToString(_Options.TimestampFormatString) + _Options.QuotedChar);

                return this;
            }

            public IExecutor AddParameter(string name, TimeSpan? value)
            {
                if (!value.HasValue)
                    return AddNullParameter(name);

                // Stored as total milliseconds, a boxed double, so 2 seconds becomes 2000.
                _NamedParameters.Add(name, value.Value.TotalMilliseconds);

                return this;
            }

            public IExecutor AddParameter(string name, DateOnly? value)
            {
                if (!value.HasValue)
                    return AddNullParameter(name);

                _NamedParameters.Add(name, _Options.QuotedChar + value.Value.ToString(_Options.DateOnlyFormatString) + _Options.QuotedChar);

                return this;
            }

            public IExecutor AddParameter(string name, TimeOnly? value)
            {
                if (!value.HasValue)
                    return AddNullParameter(name);


                _NamedParameters.Add(name, _Options.QuotedChar + value.Value.ToString(_Options.TimeOnlyFormatString) + _Options.QuotedChar);

                return this;
            }

            public IExecutor AddParameter(string name, bool? value)
            {
                if (!value.HasValue)
                    return AddNullParameter(name);

                _NamedParameters.Add(name, value);

                return this;
            }

            public IExecutor AddParameter(string name, Guid? value)
            {
                if (!value.HasValue)
                    return AddNullParameter(name);

                // The Guid is wrapped in the quote character in its default hyphenated form.
                _NamedParameters.Add(name, _Options.QuotedChar + value.Value.ToString() + _Options.QuotedChar);

                return this;
            }

            public IExecutor AddParameter(string name, byte? value)
            {
                if (!value.HasValue)
                    return AddNullParameter(name);

                _NamedParameters.Add(name, value);

                return this;
            }

            public IExecutor AddParameter(string name, ulong? value)
            {
                if (!value.HasValue)
                    return AddNullParameter(name);

                _NamedParameters.Add(name, value);

                return this;
            }

            public IExecutor AddParameter(string name, uint? value)
            {
                if (!value.HasValue)
                    return AddNullParameter(name);

                _NamedParameters.Add(name, value);

                return this;
            }

            public IExecutor AddParameter(string name, ushort? value)
            {
                if (!value.HasValue)
                    return AddNullParameter(name);

                _NamedParameters.Add(name, value);

                return this;
            }

            public IExecutor AddParameter(string name, sbyte? value)
            {
                if (!value.HasValue)
                    return AddNullParameter(name);

                _NamedParameters.Add(name, value);

                return this;
            }

            public IExecutor AddParameter(string name, System.Numerics.BigInteger? value)
            {
                if (!value.HasValue)
                    return AddNullParameter(name);

                _NamedParameters.Add(name, value);

                return this;
            }

            /// <summary>
            /// Positional counterpart of the named object overload. The rendered text is appended
            /// to _Parameters in call order.
            /// </summary>
            public IExecutor AddParameter(object? value)
            {
                StringBuilder sb = new StringBuilder();
                ToString(value, sb);
                _Parameters.Add(sb.ToString());

                return this;
            }

            public IExecutor AddParameter(string? value)
            {
                if (value is null)
                    return AddNullParameter();

                _Parameters.Add(Quote(value));

                return this;
            }

            public IExecutor AddParameter(int? value)
            {
                if (!value.HasValue)
                    return AddNullParameter();

                // Stored boxed, so string.Format writes the number when Command is built.
                _Parameters.Add(value);

                return this;
            }

            public IExecutor AddParameter(long? value)
            {
                if (!value.HasValue)
                    return AddNullParameter();

                _Parameters.Add(value);

                return this;
            }

            public IExecutor AddParameter(short? value)
            {
                if (!value.HasValue)
                    return AddNullParameter();

                _Parameters.Add(value);

                return this;
            }

            public IExecutor AddParameter(float? value)
            {
                if (!value.HasValue)
                    return AddNullParameter();

                // Rendered with the invariant culture so the decimal separator is always a dot.
                _Parameters.Add(value.Value.ToString(CultureInfo.InvariantCulture));

                return this;
            }

            public IExecutor AddParameter(double? value)
            {
                if (!value.HasValue)
                    return AddNullParameter();

                _Parameters.Add(value.Value.ToString(CultureInfo.InvariantCulture));

                return this;
            }

            public IExecutor AddParameter(decimal? value)
            {
                if (!value.HasValue)
                    return AddNullParameter();

                _Parameters.Add(value.Value.ToString(CultureInfo.InvariantCulture));

                return this;
            }

            public IExecutor AddParameter(DateTime? value)
            {
                if (!value.HasValue)
                    return AddNullParameter();

                _Parameters.Add(_Options.QuotedChar + value.Value.ToString(_Options.TimestampFormatString) + _Options.QuotedChar);

                return this;
            }

            public IExecutor AddParameter(TimeSpan? value)
            {
                if (!value.HasValue)
                    return AddNullParameter();

                // Written as total milliseconds, so 250 ms stays 250.
                _Parameters.Add(value.Value.TotalMilliseconds);

                return this;
            }

            public IExecutor AddParameter(DateOnly? value)
            {
                if (!value.HasValue)
                    return AddNullParameter();

                _Parameters.Add(_Options.QuotedChar + value.Value.ToString(_Options.DateOnlyFormatString) + _Options.QuotedChar);

                return this;
            }

            public IExecutor AddParameter(TimeOnly? value)
            {
                if (!value.HasValue)
                    return AddNullParameter();

                _Parameters.Add(_Options.QuotedChar + value.Value.ToString(_Options.TimeOnlyFormatString) + _Options.QuotedChar);

                return this;
            }

            public IExecutor AddParameter(bool? value)
            {
                if (!value.HasValue)
                    return AddNullParameter();

                // Stored boxed, so string.Format writes it as True or False.
                _Parameters.Add(value);

                return this;
            }

            public IExecutor AddParameter(Guid? value)
            {
                if (!value.HasValue)
                    return AddNullParameter();

                _Parameters.Add(_Options.QuotedChar + value.Value.ToString() + _Options.QuotedChar);

                return this;
            }

            public IExecutor AddParameter(byte? value)
            {
                if (!value.HasValue)
                    return AddNullParameter();

                _Parameters.Add(value);

                return this;
            }

            public IExecutor AddParameter(ulong? value)
            {
                if (!value.HasValue)
                    return AddNullParameter();

                _Parameters.Add(value);

                return this;
            }

            public IExecutor AddParameter(uint? value)
            {
                if (!value.HasValue)
                    return AddNullParameter();

                _Parameters.Add(value);

                return this;
            }

            public IExecutor AddParameter(ushort? value)
            {
                if (!value.HasValue)
                    return AddNullParameter();

                _Parameters.Add(value);

                return this;
            }

            public IExecutor AddParameter(sbyte? value)
            {
                if (!value.HasValue)
                    return AddNullParameter();

                _Parameters.Add(value);

                return this;
            }

            public IExecutor AddParameter(System.Numerics.BigInteger? value)
            {
                if (!value.HasValue)
                    return AddNullParameter();

                _Parameters.Add(value);

                return this;
            }

            /// <summary>
            /// Renders all items into one comma-separated positional value: 1, "a" and null give
            /// 1,'a',NULL, which fits inside an IN list. An empty sequence adds an empty string.
            /// </summary>
            public IExecutor AddParameter(System.Collections.IEnumerable values)
            {
                var sb = new StringBuilder();

                foreach (var value in values)
                {
                    if (sb.Length > 0)
                        sb.Append(',');

                    ToString(value, sb);
                }

                _Parameters.Add(sb.ToString());

                return this;
            }

            /// <summary>
            /// Running or reading a command is not possible on this executor. Each of the execute
            /// and read methods from here on throws NotSupportedException.
            /// </summary>
            public int Execute()
            {
                throw new NotSupportedException();
            }

            public void Execute(Action<DbDataReader>? reading)
            {
                throw new NotSupportedException();
            }

            public Task<int> ExecuteAsync(CancellationToken token)
            {
                throw new NotSupportedException();
            }

            public Task ExecuteAsync(Action<DbDataReader>? reading, CancellationToken token)
            {
                throw new NotSupportedException();
            }

            public void ExecuteWhile(Func<DbDataReader, bool> reading)
            {
                throw new NotSupportedException();
            }

            public Task ExecuteWhileAsync(Func<DbDataReader, bool> reading, CancellationToken token)
            {
                throw new NotSupportedException();
            }

            public IReadOnlyCollection<T> Read<T>(Func<DbDataReader, T> reading)
            {
                throw new NotSupportedException();
            }

            public void Read(IRowReader reader)
            {
                throw new NotSupportedException();
            }

            public void Read(params IRowReader[] readers)
            {
                throw new NotSupportedException();
            }

            public void Read(IDataRowHandler handler)
            {
                throw new NotSupportedException();
            }

            public Task<IReadOnlyCollection<T>> ReadAsync<T>(Func<DbDataReader, T> reading, CancellationToken token)
            {
                throw new NotSupportedException();
            }

            public Task ReadAsync(IRowReader reader, CancellationToken token)
            {
                throw new NotSupportedException();
            }

            public Task ReadAsync(CancellationToken token, params IRowReader[] readers)
            {
                throw new NotSupportedException();
            }

            public Task ReadAsync(IDataRowHandler handler, CancellationToken token)
            {
                throw new NotSupportedException();
            }

            public T? ReadFirst<T>(Func<DbDataReader, T> handler)
            {
                throw new NotSupportedException();
            }

            public Task<T?> ReadFirstAsync<T>(Func<DbDataReader, T> handler, CancellationToken token)
            {
                throw new NotSupportedException();
            }

            public T? ReadScalar<T>()
            {
                throw new NotSupportedException();
            }

            public Task<T?> ReadScalarAsync<T>(CancellationToken token)
            {
                throw new NotSupportedException();
            }

            public IRowIterator ReadRowIterator()
            {
                throw new NotSupportedException();
            }

            public Task<IRowIterator> ReadRowIteratorAsync(CancellationToken token)
            {
                throw new NotSupportedException();
            }
        }
    }
}
