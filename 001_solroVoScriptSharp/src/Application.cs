/*
 * Runs a ScriptPreprocessorApplication on the command-line arguments and turns its result into the
 * exit code.
 */
using System;


namespace solroVo.ScriptSharp {
    public static class Application {

        [STAThread]
        public static int Main(string[] args) {
            ScriptPreprocessorApplication application = new ScriptPreprocessorApplication(args);
            bool success = application.Execute();

            // Returns 0 when Execute succeeds and 1 when it reports failure.
            return (success == false) ? 1 : 0;
        }

    }

}
