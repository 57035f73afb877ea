/*
 * Declares a bit-flag set of database features, a numbered list of field data types, and a
 * two-value schema/database kind.
 */
using System;

namespace Evmedex.Data;

[Flags]
public enum DatabaseFeatures
{
	None = 0,
	Bulkcopy	= 1 << 0,
	Merge		= 1 << 1,
	/// <summary>
	/// Bit 2 (value 4) is not assigned to any member, so Xml is 8.
	/// </summary>
	Xml			= 1 << 3,
	Json		= 1 << 4,
	Array		= 1 << 5,
	Backup		= 1 << 6,
	Purge		= 1 << 7,
}

public enum FieldDataType
{
	Object			= 0,
	Integer			= 1,
	Long			= 2,
	String			= 3,
	DateTime		= 4,
	Boolean			= 5,
	Double			= 6,
	Float			= 7,
	Decimal			= 8,
	Short			= 9,
	Blob			= 10,
	Byte			= 11,
	Guid			= 12,
	TimeSpan		= 13,
	BooleanArray	= 14,
	ULong			= 15,
	UInt			= 16,
	UShort			= 17,
	SByte			= 18,
	BigInteger		= 19,
	Json			= 20,
	Xml				= 21,
	Geometry		= 22,
}

public enum DataTableGroupKind
{
	Schema,
	Database
}
