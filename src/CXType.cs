using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;

/// <summary>
/// Size 24 matches the native CXType so it can be passed by value.
/// </summary>
[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct CXType
{
    // Fields
    private long _data;
}
