// Written for the build: the bound value that the binders fill, laid out as TDengine's client
// interface reads it.
using System.Runtime.InteropServices;

namespace Evmedex.Data.TDengine.Taos.Driver;

/// <summary>
/// One bound parameter: num values of buffer_type in buffer, each buffer_length bytes wide, with
/// their actual lengths (variable-length types) in length and their null flags in is_null.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct TAOS_MULTI_BIND
{
    public int buffer_type;
    public nint buffer;
    public nuint buffer_length;
    public nint length;
    public nint is_null;
    public int num;
}
