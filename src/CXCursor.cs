/*
 * Opaque 32-byte struct letting libclang cursors cross the interop boundary by value.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 32)]
internal struct CXCursor
{
    private long _data;
}
