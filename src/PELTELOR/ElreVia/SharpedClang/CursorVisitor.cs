/*
 * Cdecl callback signature libclang invokes while visiting; the visitor methods in Clang match it.
 */
using System.Runtime.InteropServices;

namespace PELTELOR.ElreVia.SharpedClang
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate CXChildVisitResult CursorVisitor(CXCursor cursor, CXCursor parent, void* client_data);
}
