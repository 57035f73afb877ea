using System.Reflection;

namespace Evmedex.Data
{
    /// <summary>数据提供者配置器扩展</summary>
    public static class ProvidersConfiguratorExtension
    {
        /// <summary>使用<see cref="SqlServer"/>数据提供者程序集</summary>
        /// <param name="configurator">要使用<see cref="SqlServer"/>数据提供者程序集的配置器</param>
        /// <returns>配置器</returns>
        public static IProvidersConfigurator UseSqlServer(this IProvidersConfigurator configurator) =>
            configurator.RegisterProviders(Assembly.GetExecutingAssembly());
    }
}
