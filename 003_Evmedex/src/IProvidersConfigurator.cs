namespace Evmedex;

public interface IProvidersConfigurator
{
    /// <summary>
    /// 直接添加
    /// </summary>
    /// <param name="name"></param>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="TImp"></typeparam>
    /// <returns></returns>
    IProvidersConfigurator Add<T, TImp>(string name) where TImp : class, T where T : class;
    /// <summary>
    /// Non-generic form of Add for types known only at runtime; it returns the configurator so
    /// calls can be chained.
    /// </summary>
    IProvidersConfigurator Add(string name, Type providerType, Type instanceType);
}
