namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// This attribute is an internal implementation which enables the C#8 nullable reference type feature when compiling previous .NET Framework
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
    internal sealed partial class NullableContextAttribute : Attribute
    {
        /// <summary>
        /// Stores the one flag byte passed by the compiler for the whole annotated scope.
        /// </summary>
        public NullableContextAttribute(byte b) => this.Flag = b;
    }
}
