using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;

/// <summary>
/// Size 24 matches the native CXUnsavedFile layout used when it is marshalled.
/// </summary>
[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct CXUnsavedFile
{
    // Fields
    private long _data;
}
