/*
 * Method-level attribute, allowed once per method and not inherited, that tags a transformer
 * method with a code, a name and an optional comment fixed at construction.
 */
using System;

namespace Evmedex.ETL
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public sealed class TransformerAttribute : Attribute
    {
        public TransformerAttribute(string code, string name, string? comment = null)
        {
            Code = code;
            Name = name;
            Comment = comment;
        }

        public string Code { get; }

        public string Name { get; }

        public string? Comment { get; }
    }
}
