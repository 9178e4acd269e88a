/*
 * Prints a readable summary of a C header: each function with its return and parameter types, then
 * every struct, union and enum met along the way with its members, then the parser's diagnostics.
 * Command-line options become Clang settings before the single Parse call. The shared _types and
 * _typeNames are filled as a side effect of Describe, so the type listing depends on everything
 * printed before it.
 */
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.SharpedClang;

namespace ListFunctions
{
    /// <summary>
    /// Lists the functions of a C header with their types, each record and enum once, then the
    /// parser's diagnostics. Usage: ListFunctions header.h [-I&lt;dir&gt;] [-D&lt;name&gt;[=value]]
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Records and enums in the order Describe first met them; the type loop in Main walks this
        /// list.
        /// </summary>
        private static List<CTypeInfo> _types = new List<CTypeInfo>();
        /// <summary>
        /// The labels Describe builds, such as "struct node", so each kind-and-name pair is queued
        /// only once, as whichever object was described first.
        /// </summary>
        private static HashSet<string> _typeNames = new HashSet<string>();

        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: ListFunctions header.h [-I<dir>] [-D<name>[=value]]");
                return 2;
            }
            Clang clang = new Clang();
            // Starts at 1 because args[0] is the header; arguments that begin with neither -I nor
            // -D are ignored.
            for (int i = 1; i < args.Length; i++)
            {
                if (args[i].StartsWith("-I"))
                {
                    clang.IncludePaths.Add(args[i].Substring(2));
                }
                else if (args[i].StartsWith("-D"))
                {
                    // Splits at the first '=' only: "-DLEVEL=2" gives ["LEVEL","2"], "-DFEATURE"
                    // gives ["FEATURE"] and so an empty value, which Parse passes on as a bare -D.
                    string[] define = args[i].Substring(2).Split('=', 2);
                    clang.Defines[define[0]] = (define.Length > 1) ? define[1] : "";
                }
            }

            IList<CDiagnostic> diagnostics = clang.Parse(args[0]);
            foreach (CFunctionDeclaration function in clang.Functions)
            {
                Console.WriteLine(function.DisplayName + " returns " + Describe(function.ReturnType) + "  [" + function.ContainingFile + "]");
                foreach (CVariableDeclaration param in function.Parameters)
                {
                    Console.WriteLine("    " + param.Name + ": " + Describe(param.TypeInfo));
                }
            }
            /* The list grows while members are described; each record and enum is listed once. */
            for (int i = 0; i < _types.Count; i++)
            {
                // Describe on a type already in the list only returns its label, because that
                // label is already in _typeNames.
                Console.WriteLine(Describe(_types[i]) + ":");
                foreach (CVariableDeclaration member in _types[i].RecordMembers)
                {
                    // Describing a member can append further records, which this loop then
                    // reaches.
                    Console.WriteLine("    " + member.Name + ": " + Describe(member.TypeInfo));
                }
                foreach (CEnumMember constant in _types[i].EnumMembers)
                {
                    Console.WriteLine("    " + constant.Name + " = " + constant.SignedConstant);
                }
            }
            foreach (CDiagnostic diagnostic in diagnostics)
            {
                // Any diagnostic that is neither error nor warning is printed as a note.
                string severity = diagnostic.IsError ? "error" : (diagnostic.IsWarning ? "warning" : "note");
                Console.WriteLine(diagnostic.File + ":" + diagnostic.Line + ":" + diagnostic.Column + ": " + severity + ": " + diagnostic.Message);
            }
            return 0;
        }

        private static string Describe(CTypeInfo type)
        {
            // For a typedef the underlying spelling is used inside the text, and the typedef's own
            // name is added at the end.
            string name = type.UseTypedefName ? type.OriginalTypeName : type.TypeName;
            string text = name;
            if (type.IsVoid)
            {
                text = "void";
            }
            else if (type.IsPointer)
            {
                // Recurses on the pointee, so "const char *" reads like "pointer to char".
                text = "pointer to " + Describe(type.TypeInfo);
            }
            else if (type.IsArray)
            {
                text = "array[" + type.ArraySize + "] of " + Describe(type.TypeInfo);
            }
            else if (type.IsRecord || type.IsEnum)
            {
                // The label doubles as the dedup key; an anonymous record carries its generated
                // name here.
                text = (type.IsEnum ? "enum " : (type.IsUnion ? "union " : "struct ")) + name;
                if (_typeNames.Add(text))
                {
                    _types.Add(type);
                }
            }
            // A typedef wraps the text, e.g. count_t over unsigned int gives "count_t (unsigned
            // int)".
            return type.UseTypedefName ? type.TypeName + " (" + text + ")" : text;
        }
    }
}
