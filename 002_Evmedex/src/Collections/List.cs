/*
 * Builds caption lists for enum types and holds simple keyed list items. GetListItems reflects
 * over an enum's public static fields, keeps those that carry DescriptionAttribute, and caches the
 * ListItem array per type. GetCaption and GetFlagCaption read captions from that cached array.
 * ListItemComparer treats selectable items as equal when their Value strings match.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Evmedex.Collections
{
	public sealed class ListItem
	{
		public int Key { get; set; }
		public string? Caption { get; set; }

		public override string ToString() => Caption!;
	}

	public sealed class ListItemGroup
	{
		public ListItemGroup( string caption, IEnumerable<ListItem> listItems )
		{
			Caption = caption;
			// ToArray copies the items, so later changes to the source sequence do not reach the
			// group.
			ListItems = listItems.ToArray();
		}
		public string Caption {  get; }
		public ListItem[] ListItems { get; }
	}


	public sealed class NamedListItem
	{
		public string? Key { get; set; }
		public string? Caption { get; set; }

		public override string ToString() => Caption!;
	}

	public sealed class NamedListItemGroup
	{
		public NamedListItemGroup( string caption, IEnumerable<NamedListItem> listItems )
		{
			Caption = caption;
			ListItems = listItems.ToArray();
		}
		public string Caption {  get; }
		public NamedListItem[] ListItems { get; }
	}

	public class SelectableListItem
	{
		public string? Value { get; set; }
		public string? Text { get; set; }
		public bool Selected { get; set; }
	}

	public class ListItemComparer: IEqualityComparer<SelectableListItem>
	{
		public bool Equals( SelectableListItem? x, SelectableListItem? y )
		{
			// Only Value is compared; Text and Selected are ignored. A null item and an item whose
			// Value is null both give null here, so they count as equal.
			return string.Equals( x?.Value, y?.Value );
		}

		/// <summary>
		/// Equal Values must hash alike; a null Value hashes to 0.
		/// </summary>
		public int GetHashCode( SelectableListItem obj )
		{
			return obj.Value?.GetHashCode() ?? 0;
		}
	}

	public static class ListItemExtension
	{
		private static readonly Dictionary<Type,ListItem[]>
				_CachedListItems = new();

		/// <summary>
		/// this は enum 列挙型の型（typeof() など）
		/// </summary>
		public static ListItem[] GetListItems( this Type enumType )
		{
			// The lock covers only the lookup and the store, not the reflection. Two threads that
			// miss together may both build the array, and the last write is what stays cached.
			lock( _CachedListItems )
			{
				if( _CachedListItems.TryGetValue( enumType, out var cached ) )
				{
					return cached;
				}
			}

			var attrType = typeof( DescriptionAttribute );
			// Unboxing with (int) succeeds only for enums whose underlying type is int; other
			// underlying types throw InvalidCastException. Fields without the attribute are left
			// out, and a null Description falls back to the field name.
			var items = enumType.GetFields( BindingFlags.Static | BindingFlags.Public )
				.Where( fi => fi.IsDefined( attrType, false ) )
				.Select( fi => new{ Key=(int)fi.GetValue( null )!, Field=fi, Attribute=(DescriptionAttribute)fi.GetCustomAttributes( attrType, false ).First() } )
				.Select( x => new ListItem{ Key=x.Key, Caption=(x.Attribute.Description??x.Field.Name) } )
				.ToArray();

			lock( _CachedListItems )
			{
				_CachedListItems[ enumType ] = items;
			}
			return items;
		}

		/// <summary>
		/// enumObject は enum インスタンス
		/// </summary>
		public static string? GetCaption( object enumObject )
		{
			// Returns null when no described member has this value.
			var listItem = enumObject.GetType().GetListItems()
				.FirstOrDefault( li => li.Key == (int)enumObject );
			return listItem?.Caption;
		}

		/// <summary>
		/// enumObject は enum インスタンス
		/// </summary>
		public static string? GetFlagCaption( object enumObject )
		{
			var listItems = enumObject.GetType().GetListItems();
			var value = (int)enumObject;

			// 複数を区切り文字で区切って表示する
			var names = new List<string>();
			foreach( var item in listItems )
			{
				// With described members Read=1, Write=2 and Exec=4, the value 3 gives
				// "Read|Write". A member whose Key is 0 never matches, so the value 0 gives an
				// empty string. A combined member such as 3 is listed too whenever it shares any
				// bit with the value.
				if( 0 < (value & item.Key) )
				{
					names.Add( item.Caption! );
				}
			}
			return string.Join( "|", names );
		}
	}
}
