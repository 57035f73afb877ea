/*
 * Copies a database, schema, table or column definition into a given parent by calling that parent
 * collection's Add with the source's fields, and returns the newly added definition. The methods
 * are virtual, so a subclass can change fields during the copy. SchemeExtension.Regularize calls
 * them from the top down.
 */
using System;

namespace Evmedex.Data.Modelling
{
	public class DataSchemeRegularizer
	{
		public virtual DatabaseDefinition Regularize( DataScheme scheme, DatabaseDefinition database )
		{
			return scheme.Databases.Add( database.Id, database.Name, database.Properties, database.Comment );
		}
		public virtual SchemaDefinition Regularize( DatabaseDefinition database, SchemaDefinition schema )
		{
			return database.Schemas.Add( schema.Id, schema.Name, schema.Comment );
		}
		public virtual TableDefinition Regularize( SchemaDefinition schema, TableDefinition table )
		{
			return schema.Tables.Add( table.Id, table.Name, table.Symbol, table.Comment );
		}
		public virtual ColumnDefinition Regularize( TableOrViewDefinition tableOrView, ColumnDefinition column )
		{
			// The column's Index is carried over, so the copy keeps the source column order.
			return tableOrView.Columns.Add( column.Index, column.Id, column.Name, column.Symbol, column.DataType, column.Default, column.Comment );
		}
	}
}
