/*
 * Loads provider assemblies together with their dependencies, and keeps for each provider base
 * type T a registry of named implementations. Implementations are listed by an assembly-level
 * ProvidersAttribute and described by ProviderRegistrationAttribute entries on each type. The
 * public AppDomain extensions delegate to the nested Providers<T>, whose static map, per-type lazy
 * instances and remembered default name are shared by all callers for that T and guarded by one
 * lock. GetProvider and TryGetDefault rebuild the map from the domain's loaded assemblies on each
 * call, so providers from an assembly loaded through RegisterProviderAssembly appear on the next
 * lookup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using Microsoft.Extensions.DependencyModel;
using Microsoft.Extensions.DependencyModel.Resolution;

namespace Evmedex
{
    public static class AppDomainExtensions
    {
        /// <summary>
        /// 加载具有运行时依赖关系的程序集
        /// </summary>
        /// <param name="mainAssemblyFilePath">主程序集文件路径</param>
        public static Assembly LoadAssembly(string mainAssemblyFilePath)
        {
            // LoadFromAssemblyPath rejects relative paths, so the path is made absolute first; its
            // folder is where dependencies are searched.
            var assemblyFilePath = Path.GetFullPath(mainAssemblyFilePath);
            var assemblyDir = Path.GetDirectoryName(assemblyFilePath);

            // Loaded into the default context, so loadContext below is that context, and the
            // Resolving handler runs for any failed load in it, not only for this assembly's
            // references.
            var assembly = AssemblyLoadContext.Default.LoadFromAssemblyPath(assemblyFilePath);

            var loadContext = AssemblyLoadContext.GetLoadContext(assembly);

            // A .deps.json with the same base name lets dependencies be resolved on demand from
            // its graph; without one, references sitting in the same folder are loaded eagerly.
            if (File.Exists(Path.Combine(assemblyDir, Path.GetFileNameWithoutExtension(assemblyFilePath) + ".deps.json")))
            {
                var dependencyContext = DependencyContext.Load(assembly);

                // Resolvers are tried in order: the assembly's own folder, reference assembly
                // paths, then the package cache.
                var resolver = new CompositeCompilationAssemblyResolver(new ICompilationAssemblyResolver[] {
                    new AppBaseCompilationAssemblyResolver(assemblyDir),
                    new ReferenceAssemblyPathResolver(),
                    new PackageCompilationAssemblyResolver()
                    });

                loadContext.Resolving += (context, name) =>
                {
                    // The requested name is matched case-insensitively against the dependency
                    // file's libraries; the version is not compared.
                    var runtimeLibrary = dependencyContext.RuntimeLibraries.FirstOrDefault(rtLib => string.Equals(rtLib.Name, name.Name, StringComparison.OrdinalIgnoreCase));
                    if (runtimeLibrary != null)
                    {
                        var assLst = new List<string>();

                        // The resolvers take compilation libraries, so one is built from the
                        // runtime library's runtime asset paths only.
                        var runtimeAssetGroups = new CompilationLibrary(runtimeLibrary.Type, runtimeLibrary.Name, runtimeLibrary.Version, runtimeLibrary.Hash,
                            runtimeLibrary.RuntimeAssemblyGroups.SelectMany(g => g.AssetPaths), runtimeLibrary.Dependencies, runtimeLibrary.Serviceable,
                            runtimeLibrary.Path, runtimeLibrary.HashPath);

                        resolver.TryResolveAssemblyPaths(runtimeAssetGroups, assLst);

                        // Only the first resolved path is loaded; returning null lets the runtime
                        // report the failure as usual.
                        if (assLst.Any())
                            return context.LoadFromAssemblyPath(assLst[0]);
                    }

                    return null;
                };
            }
            else
            {
                var referencedAssemblies = assembly.GetReferencedAssemblies();
                foreach (var referencedAssembly in referencedAssemblies)
                {
                    // Each reference found in the same folder (name plus ".dll") is loaded from
                    // there; others, such as framework assemblies, are left to the runtime.
                    var referencePath = Path.Combine(assemblyDir, referencedAssembly.Name + ".dll");
                    if (File.Exists(referencePath))
                        loadContext.LoadFromAssemblyPath(referencePath);
                }
            }


            return assembly;
        }

        /// <summary>
        /// 注册提供者程序集
        /// </summary>
        public static AppDomain RegisterProviderAssembly(this AppDomain appDomain, string providerAssemblyPath)
        {
            // Nothing is registered directly; the providers in the loaded assembly are found when
            // a later lookup rebuilds the registry.
            LoadAssembly(providerAssemblyPath);

            return appDomain;
        }

        /// <summary>
        /// 根据名称获取提供者对象
        /// </summary>
        public static T GetProvider<T>(this AppDomain appDomain, string name) where T : class
        {
            return
                Providers<T>.GetProvider(appDomain, name);
        }

        /// <summary>
        /// 设置当前提供者类型的缺省对象
        /// </summary>
        /// <param name="appDomain">应用程序域</param>
        /// <param name="name">对象名字</param>
        public static void SetDefault<T>(AppDomain appDomain, string name)
            where T : class
        {
            Providers<T>.SetDefault(appDomain, name);
        }

        /// <summary>
        /// 尝试获取缺省的实现
        /// </summary>
        /// <param name="appDomain">应用程序域</param>
        /// <param name="provider">输出的实现</param>
        /// <param name="acceptLast">如果没有找到缺省实现，是否接受最后一个实现</param>
        public static bool TryGetDefault<T>(AppDomain appDomain, out T provider, bool acceptLast = false) where T : class
        {
            return
                Providers<T>.TryGetDefault(appDomain, out provider, acceptLast);
        }

        /// <summary>
        /// 获取提供者名称
        /// </summary>
        /// <param name="provider">提供者对象，或提供者类型对象</param>
        /// <typeparam name="T">提供者类型类型</typeparam>
        /// <returns>提供者名称</returns>
        public static string GetProviderName<T>(this T provider) where T : class
        {
            // provider must not be null. Lookup order: a public string Name property, then the
            // first registration attribute with a non-empty Name, else null.
            var providerType = provider.GetType();

            var pi = providerType.GetProperty("Name", BindingFlags.Public | BindingFlags.Instance);
            if (pi != null)
            {
                if (pi.PropertyType == typeof(string))
                {
                    // A Name property returning null gives null here, without falling back to the
                    // attributes.
                    return (string)pi.GetValue(provider);
                }
            }

            var atts = providerType.GetCustomAttributes<ProviderRegistrationAttribute>();
            if (atts != null ) {
                var att = atts.FirstOrDefault(a => !String.IsNullOrEmpty ( a.Name ));
                if (att != null) {
                    return att.Name;
                }
            }

            var atts1 = providerType.GetCustomAttributes(typeof(ProviderRegistrationAttribute));
            if (atts1 != null)
            {
                var att = atts1.OfType<ProviderRegistrationAttribute>().FirstOrDefault(a => !String.IsNullOrEmpty(a.Name));
                if (att != null)
                {
                    return att.Name;
                }
            }

            return null;
        }

        /// <summary>
        /// 根据一个类型的实现，返回一个关联类型的实现对象
        /// </summary>
        /// <param name="appDomain">应用程序域</param>
        /// <param name="provider">类型的实现</param>
        /// <typeparam name="TS">类型</typeparam>
        /// <returns>返回的实现对象</returns>
        public static T GetCorrelativeProvider<TS,T>(this AppDomain appDomain, TS provider)
            where TS : class
            where T : class
        {
            // Pairs implementations by shared name: a TS named "mysql" yields the T registered as
            // "mysql"; a null name makes GetProvider try the unnamed, then the default T.
            return Providers<T>.GetProvider(appDomain, GetProviderName(provider));
        }

        /// <summary>
        /// Each closed T has its own copy of these static fields, so maps, defaults and locks for
        /// different base types are independent.
        /// </summary>
        private static class Providers<T> where T : class
        {
            private sealed class ProviderDescriptor
            {
                private readonly Type _ProviderType;
                private readonly Lazy<T> _Lazy;

                /// <summary>
                /// index records scan order and is used only to pick the last provider in
                /// TryGetDefault.
                /// </summary>
                public ProviderDescriptor(Type providerType, int index, bool isDefault)
                {
                    this._ProviderType = providerType;
                    Index = index;
                    IsDefault = isDefault;

                    // The instance is created lazily, at most once per provider type, using the
                    // parameterless constructor, and a rebuilt descriptor shares it. The cast gives
                    // null if the type does not derive from T.
                    this._Lazy = _Lazies.TryGetValue(providerType, out var lazy) ? lazy : _Lazies[providerType] = new Lazy<T>(() => Activator.CreateInstance(this._ProviderType) as T);
                }

                public T Value => this._Lazy.Value;

                internal int Index { get; }

                public bool IsDefault { get; set; }
            }
            
            /// <summary>
            /// Keys are registration names compared ignoring case; an unnamed registration is
            /// stored under the empty string.
            /// </summary>
            private static readonly Dictionary<string, ProviderDescriptor> _Instances = new Dictionary<string, Providers<T>.ProviderDescriptor>(StringComparer.OrdinalIgnoreCase);
            private static readonly object _Lock = new object();
            /// <summary>
            /// Kept across rebuilds, so a provider type is instantiated once even though its
            /// descriptors are recreated.
            /// </summary>
            private static readonly Dictionary<Type, Lazy<T>> _Lazies = new Dictionary<Type, Lazy<T>>();

            /// <summary>
            /// Survives rebuilds; each rebuild flags the descriptor whose name matches it.
            /// </summary>
            private static string _DefaultName = null;

            private static void EnsureProviders(AppDomain appDomain)
            {
                var baseType = typeof(T);

                lock (_Lock)
                {
                    // The registry is rebuilt from scratch on every call. A fresh descriptor is
                    // created each time, so any IsDefault flag set directly on it is lost; only
                    // _DefaultName and the instance of each provider type survive. Readers take the
                    // same lock, so none sees it while it is being cleared.
                    _Instances.Clear();
                    foreach (var assembly in appDomain.GetAssemblies())
                    {
                        var pma = assembly.GetCustomAttribute<ProvidersAttribute>();
                        if (pma != null)
                        {
                            foreach (var providerType in pma.ProviderTypes)
                            {
                                var providerRegAtts = providerType.GetCustomAttributes<ProviderRegistrationAttribute>();
                                foreach (var providerRegAtt in providerRegAtts)
                                {
                                    // A registration counts for T when its declared BaseType is T
                                    // or derives from T.
                                    if (baseType.IsAssignableFrom(providerRegAtt.BaseType))
                                    {
                                        // Unnamed registrations are never flagged; lookups reach
                                        // them through the empty key instead.
                                        bool isDefault = false;
                                        if (!string.IsNullOrEmpty(providerRegAtt.Name))
                                        {
                                            if (string.Equals(providerRegAtt.Name, _DefaultName, StringComparison.OrdinalIgnoreCase))
                                            {
                                                isDefault = true;
                                            }
                                        }

                                        var key = providerRegAtt.Name ?? string.Empty; // Name 有可能是 null
                                        // Index is the map's count before insertion, following
                                        // scan order: assemblies as the domain lists them, then
                                        // types, then attributes.
                                        var descriptor = new ProviderDescriptor(providerType, _Instances.Count, isDefault);
                                        // A later registration with the same name, ignoring case,
                                        // replaces the earlier one.
                                        if (_Instances.ContainsKey(key))
                                        {
                                            _Instances[key] = descriptor;       // 覆盖掉重名的
                                        }
                                        else
                                        {
                                            _Instances.Add(key, descriptor);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Checks the current map first and rebuilds only on a miss. A null name throws from
            /// the dictionary lookup.
            /// </summary>
            private static bool TryGetProviderDescriptor(AppDomain appDomain, string name, out ProviderDescriptor descriptor)
            {
                lock (_Lock)
                {
                    if (_Instances.TryGetValue(name, out descriptor))
                    {
                        return true;
                    }
                    else
                    {
                        EnsureProviders(appDomain);

                        if (_Instances.TryGetValue(name, out descriptor))
                        {
                            return true;
                        }
                        else
                        {
                            descriptor = null;
                            return false;
                        }
                    }
                }
            }

            /// <summary>
            /// 设置当前提供者类型的缺省对象
            /// </summary>
            /// <param name="appDomain">应用程序域</param>
            /// <param name="name">对象名字</param>
            public static void SetDefault(AppDomain appDomain, string name)
            {
                // The lock is reentrant for the same thread, so the nested locks taken by
                // TryGetProviderDescriptor and EnsureProviders do not block.
                lock (_Lock)
                {
                    // Here the name is only remembered and not checked; the next rebuild flags the
                    // matching provider, and an unknown name leaves none flagged.
                    if (_Instances.Count == 0)  // 注意：如果当前为 0，说明当前应用程序域中还没有加载任何提供者，此时，我们只能缓存下位置的缺省设置
                    {
                        _DefaultName = name;
                    }
                    else
                    {
                        if (TryGetProviderDescriptor(appDomain, name, out var descriptor))
                        {
                            _DefaultName = name;
                            // The flag takes effect at once; the next rebuild recomputes it from
                            // _DefaultName.
                            descriptor.IsDefault = true;
                            return;
                        }
                        throw new Exception($"未注册名称为{name}的{typeof(T)}对象");
                    }
                }
            }

            /// <summary>
            /// 尝试获取缺省的实现
            /// </summary>
            /// <param name="appDomain">应用程序域</param>
            /// <param name="provider">输出的实现</param>
            /// <param name="acceptLast">如果没有找到缺省实现，是否接受最后一个实现</param>
            public static bool TryGetDefault(AppDomain appDomain, out T provider, bool acceptLast = false)
            {
                lock (_Lock)
                {
                    // Preference: an unnamed registration, then the flagged default, then, with
                    // acceptLast, the highest Index. true is returned even if Value is null.
                    EnsureProviders(appDomain);

                    if (_Instances.TryGetValue(string.Empty, out var descriptor))
                    {
                        provider = descriptor.Value;
                        return true;
                    }
                    else
                    {
                        // Right after a rebuild at most one descriptor is flagged, because only
                        // the key equal to _DefaultName ignoring case is flagged and keys are
                        // unique under that comparison.
                        descriptor = _Instances.Values.FirstOrDefault(pi => pi.IsDefault);
                        if (descriptor != null)
                        {
                            provider = descriptor.Value;
                            return true;
                        }
                        else
                        {
                            if (acceptLast)
                            {
                                if (_Instances.Count > 0)
                                {
                                    // Example: entries with Index 0, 1 and 2 and no default give
                                    // the provider with Index 2.
                                    provider = _Instances.Values.OrderBy(pi => pi.Index).Last().Value;
                                    return true;
                                }
                                provider = null;
                                return false;
                            }
                            provider = null;
                            return false;
                        }
                    }
                }
            }

            /// <summary>
            /// 根据名称获取提供者对象
            /// </summary>
            public static T GetProvider(AppDomain appDomain, string name)
            {
                lock (_Lock)
                {
                    EnsureProviders(appDomain);

                    // null is looked up as the empty key, so null and "" both try the unnamed
                    // registration first.
                    if (_Instances.TryGetValue(name ?? string.Empty, out var descriptor))
                    {
                        return descriptor.Value;
                    }
                    else
                    {
                        // Only a null or empty name falls back to the default. Example: with no
                        // unnamed entry and an earlier SetDefault("b"), GetProvider(null) returns
                        // b's instance.
                        if (string.IsNullOrEmpty(name))
                        {
                            descriptor = _Instances.Values.FirstOrDefault(pi => pi.IsDefault);
                            if (descriptor != null)
                            {
                                return descriptor.Value;
                            }
                            throw new Exception($"未注册缺省的{typeof(T)}对象");
                        }
                        throw new Exception($"未注册名称为{name}的{typeof(T)}对象");
                    }
                }
            }

        }
    }

}
