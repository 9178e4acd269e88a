/*
 * Declares the libclang C functions the wrapper uses. libclang's opaque handles (index,
 * translation unit, file, diagnostic) are kept as IntPtr, and its small by-value structs as the
 * sized CX structs. Functions returning CXString hand over ownership, so each result must go
 * through clang_disposeString, which GetString does.
 */
using System;
using System.Runtime.InteropServices;

namespace PELTELOR.ElreVia.SharpedClang
{
    /// <summary>
    /// P/Invoke bindings to libclang (libclang.dll on Windows, libclang.so on Linux) with the Cdecl
    /// calling convention, matching libclang's exported C functions.
    /// </summary>
    internal static unsafe class LibClang
    {
        /// <summary>
        /// A bare name; the runtime's native library probing adds the platform prefix or extension.
        /// </summary>
        private const string LibraryName = "libclang";

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXCursorKind clang_getCursorKind(CXCursor cursor);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXType clang_getCursorType(CXCursor cursor);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXString clang_getCursorSpelling(CXCursor cursor);

        /// <summary>
        /// The returned pointer stays valid only until the CXString it came from is disposed.
        /// </summary>
        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern sbyte* clang_getCString(CXString str);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void clang_disposeString(CXString str);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern long clang_getEnumConstantDeclValue(CXCursor cursor);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ulong clang_getEnumConstantDeclUnsignedValue(CXCursor cursor);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXString clang_getTypeSpelling(CXType type);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXString clang_getTypeKindSpelling(CXTypeKind typeKind);

        /// <summary>
        /// Returns an index handle that is released with clang_disposeIndex.
        /// </summary>
        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr clang_createIndex(int excludeDeclarationsFromPCH, int displayDiagnostics);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void clang_disposeIndex(IntPtr index);

        /// <summary>
        /// commandLineArgs is marshaled as an array of C strings, and numCommandLineArgs must equal
        /// its length. unsavedFiles may be null when numUnsavedFiles is 0. A zero result means
        /// parsing failed; a non-zero unit is freed with clang_disposeTranslationUnit.
        /// </summary>
        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr clang_parseTranslationUnit(IntPtr index, string sourceFilename, string[] commandLineArgs,
            int numCommandLineArgs, CXUnsavedFile* unsavedFiles, uint numUnsavedFiles, uint options);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void clang_disposeTranslationUnit(IntPtr unit);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXCursor clang_getTranslationUnitCursor(IntPtr unit);

        /// <summary>
        /// The delegate is marshaled to a function pointer that stays alive for the duration of
        /// this call. clientData is handed back unchanged to every callback, which is how the
        /// visitors in Clang receive their GCHandle.
        /// </summary>
        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern uint clang_visitChildren(CXCursor parent, CursorVisitor visitor, void* clientData);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXString clang_getCursorDisplayName(CXCursor cursor);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXSourceLocation clang_getCursorLocation(CXCursor cursor);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXType clang_getCursorResultType(CXCursor cursor);

        /// <summary>
        /// Each out pointer receives one part of the location; libclang skips any pointer passed as
        /// null.
        /// </summary>
        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void clang_getFileLocation(CXSourceLocation location, IntPtr* file, uint* line, uint* column, uint* offset);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXString clang_getFileName(IntPtr file);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern uint clang_getNumDiagnostics(IntPtr unit);

        /// <summary>
        /// Diagnostics are fetched by index from 0 up to, but not including,
        /// clang_getNumDiagnostics, and each one is freed with clang_disposeDiagnostic.
        /// </summary>
        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr clang_getDiagnostic(IntPtr unit, uint index);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void clang_disposeDiagnostic(IntPtr diagnostic);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXDiagnosticSeverity clang_getDiagnosticSeverity(IntPtr diagnostic);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXString clang_getDiagnosticSpelling(IntPtr diagnostic);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXSourceLocation clang_getDiagnosticLocation(IntPtr diagnostic);

        /// <summary>
        /// Unwraps an elaborated type to the type it names.
        /// </summary>
        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXType clang_Type_getNamedType(CXType type);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXType clang_getPointeeType(CXType type);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXCursor clang_getTypeDeclaration(CXType type);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXType clang_getTypedefDeclUnderlyingType(CXCursor cursor);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CXType clang_getArrayElementType(CXType type);

        /// <summary>
        /// Returns -1 for a type that is not a constant-size array.
        /// </summary>
        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern long clang_getArraySize(CXType type);

        /// <summary>
        /// Non-zero when the cursor's declaration has no name.
        /// </summary>
        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern uint clang_Cursor_isAnonymous(CXCursor cursor);
    }
}
