using PELTELOR.ElreVia.SharpedClang;

namespace PELTELOR.ElreVia.SharpedClang
{
    /// <summary>
    /// Cdecl is required here so libclang can call this delegate as a native callback.
    /// </summary>
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
    internal unsafe delegate CXChildVisitResult CursorVisitor(CXCursor cursor, CXCursor parent, void* client_data);
}
