/*
 * Turns delimited text into keyed labels and packs labels back into comma-joined strings.
 * SimpleLabel.From splits the text into entries, then each entry into a key part and a name.
 * SimpleLabelGroup.From joins a label sequence into one Ids string and one Names string. The badge
 * types only carry data, keyed either by a comparable struct Id or by a Name string, and their
 * hierarchical forms add a parent.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace Evmedex.Collections
{
	public sealed class SimpleLabel<TK>: IIdentified<TK>
			where TK: struct, IComparable<TK>
	{
		public TK Id { get; set; }
		public string? Name { get; set; }
	
		/// <summary>
		/// With int.Parse as keyGetter, "1:Apple;2|Pear;" yields (1, Apple) and (2, Pear); the
		/// empty entry after the last ';' is dropped. Parts after the second are ignored. An entry
		/// with no ',', '|' or ':' has only one part, so reading ss[1] throws
		/// IndexOutOfRangeException. The split on ';' happens at once, but keyGetter and the inner
		/// split run only when the result is enumerated.
		/// </summary>
		public static IEnumerable<SimpleLabel<TK>> From( string str, Func<string, TK> keyGetter )
		{
			char[]	splitters1	= [ ';' ];
			char[]	splitters2	= [ ',', '|' , ':' ];
			return str.Split( splitters1, StringSplitOptions.RemoveEmptyEntries )
					.Select( s => s.Split( splitters2 ) )
					.Select( ss => new SimpleLabel<TK> { Id = keyGetter( ss[ 0 ] ), Name = ss[ 1 ] } );
		}
	}
	
	public sealed class SimpleLabelGroup<TK> 
			where TK: struct, IComparable<TK>
	{
		public string? Ids { get; set; }
		public string? Names { get; set; }

		/// <summary>
		/// The source is enumerated twice, once for each string, so it must give the same items
		/// both times. Labels (1, a) and (2, b) give Ids "1,2" and Names "a,b"; a null Name joins
		/// as an empty string.
		/// </summary>
		public static SimpleLabelGroup<TK> From( IEnumerable<SimpleLabel<TK>> source )
		{
			return new SimpleLabelGroup<TK>
			{
				Ids = string.Join( ",", source.Select( sl => sl.Id ) ),
				Names = string.Join( ",", source.Select( sl => sl.Name ) ),
			};
		}

	}

	public sealed class SimpleBadge: INamed
	{
		public SimpleBadge( string name, string caption )
		{
			Name = name;
			Caption = caption;
		}
		public string Name { get; }
		public string Caption { get; }
	}

	/// <summary>
	/// Badge は、Caption, Tags, Labels 程度の付与情報を持つ。
	/// </summary>
	/// <remarks>
	/// Badge は委譲などに使われる。
	/// </remarks>
	public class Badge<TK>: IIdentified<TK>
			where	TK: struct, IComparable<TK>
	{
		public TK Id { get; set; }
		public string? Caption { get; set; }
		public int[]? Tags { get; set; }
		public string[]? Labels { get; set; }	// string in the way of caption:name
	}

	/// <summary>
	/// HierarchicalBadge は、Badge に「親」を持たせたもの。
	/// </summary>
	/// <remarks>
	/// HierarchicalBadge は委譲の入力に使われる。
	/// </remarks>
	public class HierarchicalBadge<TK>: Badge<TK>
			where TK: struct, IComparable<TK>
	{
		public TK? Parent { get; set; }
	}

	/// <summary>
	/// NamedBadge は、 Badge の Id を Name で置き換えたもの。
	/// </summary>
	public class NamedBadge: INamed
	{
		public string Name { get; set; } = null!;
		public string? Caption { get; set; }
		public int[]? Tags { get; set; }
		public string[]? Labels { get; set; }	// string in the way of caption:name
	}

	public class NamedHierarchicalBadge: NamedBadge
	{
		public string? Parent { get; set; }
	}

}
