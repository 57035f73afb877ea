/*
 * Assembly-level attribute, allowed once per assembly, that tags a plugin with a code, a name, an
 * optional settable comment and the transformer types given as trailing constructor arguments.
 */
using System;

namespace Evmedex.ETL
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
    public sealed class PluginAttribute : Attribute
    {
        /// <summary>
        /// transformerTypes is a params array, so it is empty, not null, when the attribute lists
        /// no types.
        /// </summary>
        public PluginAttribute(string code, string name, params Type[] transformerTypes)
        {
            Code = code;
            Name = name;
            TransformerTypes = transformerTypes;
        }

        public string Code { get; }

        public string Name { get; }

        public string? Comment { get; set; }

        public Type[] TransformerTypes { get; }
    }
}
