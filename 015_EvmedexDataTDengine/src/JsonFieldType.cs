/*
 * Handles a JSON column or tag as plain text. Values are read as strings and written to binary
 * output as strings. In SQL they become single-quoted literals, and an empty or missing CSV value
 * becomes NULL.
 */
using System;
using System.Data.Common;
using System.Text;
using Evmedex.IO;

namespace Evmedex.Data.TDengine
{
    internal sealed class JsonFieldType : STableFieldType
    {
        public JsonFieldType(string type)
            : base(type, 0, DataAccessor.Json)
        { }

        protected internal override string ReadValue(DbDataReader reader, int index) => reader.GetString(index);

        protected internal override void WriteValue(StringBuilder stringBuilder, DbDataReader reader, int index)
        {
            var value = reader.GetString(index);
            // Backslashes are doubled before quotes are escaped, so a'b\c becomes 'a\'b\\c' and
            // the escaping backslash added for the quote is not doubled again.
            stringBuilder.Append('\'').Append(value.Replace("\\", "\\\\").Replace("'", "\\'")).Append('\'');
        }

        protected internal override void WriteValue(IBinaryWriter writer, DbDataReader reader, int index)
        {
            writer.Write(reader.GetString(index));
        }

        protected internal override void WriteSQL(StringBuilder stringBuilder, string? csv)
        {
            if (string.IsNullOrEmpty(csv))
            {
                stringBuilder.Append("NULL");
                return;
            }

            stringBuilder.Append('\'').Append(csv.Replace("\\", "\\\\").Replace("'", "\\'")).Append('\'');
        }
    }
}
