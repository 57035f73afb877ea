/*
 * Base for named session builder providers, holding a name, a description and a field info
 * registry.
 */
using System;

namespace Evmedex.Data
{
    /// <summary>
    /// SQL会话建立者提供者的基础类型定义。
    /// </summary>
    public abstract class SQLSessionBuilderProviderBase
    {
        protected SQLSessionBuilderProviderBase(String name, String description)
        {
            Name = name;
            Description = description;
            // Each provider instance gets its own new registry.
            this.FieldInfoRegistry = new FieldInfoRegistry();
        }

        public String Name { get; }

        public String Description { get; }

        public IFieldInfoRegistry FieldInfoRegistry { get; }
    }
}
