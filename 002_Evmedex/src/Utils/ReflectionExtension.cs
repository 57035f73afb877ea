/*
 * Finds a public instance method by name and parameter types, trying the exact signature first and
 * then assignability.
 */
using System.Reflection;

namespace Evmedex.Utils;

public static class ReflectionExtension
{
    public static MethodInfo FindInstanceMethod(this Type type, string name, params Type[] parameterTypes)
    {
        var mi = type.GetMethod(name, BindingFlags.Public | BindingFlags.Instance, null, parameterTypes, null);
        // With no exact match, takes the first method with the same name and parameter count whose
        // every declared parameter type accepts the supplied type; for example, a parameter
        // declared as object accepts string. The result stays null if no method qualifies.
        if (mi == null)
        {
            foreach (var m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                if (m.Name == name)
                {
                    var pis = m.GetParameters();
                    if (pis.Length == parameterTypes.Length)
                    {
                        bool ok = true;
                        for (int i = 0; i < parameterTypes.Length; i++)
                        {
                            if (!pis[i].ParameterType.IsAssignableFrom(parameterTypes[i]))
                            {
                                ok = false;
                                break;
                            }
                        }
                        if (ok) return m;
                    }
                }
            }
        }
        return mi;
    }
}
