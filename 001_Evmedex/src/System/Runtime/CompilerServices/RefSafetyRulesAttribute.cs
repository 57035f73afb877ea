namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// This attribute is an internal implementation which records the ref safety rules version of a module when compiling previous .NET Framework
    /// </summary>
    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal sealed partial class RefSafetyRulesAttribute : Attribute
    {
        /// <summary>
        /// Records the version number passed to the attribute for the module.
        /// </summary>
        public RefSafetyRulesAttribute(int b) => this.Version = b;
    }
}
