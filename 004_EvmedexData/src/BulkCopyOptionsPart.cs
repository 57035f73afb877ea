/*
 * Defines the columns of a bulk copy. Each part pairs a column name and database type name with a
 * getter that reads one value from a context object and writes it into a DataRow at the part's
 * index. The two sealed subclasses differ only in that one hands a fixed argument, stored at build
 * time, to its getter on every call. A column's type comes from the getter's return type with
 * Nullable unwrapped, unless a type name is given explicitly.
 */
using System;
using System.Data;

namespace Evmedex.Data
{
	public abstract class BulkCopyOptionsPart<TContext>
	{
		protected BulkCopyOptionsPart(string fieldName)
		{
			FieldName = fieldName;
		}

		public string FieldName { get; }
		public abstract Type FieldType { get; }
		public abstract string DataType { get; }

		public abstract void CopyValue(TContext context, DataRow row);

		/// <summary>
		/// Unwraps Nullable, so int? gives int, while any other generic type such as
		/// List&lt;int&gt; throws; arrays are not generic and pass through unchanged, so float[]
		/// maps to "FLOAT[]".
		/// </summary>
		protected static Type StripType(Type fieldType)
		{
			if (!fieldType.IsGenericType)
				return fieldType;

			if (fieldType.GetGenericTypeDefinition() != typeof(Nullable<>))
				throw new NotSupportedException($"The field type {fieldType} is not supported.");

			return fieldType.GetGenericArguments()[0];
		}

		protected static string BuildDataType(Type dataType)
		{
			if (dataType == typeof(int))
				return "INT";
			if (dataType == typeof(long))
				return "BIGINT";
			if (dataType == typeof(short))
				return "SMALLINT";
			if (dataType == typeof(string))
				return "TEXT";
			if (dataType == typeof(decimal))
				return "DECIMAL";
			if (dataType == typeof(double))
				return "DOUBLE";
			if (dataType == typeof(float))
				return "FLOAT";
			if (dataType == typeof(bool))
				return "BOOL";
			if (dataType == typeof(DateTime))
				return "TIMESTAMP";
			if (dataType == typeof(byte[]))
				return "BLOB";
			if (dataType == typeof(float[]))
				return "FLOAT[]";
			if (dataType == typeof(int[]))
				return "INT[]";
			if (dataType == typeof(double[]))
				return "DOUBLE[]";
			if (dataType == typeof(long[]))
				return "BIGINT[]";

			// Any type not listed above, such as Guid, fails here, so such a column needs an
			// explicit type name.
			throw new Exception($"Type {dataType} not supported.");
		}
	}

	internal sealed class BulkCopyOptionsPart<TContext, T> : BulkCopyOptionsPart<TContext>
	{
		public Func<TContext, T> ValueGetter { get; }
		public int Index { get; }
		public override Type FieldType { get; }
		public override string DataType { get; }

		public BulkCopyOptionsPart(string fieldName, string dataType, int index, Func<TContext, T> valueGetter)
			: base(fieldName)
		{
			Index = index;
			ValueGetter = valueGetter;
			FieldType = StripType(typeof(T));
			// StripType still runs when a type name is given, so the explicit name skips only the
			// type mapping, not the check on generic types.
			DataType = dataType ?? BuildDataType(FieldType);
		}

		public override void CopyValue(TContext context, DataRow row)
		{
			if (ValueGetter == null)
				return;

			T value = ValueGetter.Invoke(context);
			// A null result leaves the cell untouched, so the row keeps whatever it already held
			// for that column.
			if (value != null)
				row[Index] = value;
		}
	}

	internal sealed class BulkCopyOptionsPart<TContext, TARG, T> : BulkCopyOptionsPart<TContext>
	{
		public Func<TContext, TARG, T> ValueGetter { get; }
		public int Index { get; }
		public TARG Argument { get; }
		public override Type FieldType { get; }
		public override string DataType { get; }

		public BulkCopyOptionsPart(string fieldName, string dataType, int index, TARG argument, Func<TContext, TARG, T> valueGetter)
			: base(fieldName)
		{
			Index = index;
			Argument = argument;
			ValueGetter = valueGetter;
			FieldType = StripType(typeof(T));
			DataType = dataType ?? BuildDataType(FieldType);
		}

		public override void CopyValue(TContext context, DataRow row)
		{
			if (ValueGetter == null)
				return;

			T value = ValueGetter.Invoke(context, Argument);
			if (value != null)
				row[Index] = value;
		}
	}
}
