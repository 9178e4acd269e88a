using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;

/// <summary>
/// Size 32 keeps the layout byte-compatible with the native CXCursor passed by value.
/// </summary>
[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 32)]
internal struct CXCursor
{
    // Fields
    private long _data;
}
