using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;

/// <summary>
/// Size 16 matches the native CXString so it can be returned by value.
/// </summary>
[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct CXString
{
    // Fields
    private long _data;
}
