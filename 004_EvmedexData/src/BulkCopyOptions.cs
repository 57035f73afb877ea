/*
 * Describes a bulk copy into a named table. A builder, obtainable only through Create, collects
 * column parts in call order, and Build freezes them with its flags into an immutable options
 * object. Each part's column index is its position in the part list, so the order of AddPart calls
 * sets the order of values in a row.
 */
using System;
using System.Collections.Generic;

namespace Evmedex.Data
{
	public sealed class BulkCopyOptions<TContext>
	{
		public string TableName { get; }
		public BulkCopyOptionsPart<TContext>[] Parts { get; }
		public int ChunkSize { get; }
		public bool RequireEmpty { get; }
		public bool RequiredIntermediaryTable { get; }
		public bool RequireCommit { get; }

		internal BulkCopyOptions(string tableName,
		                         BulkCopyOptionsPart<TContext>[] parts,
		                         int chunkSIze = 0,
		                         bool requireEmpty = false,
		                         bool requiredIntermediaryTable = false,
		                         bool requireCommit = true)
		{
			TableName = tableName;
			Parts = parts;
			ChunkSize = chunkSIze;
			RequireEmpty = requireEmpty;
			RequiredIntermediaryTable = requiredIntermediaryTable;
			RequireCommit = requireCommit;
		}
	}

	public sealed class BulkCopyOptionsBuilder<TContext>
	{
		public string TableName { get; }
		public int ChunkSize { get; set; }
		public bool RequireEmpty { get; set; }
		public bool RequiredIntermediaryTable { get; set; }
		public bool RequireCommit { get; set; }

		private readonly List<BulkCopyOptionsPart<TContext>> _Parts;

		private BulkCopyOptionsBuilder(string tableName)
		{
			TableName = tableName;
			_Parts = [];
		}

		public BulkCopyOptionsBuilder<TContext> AddPart<T>(string fieldName, Func<TContext, T> valueGetter, string dataType = null)
		{
			// The index is the count before adding, so the first part gets 0, the second 1, and so
			// on.
			_Parts.Add(new BulkCopyOptionsPart<TContext, T>(fieldName, dataType, _Parts.Count, valueGetter));
			return this;
		}

		public BulkCopyOptionsBuilder<TContext> AddPart<TARG, T>(string fieldName, TARG arg, Func<TContext, TARG, T> valueGetter, string dataType = null)
		{
			_Parts.Add(new BulkCopyOptionsPart<TContext, TARG, T>(fieldName, dataType, _Parts.Count, arg, valueGetter));
			return this;
		}

		/// <summary>
		/// Build copies the list, so parts added afterwards don't change options already built. It
		/// passes every builder property explicitly, so the constructor's defaults never apply and
		/// RequireCommit stays false unless set.
		/// </summary>
		public BulkCopyOptions<TContext> Build()
			=> new(TableName, _Parts.ToArray(), ChunkSize, RequireEmpty, RequiredIntermediaryTable, RequireCommit);

		public static BulkCopyOptionsBuilder<TContext> Create(string tableName)
			=> new(tableName);
	}
}
