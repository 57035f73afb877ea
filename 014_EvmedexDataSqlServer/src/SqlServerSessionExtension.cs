/*
 * Adds CopyFrom and Merge extension methods to IDbSQLSession, each in sync and async form, and
 * forwards every call to DataMerger. CopyFrom calls go to DataMerger.CopyFrom or CopyFromAsync,
 * while Merge calls go to DataMerger.Update or UpdateAsync. An overload that does not take the
 * main table name or the post-update callback passes null in its place, so the four shapes of each
 * operation differ only in which of those two values reach DataMerger. The class keeps no state of
 * its own.
 */
using System.Data.SqlClient;

namespace Evmedex.Data.SqlServer;

public static class SqlServerSessionExtension {

	/// <summary>
	/// Passes null for both mainTable and postUpdate; the next three overloads differ only in which
	/// of these two values they supply.
	/// </summary>
	public static void CopyFrom<T>(this IDbSQLSession session, IEnumerable<T> source)
		=> DataMerger.CopyFrom(session, source, null, null);

	public static void CopyFrom<T>(this IDbSQLSession session, IEnumerable<T> source, string mainTable)
		=> DataMerger.CopyFrom(session, source, mainTable, null);

	/// <summary>
	/// The callback is handed to DataMerger as is, and DataMerger chooses the session and string it
	/// is called with.
	/// </summary>
	public static void CopyFrom<T>(this IDbSQLSession session, IEnumerable<T> source, Action<IDbSQLSession, string>? postUpdate)
		=> DataMerger.CopyFrom(session, source, null, postUpdate);

	public static void CopyFrom<T>(this IDbSQLSession session, IEnumerable<T> source, string mainTable, Action<IDbSQLSession, string>? postUpdate)
		=> DataMerger.CopyFrom(session, source, mainTable, postUpdate);


	/// <summary>
	/// The token is passed on unchanged, and because the method is async, an exception thrown by
	/// DataMerger surfaces through the returned task.
	/// </summary>
	public static async Task CopyFromAsync<T>(this IDbSQLSession session, IEnumerable<T> source, CancellationToken token) {
		await DataMerger.CopyFromAsync(session, source, null, null, token);
	}

	/// <summary>
	/// Here mainTable is nullable, unlike in the sync overload, so passing null makes the same call
	/// as the token-only overload.
	/// </summary>
	public static async Task CopyFromAsync<T>(this IDbSQLSession session, IEnumerable<T> source, string? mainTable, CancellationToken token) {
		await DataMerger.CopyFromAsync(session, source, mainTable, null, token);
	}

	public static async Task CopyFromAsync<T>(this IDbSQLSession session, IEnumerable<T> source, Action<IDbSQLSession, string>? postUpdate, CancellationToken cancellationToken) {
		await DataMerger.CopyFromAsync(session, source, null, postUpdate, cancellationToken);
	}

	public static async Task CopyFromAsync<T>(this IDbSQLSession session, IEnumerable<T> source, string? mainTable, Action<IDbSQLSession, string>? postUpdate, CancellationToken cancellationToken) {
		await DataMerger.CopyFromAsync(session, source, mainTable, postUpdate, cancellationToken);
	}

	/// <summary>
	/// Merge is the public name for DataMerger.Update and uses the same null-filling pattern as
	/// CopyFrom.
	/// </summary>
	public static void Merge<T>(this IDbSQLSession session, IEnumerable<T> source)
		=> DataMerger.Update(session, source, null, null);

	public static void Merge<T>(this IDbSQLSession session, IEnumerable<T> source, string mainTable)
		=> DataMerger.Update(session, source, mainTable, null);

	public static void Merge<T>(this IDbSQLSession session, IEnumerable< T> source, Action<IDbSQLSession, string>? postUpdate)
		=> DataMerger.Update(session, source, null, postUpdate);

	public static void Merge<T>(this IDbSQLSession session, IEnumerable<T> source, string mainTable, Action<IDbSQLSession, string>? postUpdate)
		=> DataMerger.Update(session, source, mainTable, postUpdate);


	public static async Task MergeAsync<T>(this IDbSQLSession session, IEnumerable<T> source, CancellationToken token) {
		await DataMerger.UpdateAsync(session, source, null, null, token);
	}

	public static async Task MergeAsync<T>(this IDbSQLSession session, IEnumerable<T> source, string? mainTable, CancellationToken token) {
		await DataMerger.UpdateAsync(session, source, mainTable, null, token);
	}

	public static async Task MergeAsync<T>(this IDbSQLSession session, IEnumerable<T> source, Action<IDbSQLSession, string>? postUpdate, CancellationToken cancellationToken) {
		await DataMerger.UpdateAsync(session, source, null, postUpdate, cancellationToken);
	}

	/// <summary>
	/// In this full form every argument is forwarded exactly as given.
	/// </summary>
	public static async Task MergeAsync<T>(this IDbSQLSession session, IEnumerable<T> source, string? mainTable, Action<IDbSQLSession, string>? postUpdate, CancellationToken cancellationToken) {
		await DataMerger.UpdateAsync(session, source, mainTable, postUpdate, cancellationToken);

	}

}
