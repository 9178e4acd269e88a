using System.Runtime.InteropServices;

namespace PELTELOR.ElreVia.SharpedClang
{
    /// <summary>
    /// P/Invoke bindings to libclang.dll with the Cdecl calling convention, matching libclang's
    /// exported C functions.
    /// </summary>
    internal static unsafe class LibClang
    {
        private const string LibraryName = "libclang.dll";

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXCursorKind clang_getCursorKind(CXCursor cursor);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXType clang_getCursorType(CXCursor cursor);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXString clang_getCursorSpelling(CXCursor cursor);

        /// <summary>
        /// Returns a pointer into the native CXString; copy it into a managed string before the
        /// CXString goes out of use.
        /// </summary>
        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern sbyte* clang_getCString(CXString str);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern long clang_getEnumConstantDeclValue(CXCursor cursor);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ulong clang_getEnumConstantDeclUnsignedValue(CXCursor cursor);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXString clang_getTypeSpelling(CXType type);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXString clang_getTypeKindSpelling(CXTypeKind typeKind);
    }
}
