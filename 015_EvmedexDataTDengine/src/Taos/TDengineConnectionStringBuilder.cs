/*
 * Empty connection-string builder adding nothing to DbConnectionStringBuilder.
 */
using System.Data.Common;
using System.Security.Cryptography;

namespace Evmedex.Data.TDengine.Taos
{
    internal sealed class TDengineConnectionStringBuilder : DbConnectionStringBuilder
    {

    }
}
