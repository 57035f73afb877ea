/*
 * Supported database kinds, each tagged with a DescriptionAttribute holding its display text; for
 * example, Postgres shows as PostgreSQL.
 */
using System.ComponentModel;

namespace Evmedex.ETL
{
    public enum ConnectionType
    {
        [Description("MySQL")]
        MySQL,
        [Description("Oracle")]
        Oracle,
        [Description("PostgreSQL")]
        Postgres,
        [Description("SQL Server")]
        SqlServer
    }
}
