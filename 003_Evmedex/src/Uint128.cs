/*
 * Holds a 128-bit value as two 64-bit halves and converts it into a Guid or a 16-byte array, low
 * half first.
 */
using System;
using System.Runtime.CompilerServices;

namespace Evmedex
{
    public struct uint128
    {
        public ulong low64;

        public ulong high64;

        public Guid ToGuid()
        {
            // The low half fills the Guid's int and its two shorts, starting from the lowest bits,
            // and the high half supplies the last eight bytes, lowest first. On a little-endian
            // machine, this makes ToGuid().ToByteArray() equal ToBytes().
            var x = (int)low64;
            var x2 = (short)(low64 >> 32);
            var x3 = (short)(low64 >> 48);
            var x4 = (byte)(high64);
            var x5 = (byte)(high64 >> 8);
            var x6 = (byte)(high64 >> 16);
            var x7 = (byte)(high64 >> 24);
            var x8 = (byte)(high64 >> 32);
            var x9 = (byte)(high64 >> 40);
            var x10 = (byte)(high64 >> 48);
            var x11 = (byte)(high64 >> 56);

            return new Guid(x, x2, x3, x4, x5, x6, x7, x8, x9, x10, x11);
        }

        public byte[] ToBytes()
        {
            var bytes = new byte[sizeof(ulong) * 2];

            // Unsafe.As writes each ulong in the machine's native byte order.
            Unsafe.As<byte, ulong>(ref bytes[0]) = low64;
            Unsafe.As<byte, ulong>(ref bytes[8]) = high64;

            return bytes;
        }
    }
}
