using System.Reflection;
using System.Text;
using Evmedex.Data;

namespace Evmedex.Data;

/// <summary>
/// Evmedex Metadata 配置器的扩展类
/// </summary>
public static class ProvidersConfiguratorExtension
{
    /// <summary>
    /// 使用 TDengine 数据库适配器。
    /// </summary>
    public static IProvidersConfigurator UseTDengine(this IProvidersConfigurator configurator)
    {
        // Registering the code-page provider makes legacy encodings available to
        // Encoding.GetEncoding process-wide; calling it again on a repeat setup is harmless.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        return configurator.RegisterProviders(Assembly.GetExecutingAssembly());
    }
}
