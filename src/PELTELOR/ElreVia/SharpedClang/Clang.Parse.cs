/*
 * Parses one C file through libclang and turns its function declarations into CFunctionDeclaration
 * objects with a recursively built CTypeInfo tree for every return and parameter type. Parse turns
 * IncludePaths and Defines into compiler arguments, records the parsed file's folder in
 * _fileBasePath, and walks the unit's top-level cursors with translationUnitVisitor, which uses
 * that folder to keep only functions declared beneath it. Types are built by CreateTypeInfo, which
 * hands records and enums to CreateRecordOrEnumTypeInfo; those two share _typeRecursionLock, so a
 * record that refers back to itself gets the object already under construction. Diagnostics are
 * read after the visit and before the unit is disposed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace PELTELOR.ElreVia.SharpedClang
{
    public partial class Clang
    {
        /// <summary>
        /// The live list that Parse appends to; Parse itself never clears it, so a second Parse
        /// call adds to the first one's functions.
        /// </summary>
        public IList<CFunctionDeclaration> Functions
        {
            get { return _functions; }
        }

        /// <summary>
        /// Parses one C file with IncludePaths and Defines, adds the functions declared under its
        /// folder to Functions and returns the parser's diagnostics.
        /// </summary>
        public unsafe IList<CDiagnostic> Parse(string fileName)
        {
            List<CDiagnostic> diagnostics = new List<CDiagnostic>();
            List<string> args = new List<string>();
            foreach (string includePath in _includes)
            {
                args.Add("-I" + includePath);
            }
            foreach (KeyValuePair<string, string> define in _defines)
            {
                // An empty value gives a bare -DNAME, which clang defines as 1; the tests rely on
                // FEATURE == 1 for this.
                args.Add(string.IsNullOrEmpty(define.Value) ? "-D" + define.Key : "-D" + define.Key + "=" + define.Value);
            }
            // E.g. /tmp/x/app/main.h gives /tmp/x/app; it must be set before the visit below,
            // which filters on it.
            _fileBasePath = Path.GetDirectoryName(Path.GetFullPath(fileName));

            IntPtr index = LibClang.clang_createIndex(0, 0);
            // No unsaved in-memory files and no parse options are passed.
            IntPtr unit = LibClang.clang_parseTranslationUnit(index, fileName, args.ToArray(), args.Count, null, 0, 0);
            // The visitor returns Continue, so only top-level declarations are seen, not the
            // bodies of structs or functions.
            LibClang.clang_visitChildren(LibClang.clang_getTranslationUnitCursor(unit), translationUnitVisitor, null);

            // Diagnostics belong to the unit, so they are copied out here, before the unit is
            // disposed further down.
            uint numDiagnostics = LibClang.clang_getNumDiagnostics(unit);
            for (uint i = 0; i < numDiagnostics; i++)
            {
                IntPtr diagnostic = LibClang.clang_getDiagnostic(unit, i);
                uint line, column;
                // The file is null where the location has no file.
                string file = GetFileLocation(LibClang.clang_getDiagnosticLocation(diagnostic), out line, out column);
                string message = GetString(LibClang.clang_getDiagnosticSpelling(diagnostic));
                diagnostics.Add(new CDiagnostic(message, file, line, column, LibClang.clang_getDiagnosticSeverity(diagnostic)));
                // Each diagnostic is released once its text and location have been copied into
                // CDiagnostic.
                LibClang.clang_disposeDiagnostic(diagnostic);
            }

            // The unit is disposed before the index it was created from.
            LibClang.clang_disposeTranslationUnit(unit);
            LibClang.clang_disposeIndex(index);
            return diagnostics;
        }

        /*
         * Callback Visitor for the declarations of the translation unit.
         */
        private unsafe CXChildVisitResult translationUnitVisitor(CXCursor cursor, CXCursor parent, void* client_data)
        {
            // Every cursor kind other than a function declaration is skipped.
            if (LibClang.clang_getCursorKind(cursor) == CXCursorKind.CXCursor_FunctionDecl)
            {
                uint line, column;
                // A full path is needed so the prefix test below compares like with like; the
                // separator appended there keeps a sibling folder such as .../app2 from matching
                // .../app.
                string file = GetFileLocation(LibClang.clang_getCursorLocation(cursor), out line, out column);
                // Functions of files outside the parsed file's folder, such as dependencies and
                // system headers, are left out.
                if ((file != null) && file.StartsWith(_fileBasePath + Path.DirectorySeparatorChar))
                {
                    CFunctionDeclaration function = new CFunctionDeclaration();
                    function.Function = GetString(LibClang.clang_getCursorSpelling(cursor));
                    function.DisplayName = GetString(LibClang.clang_getCursorDisplayName(cursor));
                    function.ContainingFile = file;
                    // A return type is not inside a record, so no owning record is passed and an
                    // anonymous record here is numbered 0.
                    function.ReturnType = CreateTypeInfo(LibClang.clang_getCursorResultType(cursor), null /* recType */);

                    // The Parameters list travels to funcDeclVisitor through client_data; the
                    // handle can be freed right after, because clang_visitChildren calls the
                    // visitor before it returns.
                    GCHandle h = GCHandle.Alloc(function.Parameters);
                    LibClang.clang_visitChildren(cursor, funcDeclVisitor, (void*)GCHandle.ToIntPtr(h));
                    h.Free();

                    _functions.Add(function);
                }
            }
            /* Continue visiting siblings. */
            return CXChildVisitResult.CXChildVisit_Continue;
        }

        /// <summary>
        /// Returns the full path of the location's file, or null where it has none.
        /// </summary>
        private unsafe string GetFileLocation(CXSourceLocation location, out uint line, out uint column)
        {
            IntPtr file;
            uint fileLine, fileColumn;
            // The offset is not requested, hence the null last argument.
            LibClang.clang_getFileLocation(location, &file, &fileLine, &fileColumn, null);
            line = fileLine;
            column = fileColumn;
            if (file == IntPtr.Zero)
            {
                return null;
            }
            // A full path, so it lines up with _fileBasePath and equals the full header path the
            // tests compare with ContainingFile.
            return Path.GetFullPath(GetString(LibClang.clang_getFileName(file)));
        }

        private unsafe CTypeInfo CreateTypeInfo(CXType type, CTypeInfo recType)
        {
            CTypeInfo typeInfo = new CTypeInfo();
            // CXType is opaque here; its kind is the first int of the native struct.
            CXTypeKind kind = *(CXTypeKind*)&type;
            switch (kind)
            {
                case CXTypeKind.CXType_Elaborated:
                    /* Unwrap written names such as 'struct x' or a typedef name. */
                    return CreateTypeInfo(LibClang.clang_Type_getNamedType(type), recType);
                case CXTypeKind.CXType_Void:
                    typeInfo.IsVoid = true;
                    break;
                case CXTypeKind.CXType_Pointer:
                    typeInfo.IsPointer = true;
                    // recType is passed down unchanged, so an anonymous record behind a pointer is
                    // still numbered within its owning record.
                    typeInfo.TypeInfo = CreateTypeInfo(LibClang.clang_getPointeeType(type), recType);
                    break;
                case CXTypeKind.CXType_Typedef:
                    // The typedef is resolved through its declaration's underlying type, e.g.
                    // count_t resolves to unsigned int, a scalar.
                    CXType underlyingType = LibClang.clang_getTypedefDeclUnderlyingType(LibClang.clang_getTypeDeclaration(type));
                    typeInfo = CreateTypeInfo(underlyingType, recType);
                    /* A record that is being built is shared, so it keeps its own name. */
                    if (_typeRecursionLock.ContainsValue(typeInfo))
                    {
                        break;
                    }
                    // The object just built is relabelled in place: for count_t, OriginalTypeName
                    // becomes "unsigned int" and TypeName "count_t"; for point_t over an anonymous
                    // struct, the generated name moves to OriginalTypeName.
                    typeInfo.OriginalTypeName = typeInfo.TypeName;
                    typeInfo.TypeName = GetTypeSpelling(type);
                    typeInfo.UseTypedefName = true;
                    break;
                case CXTypeKind.CXType_ConstantArray:
                case CXTypeKind.CXType_IncompleteArray:
                case CXTypeKind.CXType_VariableArray:
                    typeInfo.IsArray = true;
                    /* Only a constant array has a size; the others keep 0. */
                    if (kind == CXTypeKind.CXType_ConstantArray)
                    {
                        // E.g. char name[16] gives 16.
                        typeInfo.ArraySize = LibClang.clang_getArraySize(type);
                    }
                    typeInfo.TypeInfo = CreateTypeInfo(LibClang.clang_getArrayElementType(type), recType);
                    break;
                case CXTypeKind.CXType_Record:
                case CXTypeKind.CXType_Enum:
                    typeInfo = CreateRecordOrEnumTypeInfo(type, recType);
                    break;
                default:
                    // Any kind not listed above, such as int or double, becomes a scalar named by
                    // its spelling.
                    typeInfo.IsScalar = true;
                    typeInfo.TypeName = GetTypeSpelling(type);
                    break;
            }
            return typeInfo;
        }

        /// <summary>
        /// Fills a record's members or an enum's constants from its declaration. A record that is
        /// being built stands in _typeRecursionLock, so a reference back to it gets the same object.
        /// </summary>
        private unsafe CTypeInfo CreateRecordOrEnumTypeInfo(CXType type, CTypeInfo recType)
        {
            // The stripped spelling is both the type's name and its key in _typeRecursionLock.
            string typeName = StripTypeQualifier(GetTypeSpelling(type));
            CTypeInfo typeInfo;
            // A hit means this record is being built further up the stack, e.g. struct node's next
            // field pointing to struct node, which then gets that same object.
            if (_typeRecursionLock.TryGetValue(typeName, out typeInfo))
            {
                return typeInfo;
            }
            typeInfo = new CTypeInfo();
            typeInfo.TypeName = typeName;
            CXCursor declaration = LibClang.clang_getTypeDeclaration(type);
            CXCursorKind declarationKind = LibClang.clang_getCursorKind(declaration);
            typeInfo.IsStruct = (declarationKind == CXCursorKind.CXCursor_StructDecl);
            typeInfo.IsUnion = (declarationKind == CXCursorKind.CXCursor_UnionDecl);
            // Any declaration that is neither a struct nor a union is taken as an enum.
            typeInfo.IsEnum = (typeInfo.IsRecord == false);
            typeInfo.IsAnon = (LibClang.clang_Cursor_isAnonymous(declaration) != 0);
            // The number is how many fields the owning record already holds: in shape, the
            // anonymous struct after sides, origin and head gets 3, so "anon_3".
            if (typeInfo.IsAnon)
            {
                /* Named after its place among the owning record's fields, e.g. "anon_0". */
                typeInfo.TypeName = string.Format(_anonRecordNameFmt, _anonRecordNameExt,
                                                  (recType == null) ? 0 : recType.RecordMembers.Count);
            }

            // The handle passes this typeInfo to recordVisitor or enumVisitor as client_data and
            // is freed once the visit has returned.
            GCHandle h = GCHandle.Alloc(typeInfo);
            if (typeInfo.IsRecord)
            {
                // Only records are locked, since an enum cannot refer to itself; each enum use
                // builds a new object.
                _typeRecursionLock.Add(typeName, typeInfo);
                LibClang.clang_visitChildren(declaration, recordVisitor, (void*)GCHandle.ToIntPtr(h));
                // Removed after the visit, so a later use of the same record outside this build
                // gets a fresh object.
                _typeRecursionLock.Remove(typeName);
            }
            else
            {
                LibClang.clang_visitChildren(declaration, enumVisitor, (void*)GCHandle.ToIntPtr(h));
            }
            h.Free();
            return typeInfo;
        }
    }
}
