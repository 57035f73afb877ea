using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace System;

/// <summary>Provides extension methods for incrementally safely manipulating buffers.</summary>
internal static class BufferExtensions
{
    /// <summary>Gets a span from an inline array, can also be used for fixed-sized buffers.</summary>
    /// <typeparam name="TBuffer">Type containing the inline array or fixed-sized buffer.</typeparam>
    /// <typeparam name="TElement">Element type of the inline array or fixed-sized buffer.</typeparam>
    /// <param name="buffer">The inline array or fixed-sized buffer containing the <paramref name="length"/> number of elements.</param>
    /// <param name="length">Number of elements observable in the resulting span, counting from the first element.</param>
    /// <returns>Span containing <paramref name="length"/> number of elements observable by the caller.</returns>
    [CLSCompliant(false)]
    internal static ReadOnlySpan<TElement> InlineArrayAsReadOnlySpan<TBuffer, TElement>(in TBuffer buffer,
        int length) => MemoryMarshal.CreateReadOnlySpan(
            in Unsafe.As<TBuffer, TElement>(ref Unsafe.AsRef(in buffer)),
            length);

    /// <summary>Gets an element from an inline array, can also be used for fixed-sized buffers.</summary>
    /// <typeparam name="TBuffer">Type containing the inline array or fixed-sized buffer.</typeparam>
    /// <typeparam name="TElement">Element type of the inline array or fixed-sized buffer.</typeparam>
    /// <param name="buffer">The inline array or fixed-sized buffer containing the element.</param>
    /// <param name="index">Zero-based index of the element in the inline array or fixed-sized buffer.</param>
    /// <returns>Reference to the element at <paramref name="index"/>.</returns>
    [CLSCompliant(false)]
    internal static ref TElement InlineArrayElementRef<TBuffer, TElement>(ref TBuffer buffer, int index) =>
        ref Unsafe.Add(ref Unsafe.As<TBuffer, TElement>(ref buffer), index);
}
