/*
 * Runs the preprocessor end to end through Application.Main. Each test gets a fresh temp folder
 * with a lib subfolder for includes, and Dispose deletes that folder afterwards. Run swaps
 * Console.Error for a StringWriter, so the tests can check both the printed message and the exit
 * code: 0 on success, 1 on failure.
 */
using System;
using System.IO;
using Xunit;

namespace solroVo.ScriptSharp.Tests {
    public sealed class ScriptPreprocessorTests : IDisposable {

        private string _directory;

        public ScriptPreprocessorTests() {
            _directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(_directory, "lib"));
        }

        public void Dispose() {
            Directory.Delete(_directory, true);
        }

        private string Write(string name, string text) {
            string path = Path.Combine(_directory, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Console.Error is restored in finally, so a throwing Main does not leave the writer
        /// installed; the captured message is read there too.
        /// </summary>
        private int Run(out string message, params string[] args) {
            TextWriter error = Console.Error;
            StringWriter writer = new StringWriter();
            Console.SetError(writer);
            try {
                return Application.Main(args);
            }
            finally {
                Console.SetError(error);
                message = writer.ToString();
            }
        }

        [Fact]
        public void PreprocessesIncludesAndTakenBranches() {
            Write("lib/b.js", "#if DEBUG\nfunction b() {}\n#endif\n");
            // The include path is relative to in.js, and the #if DEBUG inside b.js is evaluated
            // with the same symbols as in.js.
            string input = Write("in.js", "var a;\n#include \"lib/b.js\"\n#if DEBUG\n#if TRACE\ntrace();\n#else\ndebug();\n#endif\n#else\nrelease();\n#endif\nend();\n");
            string output = Path.Combine(_directory, "out.js");
            string message;

            Assert.Equal(0, Run(out message, "/d:DEBUG", "/out:" + output, input));
            Assert.Equal(new string[] { "var a;", "function b() {}", "debug();", "end();" }, File.ReadAllLines(output));

            // The same output file is overwritten. Without DEBUG, b.js adds nothing and the outer
            // #else branch is kept.
            Assert.Equal(0, Run(out message, "/out:" + output, input));
            Assert.Equal(new string[] { "var a;", "release();", "end();" }, File.ReadAllLines(output));
        }

        [Theory]
        [InlineData("#include \"missing.js\"\n", "in.js(1): The include file 'missing.js' was not found.")]
        [InlineData("a();\n#endif\n", "in.js(2): #endif without a matching #if.")]
        [InlineData("#else\n", "in.js(1): #else without a matching #if.")]
        [InlineData("#if DEBUG\na();\n", "in.js: #if without a matching #endif.")]
        public void ReportsPreprocessingErrors(string script, string expected) {
            string input = Write("in.js", script);
            string output = Path.Combine(_directory, "out.js");
            string message;

            Assert.Equal(1, Run(out message, "/out:" + output, input));
            Assert.Contains(expected, message);
            // Every one of these errors is thrown before the output is written, so no file
            // appears.
            Assert.False(File.Exists(output));
        }

        [Fact]
        public void ReportsMissingInputFile() {
            string message;
            // The input check fails before anything is written, so the relative out.js is never
            // created.
            Assert.Equal(1, Run(out message, "/out:out.js", Path.Combine(_directory, "none.js")));
            Assert.Contains("none.js' was not found.", message);
        }

        [Theory]
        [InlineData("in.js")]
        [InlineData("/out:out.js a.js b.js")]
        public void ShowsUsageForBadArguments(string args) {
            string message;
            // The arguments are split on spaces. The first case lacks /out:, and the second names
            // two input files.
            Assert.Equal(1, Run(out message, args.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)));
            Assert.StartsWith("Usage:", message);
        }
    }
}
