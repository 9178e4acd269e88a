/*
 * Opaque 24-byte struct; libclang reads an array of these through a pointer plus a count.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct CXUnsavedFile
{
    private long _data;
}
