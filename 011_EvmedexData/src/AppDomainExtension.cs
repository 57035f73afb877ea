/*
 * Adds a chainable AppDomain extension method that hands back the same instance it receives.
 */
using System;
using System.Data.Common;

using Oracle.ManagedDataAccess.Client;

namespace Evmedex.Data
{
    public static class AppDomainExtension
    {
        public static AppDomain UseOracle(this AppDomain appDomain)
        {
            return appDomain;
        }
    }
}
