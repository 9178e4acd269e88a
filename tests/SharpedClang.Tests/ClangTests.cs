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
            string dir = Directory.CreateTempSubdirectory("sharpedclang").FullName;
            for (int i = 0; i < pathsAndTexts.Length; i += 2)
            {
                string path = Path.Combine(dir, pathsAndTexts[i]);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, pathsAndTexts[i + 1]);
            }
            return dir;
        }

        [Fact]
        public void ListsFunctionsWithReturnAndParameterTypes()
        {
            string header = Path.Combine(WriteFiles("api.h",
                "typedef unsigned int count_t;\nint add(int a, int b);\nvoid greet(const char *name, count_t times);\n"), "api.h");
            Clang clang = new Clang();
            clang.Parse(header);

            Assert.Equal(new[] { "add", "greet" }, clang.Functions.Select(f => f.Function));
            CFunctionDeclaration add = clang.Functions[0];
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
            Assert.True(name.IsPointer);
            Assert.True(name.TypeInfo.IsScalar);
            Assert.Equal("char", name.TypeInfo.TypeName);
            CTypeInfo times = greet.Parameters[1].TypeInfo;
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

            CDiagnostic warning = Assert.Single(diagnostics, d => d.IsWarning);
            Assert.Contains("careful", warning.Message);
            Assert.False(warning.IsError);
            CDiagnostic error = diagnostics.First(d => d.IsError);
            Assert.Equal(header, error.File);
            Assert.Equal(3u, error.Line);
            Assert.Equal(18u, error.Column);
        }

        [Fact]
        public void PassesIncludePathsAndDefinesAndListsOnlyTheFilesOwnFunctions()
        {
            string dir = WriteFiles("lib/dep.h", "int dep_func(int x);\n",
                "app/main.h", "#include \"dep.h\"\n#ifdef FEATURE\nint feature(void);\n#endif\n#if LEVEL == 2\nint leveled(void);\n#endif\n");
            Clang clang = new Clang();
            clang.IncludePaths.Add(Path.Combine(dir, "lib"));
            clang.Defines["FEATURE"] = "";
            clang.Defines["LEVEL"] = "2";
            IList<CDiagnostic> diagnostics = clang.Parse(Path.Combine(dir, "app", "main.h"));

            Assert.DoesNotContain(diagnostics, d => d.IsError);
            Assert.Equal(new[] { "feature", "leveled" }, clang.Functions.Select(f => f.Function));
        }
    }
}
