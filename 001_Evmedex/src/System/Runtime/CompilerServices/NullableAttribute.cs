namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// This attribute is an internal implementation which enables the C#8 nullable reference type feature when compiling previous .NET Framework
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
    internal sealed partial class NullableAttribute : Attribute
    {
        /// <summary>
        /// The single-byte form stores a one-element flag array, the same shape as the array
        /// constructor.
        /// </summary>
        public NullableAttribute(byte b) => this.NullableFlags = new byte[] { b };
#pragma warning disable CS3001 // Argument type is not CLS-compliant
        /// <summary>
        /// The array form keeps the caller's array as given, without copying.
        /// </summary>
        public NullableAttribute(byte[] b) => this.NullableFlags = b;
#pragma warning restore CS3001 // Argument type is not CLS-compliant
    }
}
