using System.Reflection;

[assembly: Evmedex.Providers(typeof(Evmedex.Data.SQLite.SQLiteSessionBuilderProvider))]

namespace Evmedex.Data;

/// <summary>
/// 表示数据访问器的扩展类。
/// </summary>
public static class Extensions {
	/// <summary>
	/// 对指定的 <see cref="IProvidersConfigurator"/> 对象进行配置，指示所有数据提供器的操作由 <c>SQLite</c> 实现。
	/// </summary>
	/// <param name="configurator">用于进行配置的数据提供器配置器。</param>
	/// <returns>参数 <paramref name="configurator"/> 指定的数据提供器配置器。</returns>
	public static IProvidersConfigurator UseSQLite(this IProvidersConfigurator configurator) {
		// Providers are found by scanning this assembly, so every provider type that must take
		// part has to live in this project.
		return configurator.RegisterProviders(Assembly.GetExecutingAssembly());
	}
}
