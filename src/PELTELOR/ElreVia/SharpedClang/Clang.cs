/*
 * Holds the data model that Clang fills from parsed C code: variable, function and diagnostic
 * records. It also holds the parts of Clang that walk libclang cursors. Each visitor is called
 * back by libclang through clang_visitChildren. It recovers a managed target from a GCHandle
 * passed as client_data and appends to that target: function parameters go to a list, and struct
 * or union fields and enum constants go to a CTypeInfo. Strings read from libclang here pass
 * through GetString, which copies and then disposes them. Type spellings can also lose one leading
 * const, volatile, struct, union or enum word.
 */
using System;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.SharpedClang
{
    /// <summary>
    /// Name and type of one parameter or record field; both start null.
    /// </summary>
    public class CVariableDeclaration
    {
        private CTypeInfo _type;
        private string _name;

        public CVariableDeclaration()
        {
        }

        public CTypeInfo TypeInfo
        {
            get { return _type; }
            set { _type = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
    }

    /// <summary>
    /// The numbers are written out because clang_getDiagnosticSeverity is marshaled straight into
    /// this enum, so they must match libclang's values.
    /// </summary>
    public enum CXDiagnosticSeverity
    {
        CXDiagnostic_Ignored = 0,
        CXDiagnostic_Note    = 1,
        CXDiagnostic_Warning = 2,
        CXDiagnostic_Error   = 3,
        CXDiagnostic_Fatal   = 4
    }

    public class CDiagnostic
    {
        private string _message;
        private string _filePath;
        private uint _line;
        private uint _column;
        private CXDiagnosticSeverity _severity;


        public CDiagnostic(string msg, string file, uint line, uint column, CXDiagnosticSeverity severity)
        {
            _message = msg;
            _line = line;
            _column = column;
            _severity = severity;
            _filePath = file;
        }

        /// <summary>
        /// Severity has no setter, so an instance built this way keeps 0 (Ignored) and reports
        /// neither IsWarning nor IsError.
        /// </summary>
        public CDiagnostic()
        {
        }

        public bool IsWarning
        {
            get
            {
                return (_severity == CXDiagnosticSeverity.CXDiagnostic_Warning);
            }
        }

        /// <summary>
        /// Fatal counts as an error; Note and Ignored count as neither warning nor error.
        /// </summary>
        public bool IsError
        {
            get
            {
                return ((_severity == CXDiagnosticSeverity.CXDiagnostic_Error) ||
                        (_severity == CXDiagnosticSeverity.CXDiagnostic_Fatal));
            }
        }

        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }
        public string File
        {
            get { return _filePath; }
            set { _filePath = value; }
        }
        public uint Line
        {
            get { return _line; }
            set { _line = value; }
        }
        public uint Column
        {
            get { return _column; }
            set { _column = value; }
        }
    }

    public class CFunctionDeclaration
    {
        private CTypeInfo _retType;
        private string _function;
        private string _displayName;
        private string _file;
        private List<CVariableDeclaration> _params;

        /// <summary>
        /// The parameter list exists from construction, so Parameters is never null.
        /// </summary>
        public CFunctionDeclaration()
        {
            _params = new List<CVariableDeclaration>();
        }

        /// <summary>
        /// False when ReturnType is null, so a missing return type never reads as void.
        /// </summary>
        public bool ReturnsVoid
        {
            get
            {
                return (_retType != null) && _retType.IsVoid;
            }
        }

        public CTypeInfo ReturnType
        {
            get { return _retType; }
            set { _retType = value; }
        }

        public string Function
        {
            get { return _function; }
            set { _function = value; }
        }

        public string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; }
        }

        public string ContainingFile
        {
            get { return _file; }
            set { _file = value; }
        }

        /// <summary>
        /// No setter; parameters are added to the list this returns.
        /// </summary>
        public IList<CVariableDeclaration> Parameters
        {
            get { return _params; }
        }
    }

    public partial class Clang
    {
        private IList<string> _includes;
        private IDictionary<string, string> _defines;
        private List<CFunctionDeclaration> _functions;
        private string _fileBasePath;
        private Dictionary<string, CTypeInfo> _typeRecursionLock;
        /// <summary>
        /// _anonRecordNameExt starts as "anon" and _anonRecordNameFmt as a composite format with
        /// two slots separated by an underscore.
        /// </summary>
        private string _anonRecordNameExt;
        private string _anonRecordNameFmt;

        /// <summary>
        /// Starts with empty include, define and function collections and no base path, so
        /// IncludePaths and Defines return empty collections rather than null until replaced.
        /// </summary>
        public Clang()
        {
            _functions = new List<CFunctionDeclaration>();
            _fileBasePath = null;
            _anonRecordNameExt = "anon";
            _anonRecordNameFmt = "{0}_{1}";
            _includes = new List<string>();
            _defines = new Dictionary<string, string>();
            _typeRecursionLock = new Dictionary<string, CTypeInfo>();
        }

        /// <summary>
        /// The setter replaces the list outright; assigning null leaves the property null.
        /// </summary>
        public IList<string> IncludePaths
        {
            get { return _includes; }
            set { _includes = value; }
        }

        public IDictionary<string, string> Defines
        {
            get { return _defines; }
            set { _defines = value; }
        }

        /*
         * Callback Visitor for function parameters.
         */
        private unsafe CXChildVisitResult funcDeclVisitor(CXCursor cursor, CXCursor parent, void* client_data)
        {
            // client_data must be a GCHandle.ToIntPtr value whose target is a List of
            // CVariableDeclaration, or the cast below throws. A ParmDecl cursor adds one parameter
            // and returns Continue, so its own children are skipped. Any other cursor returns
            // Recurse, so parameters nested under other nodes are still reached.
            if (LibClang.clang_getCursorKind(cursor) == CXCursorKind.CXCursor_ParmDecl)
            {
                CVariableDeclaration funcParam = new CVariableDeclaration();
                CXType cursorType = LibClang.clang_getCursorType(cursor);
                IntPtr ptr = new IntPtr(client_data);
                // FromIntPtr does not free the handle, so it stays usable for later callbacks in
                // the same walk.
                System.Runtime.InteropServices.GCHandle h = System.Runtime.InteropServices.GCHandle.FromIntPtr(ptr);
                List<CVariableDeclaration> parameters = (List<CVariableDeclaration>)h.Target;
                funcParam.Name = GetString(LibClang.clang_getCursorSpelling(cursor));
                // No enclosing record is passed for a parameter, unlike for record fields.
                funcParam.TypeInfo = CreateTypeInfo(cursorType, null /* recType */);

                parameters.Add(funcParam);

                /* Continue visiting siblings. */
                return CXChildVisitResult.CXChildVisit_Continue;
            }
            /* Recurse into the children of this node. */
            return CXChildVisitResult.CXChildVisit_Recurse;
        }

        /// <summary>
        /// Collects struct or union fields into the CTypeInfo behind the GCHandle in client_data.
        /// Every cursor returns Continue, so only direct children of the visited record are seen.
        /// Fields of a nested record are not added here, and a non-field child is passed over.
        /// </summary>
        private unsafe CXChildVisitResult recordVisitor(CXCursor cursor, CXCursor parent, void* client_data)
        {
            CXCursorKind parentKind = LibClang.clang_getCursorKind(parent);
            if (LibClang.clang_getCursorKind(cursor) == CXCursorKind.CXCursor_FieldDecl)
            {
                CVariableDeclaration recMember = new CVariableDeclaration();
                IntPtr ptr = new IntPtr(client_data);
                System.Runtime.InteropServices.GCHandle h = System.Runtime.InteropServices.GCHandle.FromIntPtr(ptr);
                CTypeInfo recTypeInfo = (CTypeInfo)h.Target;
                recMember.Name = GetString(LibClang.clang_getCursorSpelling(cursor));

                CXType cursorType = LibClang.clang_getCursorType(cursor);
                // The enclosing record's CTypeInfo is passed along with the field type.
                recMember.TypeInfo = CreateTypeInfo(cursorType, recTypeInfo);

                // Fields are appended in visiting order, so walking the same record twice adds
                // them twice.
                recTypeInfo.RecordMembers.Add(recMember);
            }

            /* Continue to visit siblings of record members. */
            return CXChildVisitResult.CXChildVisit_Continue;
        }

        /// <summary>
        /// Works like funcDeclVisitor but targets a CTypeInfo: each EnumConstantDecl becomes one
        /// member and its siblings continue, while other cursors are recursed into.
        /// </summary>
        private unsafe CXChildVisitResult enumVisitor(CXCursor cursor, CXCursor parent, void* client_data)
        {
            if (LibClang.clang_getCursorKind(cursor) == CXCursorKind.CXCursor_EnumConstantDecl)
            {
                CEnumMember enumMember = new CEnumMember();
                IntPtr ptr = new IntPtr(client_data);
                System.Runtime.InteropServices.GCHandle h = System.Runtime.InteropServices.GCHandle.FromIntPtr(ptr);
                CTypeInfo enumTypeInfo = (CTypeInfo)h.Target;
                enumMember.Name = GetString(LibClang.clang_getCursorSpelling(cursor));
                enumMember.SignedConstant = LibClang.clang_getEnumConstantDeclValue(cursor);
                enumMember.UnsignedConstant = LibClang.clang_getEnumConstantDeclUnsignedValue(cursor);

                enumTypeInfo.EnumMembers.Add(enumMember);

                /* Continue visiting siblings. */
                return CXChildVisitResult.CXChildVisit_Continue;
            }
            /* Recurse into the children of this node. */
            return CXChildVisitResult.CXChildVisit_Recurse;
        }

        /// <summary>
        /// Strips at most one leading qualifier, so "const volatile int" becomes "volatile int".
        /// </summary>
        private unsafe string GetTypeSpelling(CXType type)
        {
            string typeSpelling = GetString(LibClang.clang_getTypeSpelling(type));
            /* Remove volatile or const qualifier. */
            if (typeSpelling.StartsWith("volatile ") ||
                typeSpelling.StartsWith("const "))
            {
                // For "const int" the first space is at index 5, so spaceIdx is 6 and the result
                // is "int".
                int spaceIdx = typeSpelling.IndexOf(' ') + 1;
                // If the spelling is exactly "const ", spaceIdx equals its length and the text
                // comes back unchanged rather than empty.
                if (spaceIdx < typeSpelling.Length)
                {
                    typeSpelling = typeSpelling.Substring(spaceIdx);
                }
            }
            return typeSpelling;
        }

        private unsafe string GetTypeKindSpelling(CXTypeKind typeKind)
        {
            return GetString(LibClang.clang_getTypeKindSpelling(typeKind));
        }

        /// <summary>
        /// Copies a CXString that libclang handed over into a managed string and disposes it.
        /// </summary>
        private unsafe string GetString(CXString str)
        {
            // The copy must happen before clang_disposeString, because the pointer from
            // clang_getCString belongs to the CXString. Pass each CXString here only once, since
            // it is disposed on the way out.
            string text = new string(LibClang.clang_getCString(str));
            LibClang.clang_disposeString(str);
            return text;
        }

        /// <summary>
        /// Drops one leading struct, union or enum keyword, so "struct point" yields "point". Names
        /// without such a prefix, or exactly "enum ", come back unchanged.
        /// </summary>
        private string StripTypeQualifier(string stTypeName)
        {
            /* Remove 'struct ', 'union ' or 'enum ' prefix. */
            if (stTypeName.StartsWith("struct ") ||
                stTypeName.StartsWith("union ") ||
                stTypeName.StartsWith("enum "))
            {
                int spaceIdx = stTypeName.IndexOf(' ') + 1;
                if (spaceIdx < stTypeName.Length)
                {
                    stTypeName = stTypeName.Substring(spaceIdx);
                }
            }
            return stTypeName;
        }
    }
}
