/*
 * Opaque 16-byte struct holding a libclang string until clang_disposeString releases it.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct CXString
{
    private long _data;
}
