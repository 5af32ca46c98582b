/*
 * Expands one script file into one output file. Execute reads the command line. Preprocess then
 * walks the input line by line, dropping lines in #if/#else branches whose symbol was not given
 * with /d:, and replacing each active #include line by the named file, preprocessed recursively
 * into the same builder. The text is written to disk only after preprocessing has finished, so a
 * preprocessing error leaves no output file. On a bad command line or an error, Execute prints a
 * message and returns false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;


namespace solroVo.ScriptSharp {
    public sealed class ScriptPreprocessorApplication {

        private string[] _args;
        /// <summary>
        /// Symbols from the /d: arguments; #if tests them with List.Contains, so matching is
        /// case-sensitive.
        /// </summary>
        private List<string> _symbols;

        public ScriptPreprocessorApplication(string[] args) {
            _args = args;
            _symbols = new List<string>();
        }

        public bool Execute() {
            string inputFile = null;
            string outputFile = null;

            foreach (string arg in _args) {
                // An argument that is exactly "/d:" or "/out:" fails the length check and is taken
                // as the input file instead.
                if (arg.StartsWith("/d:", StringComparison.OrdinalIgnoreCase) && arg.Length > 3) {
                    _symbols.Add(arg.Substring(3));
                }
                else if (arg.StartsWith("/out:", StringComparison.OrdinalIgnoreCase) && arg.Length > 5) {
                    outputFile = arg.Substring(5);
                }
                else if (inputFile != null) {
                    return ShowUsage();
                }
                else {
                    inputFile = arg;
                }
            }
            if ((inputFile == null) || (outputFile == null)) {
                return ShowUsage();
            }

            try {
                if (File.Exists(inputFile) == false) {
                    throw new InvalidOperationException("The input file '" + inputFile + "' was not found.");
                }

                StringBuilder output = new StringBuilder();
                // The full path gives each #include an absolute directory to resolve against.
                Preprocess(Path.GetFullPath(inputFile), output);
                File.WriteAllText(outputFile, output.ToString());
                return true;
            }
            catch (Exception e) {
                // Preprocessing errors and I/O failures alike end in one message and exit code 1.
                Console.Error.WriteLine("error: " + e.Message);
                return false;
            }
        }

        private void Preprocess(string path, StringBuilder output) {
            string[] lines = File.ReadAllLines(path);
            string fileName = Path.GetFileName(path);

            // One entry per open #if: whether its current branch is taken. Lines are kept only
            // when every open #if takes its branch.
            Stack<bool> branches = new Stack<bool>();
            bool active = true;

            for (int i = 0; i < lines.Length; i++) {
                // Directives are matched on the trimmed line, so indented ones count, while kept
                // lines are written untrimmed.
                string line = lines[i].Trim();
                string location = fileName + "(" + (i + 1) + "): ";

                if (line.StartsWith("#if ")) {
                    // Inside an inactive region an #if is still pushed, as false, so that its
                    // #else and #endif pair with it and not with an outer #if.
                    branches.Push(active ? _symbols.Contains(line.Substring(4).Trim()) : false);
                }
                else if (line == "#else") {
                    if (branches.Count == 0) {
                        throw new InvalidOperationException(location + "#else without a matching #if.");
                    }
                    bool taken = branches.Pop();
                    // The #else branch is taken only when its #if branch was not and every
                    // enclosing #if is taken. With DEBUG alone, "#if DEBUG" and "#if TRACE" push
                    // true and false, and the inner #else turns false into true, so the lines
                    // after it are kept.
                    branches.Push(IsActive(branches) && (taken == false));
                }
                else if (line == "#endif") {
                    if (branches.Count == 0) {
                        throw new InvalidOperationException(location + "#endif without a matching #if.");
                    }
                    branches.Pop();
                }
                else if (active && line.StartsWith("#include ")) {
                    // The name may be quoted, and it is resolved against the including file's
                    // folder, not the working directory.
                    string includeName = line.Substring(9).Trim().Trim('"');
                    string includePath = Path.Combine(Path.GetDirectoryName(path), includeName);
                    if (File.Exists(includePath) == false) {
                        throw new InvalidOperationException(location + "The include file '" + includeName + "' was not found.");
                    }
                    // The included file gets its own branch stack, so an #if opened there must be
                    // closed there.
                    Preprocess(Path.GetFullPath(includePath), output);
                }
                else if (active) {
                    output.AppendLine(lines[i]);
                }
                // Recomputed after each line, so a directive takes effect from the next line on.
                active = IsActive(branches);
            }

            // An #if still open at the end of this file is reported with the file name but no line
            // number.
            if (branches.Count != 0) {
                throw new InvalidOperationException(fileName + ": #if without a matching #endif.");
            }
        }

        /// <summary>
        /// True when every open #if takes its branch; an empty stack, outside any #if, counts as
        /// active.
        /// </summary>
        private static bool IsActive(Stack<bool> branches) {
            foreach (bool taken in branches) {
                if (taken == false) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns false so that Execute can return the result of this call as its failure result.
        /// </summary>
        private static bool ShowUsage() {
            Console.Error.WriteLine("Usage: ScriptPreprocessor [/d:SYMBOL]... /out:<output file> <input file>");
            return false;
        }
    }

}
