/*
 * BuildDTOs writes C# source into a StringBuilder. It emits one namespace containing one sealed
 * class per table across all databases and schemas. Each class carries TableDefinition and, when a
 * comment exists, Description attributes, plus one auto-property per column in Index order with a
 * ColumnDefinition attribute. Regularize rebuilds a scheme through a DataSchemeRegularizer, adding
 * each parent before its children so every child lands in the new copy of its parent.
 * EscapeLiteral prepares comment text for placement inside generated string literals.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace Evmedex.Data.Modelling
{
	public static class SchemeExtension
	{
		public static void BuildDTOs( this DataScheme scheme, string ns, StringBuilder builder )
		{
			builder.Append( "namespace " ).Append( ns ).AppendLine( " {" );
			builder.AppendLine( "\tusing System;" )
				.AppendLine( "\tusing System.Collections.Generic;" )
				.AppendLine( "\tusing System.Text;" )
				.AppendLine( "\tusing System.ComponentModel;" )
				.AppendLine( "\tusing Evmedex.Data;" );
			foreach( var db in scheme.Databases )
			{
				foreach( var ss in db.Schemas )
				{
					foreach( var ti in ss.Tables )
					{
						// Primary-key column names are sorted so that Array.BinarySearch below can
						// test membership; both the sort and the search use the default string
						// comparison.
						var keys = ti.PrimaryKey.Members.Select( m => m.Column.Name ).OrderBy( n => n ).ToArray();

						builder.AppendLine();
						if( !string.IsNullOrEmpty( ti.Comment ) )
						{
							// Comments are escaped before being written inside a string literal.
							builder.Append( "\t[Description(\"" ).Append( EscapeLiteral( ti.Comment ) ).Append( "\"), TableDefinition(\"" );
						}
						else
						{
							builder.Append( "\t[TableDefinition(\"" );
						}
						builder
							.Append( ti.Name )
							.AppendLine( "\")]" );
						builder.Append( "\tpublic sealed class " ).Append( ti.Symbol ).AppendLine( " {" );
						foreach( var ci in ti.Columns.OrderBy( c => c.Index ) )
						{
							if( !string.IsNullOrEmpty( ci.Comment ) )
								builder.Append( "\t\t[Description(\"" ).Append( EscapeLiteral( ci.Comment ) ).Append( "\"), ColumnDefinition(Name = \"" );
							else
								builder.Append( "\t\t[ColumnDefinition(Name = \"" );
							builder.Append( ci.Name )
								.Append( "\", SqlDataType = \"" ).Append( ci.DataType.Name ).Append( '"' );
							if( ci.DataType.IsNullable )
							{
								builder.Append( ", Nullable = true" );
							}
							// A non-negative result means the column name is in the sorted key
							// list.
							if( 0 <= Array.BinarySearch( keys, ci.Name ) )
							{
								builder.Append( ", PrimaryKey = true" );
							}
							builder.AppendLine( ")]" );
							builder.Append( "\t\tpublic " );
							var da = ci.DataType.Accessor;
							builder.Append( da.Symbol );
							// A nullable column gets a '?' suffix only when its accessor maps to a
							// value type; reference types are written unchanged.
							if( ci.DataType.IsNullable && !da.Map.IsClass )
								builder.Append( '?' );
							builder.Append( ' ' ).Append( ci.Symbol ).AppendLine( " { get; set; }" );
						}
						builder.AppendLine( "\t}" );
					}
				}
			}
			builder.AppendLine( "}" );
		}

		public static DataScheme Regularize( this DataScheme scheme, DataSchemeRegularizer regularizer )
		{
			// The new scheme shares the source's Modeler and starts with no databases, which the
			// loop then adds in source order.
			var scheme2 = new DataScheme( scheme.Modeler );

			foreach( var db in scheme.Databases )
			{
				var db2 = regularizer.Regularize( scheme2, db );
				foreach( var schema in db.Schemas )
				{
					var schema2 = regularizer.Regularize( db2, schema );
					foreach( var table in schema.Tables )
					{
						var table2 = regularizer.Regularize( schema2, table );
						// Columns are copied in Index order, so their order in the new table
						// follows Index rather than source storage order.
						foreach( var column in table.Columns.OrderBy( c => c.Index ) )
						{
							var column2 = regularizer.Regularize( table2, column );
						}
					}
				}
			}
			return scheme2;
		}

		private static string EscapeLiteral( string s )
		{
			// Backslashes are doubled first so that the backslashes added by later replacements
			// are not doubled again. For example, a"b\ becomes a\"b\\. U+0085, U+2028 and U+2029
			// are escaped too, because C# treats them as line breaks that would end a regular
			// string literal.
			return s.Replace( "\\", "\\\\" ).Replace( "\"", "\\\"" )
				.Replace( "\r", "\\r" ).Replace( "\n", "\\n" )
				.Replace( "\u0085", "\\u0085" ).Replace( "\u2028", "\\u2028" ).Replace( "\u2029", "\\u2029" );
		}
	}
}
