/*
 * xUnit tests that write small C headers into a fresh temporary folder, parse them with a new
 * Clang, and check the resulting functions, types and diagnostics. WriteFiles creates the files
 * and ParseParameters parses one header, requires that no error was reported and returns the first
 * function's parameters. Because each test parses inside its own folder, the folder filter in
 * Parse keeps exactly the functions the test declared, apart from files placed elsewhere on
 * purpose.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PELTELOR.ElreVia.SharpedClang;
using Xunit;

namespace SharpedClang.Tests
{
    public class ClangTests
    {
        /// <summary>
        /// Writes each pair of relative path and text into a new folder and returns the folder.
        /// </summary>
        private static string WriteFiles(params string[] pathsAndTexts)
        {
            // Each call makes its own unique folder, so tests do not see each other's files.
            string dir = Directory.CreateTempSubdirectory("sharpedclang").FullName;
            // Arguments come in path-then-text pairs; an odd count makes the pathsAndTexts[i + 1]
            // index run past the end.
            for (int i = 0; i < pathsAndTexts.Length; i += 2)
            {
                string path = Path.Combine(dir, pathsAndTexts[i]);
                // Creates subfolders such as lib or app that a relative path names.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, pathsAndTexts[i + 1]);
            }
            return dir;
        }

        /// <summary>
        /// Parses one header that must give no error and returns its first function's parameters.
        /// </summary>
        private static IList<CVariableDeclaration> ParseParameters(string text)
        {
            Clang clang = new Clang();
            // Checking for errors first makes a parse failure show up as this assertion instead of
            // an index error on Functions[0].
            Assert.DoesNotContain(clang.Parse(Path.Combine(WriteFiles("types.h", text), "types.h")), d => d.IsError);
            return clang.Functions[0].Parameters;
        }

        [Fact]
        public void ListsFunctionsWithReturnAndParameterTypes()
        {
            // The header path is the full temp path, the same form GetFileLocation returns, so it
            // can be compared with ContainingFile below.
            string header = Path.Combine(WriteFiles("api.h",
                "typedef unsigned int count_t;\nint add(int a, int b);\nvoid greet(const char *name, count_t times);\n"), "api.h");
            Clang clang = new Clang();
            clang.Parse(header);

            // Functions keep the order in which they are declared in the file.
            Assert.Equal(new[] { "add", "greet" }, clang.Functions.Select(f => f.Function));
            CFunctionDeclaration add = clang.Functions[0];
            // DisplayName carries the parameter types, while Function holds only the bare name.
            Assert.Equal("add(int, int)", add.DisplayName);
            Assert.Equal(header, add.ContainingFile);
            Assert.False(add.ReturnsVoid);
            Assert.Equal("int", add.ReturnType.TypeName);
            Assert.Equal(new[] { "a", "b" }, add.Parameters.Select(p => p.Name));
            Assert.True(add.Parameters[0].TypeInfo.IsScalar);

            CFunctionDeclaration greet = clang.Functions[1];
            Assert.True(greet.ReturnsVoid);
            Assert.Equal(new[] { "name", "times" }, greet.Parameters.Select(p => p.Name));
            CTypeInfo name = greet.Parameters[0].TypeInfo;
            // const char * becomes a pointer whose pointee is the scalar char.
            Assert.True(name.IsPointer);
            Assert.True(name.TypeInfo.IsScalar);
            Assert.Equal("char", name.TypeInfo.TypeName);
            CTypeInfo times = greet.Parameters[1].TypeInfo;
            // The typedef keeps its own name and moves the underlying spelling to
            // OriginalTypeName.
            Assert.True(times.UseTypedefName);
            Assert.True(times.IsScalar);
            Assert.Equal("count_t", times.TypeName);
            Assert.Equal("unsigned int", times.OriginalTypeName);
        }

        [Fact]
        public void ReturnsErrorsAndWarningsWithTheirLocation()
        {
            string header = Path.Combine(WriteFiles("bad.h", "#warning careful\nint ok(void);\nint broken(int a,;\n"), "bad.h");
            IList<CDiagnostic> diagnostics = new Clang().Parse(header);

            // Exactly one warning is expected, the one raised by #warning.
            CDiagnostic warning = Assert.Single(diagnostics, d => d.IsWarning);
            Assert.Contains("careful", warning.Message);
            Assert.False(warning.IsError);
            // The parser may report more than one error, so only the first is checked.
            CDiagnostic error = diagnostics.First(d => d.IsError);
            Assert.Equal(header, error.File);
            Assert.Equal(3u, error.Line);
            Assert.Equal(18u, error.Column);
        }

        [Fact]
        public void PassesIncludePathsAndDefinesAndListsOnlyTheFilesOwnFunctions()
        {
            // main.h lives in app and finds dep.h only through the lib include path added below.
            string dir = WriteFiles("lib/dep.h", "int dep_func(int x);\n",
                "app/main.h", "#include \"dep.h\"\n#ifdef FEATURE\nint feature(void);\n#endif\n#if LEVEL == 2 && FEATURE == 1\nint leveled(void);\n#endif\n");
            Clang clang = new Clang();
            clang.IncludePaths.Add(Path.Combine(dir, "lib"));
            // An empty value becomes a bare -DFEATURE, which defines it as 1, so the FEATURE == 1
            // test in the header holds.
            clang.Defines["FEATURE"] = "";
            clang.Defines["LEVEL"] = "2";
            IList<CDiagnostic> diagnostics = clang.Parse(Path.Combine(dir, "app", "main.h"));

            Assert.DoesNotContain(diagnostics, d => d.IsError);
            // dep_func is declared in lib, outside the parsed file's app folder, so it is left
            // out.
            Assert.Equal(new[] { "feature", "leveled" }, clang.Functions.Select(f => f.Function));
        }

        [Fact]
        public void DescribesArrays()
        {
            IList<CVariableDeclaration> parameters = ParseParameters("struct person { char name[16]; };\nvoid f(struct person *who, int v[]);\n");
            // Pointer, then pointee struct person, then its first member, name.
            CTypeInfo name = parameters[0].TypeInfo.TypeInfo.RecordMembers[0].TypeInfo;
            Assert.True(name.IsArray);
            Assert.Equal(16, name.ArraySize);
            Assert.True(name.TypeInfo.IsScalar);
            Assert.Equal("char", name.TypeInfo.TypeName);
            Assert.True(parameters[1].TypeInfo.IsArray);
            // A parameter written as int v[] stays an array here, with size 0 as for every array
            // that is not constant.
            Assert.Equal(0, parameters[1].TypeInfo.ArraySize);
        }

        [Fact]
        public void DescribesStructsUnionsAndSelfReferences()
        {
            // point_t wraps an anonymous struct, node refers to itself directly and through
            // node_t, and shape holds two named anonymous structs around an unnamed union.
            IList<CVariableDeclaration> parameters = ParseParameters(
                "typedef struct { int x, y; } point_t;\ntypedef struct node node_t;\n" +
                "struct node { int value; struct node *next; node_t *prev; };\nunion number { int i; double d; };\n" +
                "struct shape { int sides; point_t *origin; struct node head; struct { int a; } first;\n" +
                "    union { int i; float f; }; struct { int b; } second; };\n" +
                "void f(struct shape s, union number n);\n");
            CTypeInfo shape = parameters[0].TypeInfo;
            Assert.True(shape.IsStruct);
            Assert.Equal("shape", shape.TypeName);
            Assert.Equal(new[] { "sides", "origin", "head", "first", "second" }, shape.RecordMembers.Select(m => m.Name));
            Assert.True(shape.RecordMembers[0].TypeInfo.IsScalar);

            // origin is a pointer to point_t; its pointee is the relabelled anonymous struct.
            CTypeInfo point = shape.RecordMembers[1].TypeInfo.TypeInfo;
            Assert.True(point.IsStruct);
            Assert.True(point.UseTypedefName);
            Assert.Equal("point_t", point.TypeName);
            Assert.Equal(new[] { "x", "y" }, point.RecordMembers.Select(m => m.Name));

            CTypeInfo node = shape.RecordMembers[2].TypeInfo;
            Assert.Equal("node", node.TypeName);
            // Both back references resolve to the object already being built; prev passes through
            // the node_t typedef, which leaves that shared object's name as "node".
            Assert.Same(node, node.RecordMembers[1].TypeInfo.TypeInfo);
            Assert.Same(node, node.RecordMembers[2].TypeInfo.TypeInfo);

            CTypeInfo first = shape.RecordMembers[3].TypeInfo;
            CTypeInfo second = shape.RecordMembers[4].TypeInfo;
            Assert.True(first.IsAnon && second.IsAnon);
            // Three fields come before first, so it is numbered 3; by the time second is built the
            // count has grown, giving it another name.
            Assert.Equal("anon_3", first.TypeName);
            Assert.NotEqual(first.TypeName, second.TypeName);
            Assert.Equal("a", first.RecordMembers[0].Name);

            CTypeInfo number = parameters[1].TypeInfo;
            Assert.True(number.IsUnion && number.IsRecord);
            Assert.False(number.IsStruct);
            Assert.Equal(new[] { "i", "d" }, number.RecordMembers.Select(m => m.Name));
        }

        [Fact]
        public void DescribesEnumConstantsInOrder()
        {
            // RED takes the implicit 0, and BLUE's -1 is read back as a signed constant.
            CTypeInfo color = ParseParameters("enum color { RED, GREEN = 5, BLUE = -1 };\nvoid paint(enum color c);\n")[0].TypeInfo;
            Assert.True(color.IsEnum);
            Assert.Equal("color", color.TypeName);
            Assert.Equal(new[] { "RED", "GREEN", "BLUE" }, color.EnumMembers.Select(m => m.Name));
            Assert.Equal(new long[] { 0, 5, -1 }, color.EnumMembers.Select(m => m.SignedConstant));
        }
    }
}
