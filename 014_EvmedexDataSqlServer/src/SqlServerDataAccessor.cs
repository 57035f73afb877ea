/*
 * Supplies a SQL Server-specific DataAccessor for XML columns, exposed as the single shared
 * instance SqlServerDataAccessor.Xml; XmlAccessor maps such values to XElement and parses text
 * both when reading a row and when converting a string value.
 */
using System;
using System.Data.Common;
using System.Xml.Linq;

namespace Evmedex.Data.SqlServer
{
    /// <summary>sqlserver数据访问器，定制或重新定义数据库相关数据访问器</summary>
    static class SqlServerDataAccessor
    {
        /// <summary>xml数据访问器</summary>
        public static readonly DataAccessor Xml = new XmlAccessor();
    }

    #region Customized DataAccessors

    sealed class XmlAccessor : DataAccessor
    {
        public override Type Map => typeof(XElement);
        public override String Symbol => "xml";

        /// <summary>
        /// Unlike TryParseValue, malformed text here throws XmlException.
        /// </summary>
        public override object Read(DbDataReader reader, int index) => XElement.Parse(reader.GetString(index));

        public override Boolean TryParseValue(String strValue, out Object value)
        {
            // Null or empty text succeeds with a null value rather than failing.
            if (string.IsNullOrEmpty(strValue))
            {
                value = null;
                return true;
            }

            // Malformed XML returns false.
            try
            {
                value = XElement.Parse(strValue);
                return true;
            }
            catch (System.Xml.XmlException)
            {
                value = null;
                return false;
            }
        }
    }

    #endregion
}
