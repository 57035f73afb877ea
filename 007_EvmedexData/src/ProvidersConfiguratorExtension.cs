/*
 * Tags this assembly with a Providers attribute naming the DuckDB session builder provider;
 * UseDuckDB passes this assembly to the configurator for registration.
 */
using System.Reflection;
using Evmedex;

[assembly: Providers(typeof(Evmedex.Data.DuckDBImpl.DuckDBSessionBuilderProvider))]

namespace Evmedex.Data
{
    /// <summary>
    /// DuckDB プロバイダー登録の拡張メソッドを提供する静的クラス。
    /// </summary>
    public static class ProvidersConfiguratorExtension
    {
        /// <summary>
        /// このアセンブリに含まれる DuckDB プロバイダーを登録する拡張メソッド
        /// </summary>
        public static IProvidersConfigurator UseDuckDB(this IProvidersConfigurator configurator)
        {
            // GetExecutingAssembly yields the assembly holding this code, which carries the
            // attribute above.
            return configurator.RegisterProviders(Assembly.GetExecutingAssembly(), null);
        }
    }
}
