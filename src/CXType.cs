/*
 * Opaque 24-byte struct carrying libclang type handles across interop by value.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct CXType
{
    private long _data;
}
