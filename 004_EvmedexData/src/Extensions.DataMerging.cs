/*
 * Wraps a data origin as a DataMergingSource: a session with a table name, a session with query
 * text and an optional executor callback, the text of an SQLStatementBuilder, or an in-memory
 * sequence. Only the builder's ToString result is kept, and no session goes with it.
 */
using System;
using System.Collections.Generic;

namespace Evmedex.Data;

public static partial class Extensions
{
	public static DataMergingSource GetTableSource(this ISQLSession session, string table)
		=> new DataMergingTableSource(session, table);

	public static DataMergingSource GetQuerySource(this ISQLSession session, string query, Action<IExecutor>? action = null)
		=> new DataMergingQuerySource(session, query, action);

	public static DataMergingSource GetEmbedingQuerySource(this SQLStatementBuilder query, Action<IExecutor>? action = null)
		=> new DataMergingEmbedingQuerySource(query.ToString(), action);

	/// <summary>
	/// The caller's config callback fills a fresh builder before Build binds it to the sequence.
	/// The state overload below hands its state to the builder's constructor instead.
	/// </summary>
	public static DataMergingSource GetEnumerableSource<T>(this IEnumerable<T> source, Action<DataMergingEnumerableSourceBuilder<T>> config)
	{
		var builder = new DataMergingEnumerableSourceBuilder<T>();
		config(builder);
		return builder.Build(source);
	}

	public static DataMergingSource GetEnumerableSource<T, TState>(this IEnumerable<T> source, TState state, Action<DataMergingEnumerableSourceBuilder<T, TState>> config)
	{
		var builder = new DataMergingEnumerableSourceBuilder<T, TState>(state);
		config(builder);
		return builder.Build(source);
	}
}
