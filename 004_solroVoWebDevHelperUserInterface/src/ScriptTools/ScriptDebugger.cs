using System;
using System.Text;
using System.Windows.Forms;

using Interop = solroVo.WebDevHelper.Interop;

namespace solroVo.WebDevHelper.UserInterface.ScriptTools
{
    /// <summary>
    /// The script debugger the native side creates while script debugging is on. Like HttpLog,
    /// every piece of state is static: the text it receives is kept for the script console, which
    /// shows it when it is activated and follows it through the OutputWritten event.
    /// </summary>
    public sealed class ScriptDebugger : Interop.IBHOScriptDebugger
    {
        private static StringBuilder Output = new StringBuilder();

        public ScriptDebugger()
        {
        }

        /// <summary>
        /// All the text written so far.
        /// </summary>
        public static string Text
        {
            get { return Output.ToString(); }
        }

        /// <summary>
        /// Raised with the appended text as the sender.
        /// </summary>
        public static event EventHandler OutputWritten;

        internal static void Clear()
        {
            Output.Length = 0;
        }

        private static void Write(string text)
        {
            Output.Append(text);
            if (OutputWritten != null)
            {
                OutputWritten(text, EventArgs.Empty);
            }
        }

        #region IBHOScriptDebugger implementation

        int Interop.IBHOScriptDebugger.OutputDebugString(string szText)
        {
            Write(szText);
            return Interop.S_OK;
        }

        /// <summary>
        /// Reports the error and its stack frames in the script console. The page is not stopped
        /// and no debugger is started: fContinue is always TRUE and fDebug FALSE.
        /// </summary>
        int Interop.IBHOScriptDebugger.RaiseError(IntPtr hwndMainWindow, string bstrErrorSource, string bstrErrorDescription, object pScriptError, out int fContinue, out int fDebug)
        {
            StringBuilder sb = new StringBuilder();
            // The report starts on a line of its own, after any output written with Debug.write.
            if (Output.Length != 0 && Output[Output.Length - 1] != '\n')
            {
                sb.Append("\r\n");
            }
            sb.Append("Error: " + bstrErrorDescription + "\r\n");
            sb.Append("    Source: " + bstrErrorSource + "\r\n");

            Interop.IBHOScriptError scriptError = pScriptError as Interop.IBHOScriptError;
            if (scriptError != null)
            {
                string file;
                int line;
                string description;
                string script;
                // Frames are read until the error object answers anything but S_OK.
                while (scriptError.GetNextStackFrame(out file, out line, out description, out script) == Interop.S_OK)
                {
                    sb.Append("    at " + file + "(" + line + "): " + description + "\r\n");
                    if (!string.IsNullOrEmpty(script))
                    {
                        sb.Append("        " + script.Trim() + "\r\n");
                    }
                }
            }
            Write(sb.ToString());

            fContinue = Interop.TRUE;
            fDebug = Interop.FALSE;
            return Interop.S_OK;
        }

        int Interop.IBHOScriptDebugger.Inspect(IntPtr hwndMainWindow, string name, object pObject)
        {
            ScriptTasks.ShowClassBrowser(Control.FromHandle(hwndMainWindow), pObject);
            return Interop.S_OK;
        }

        #endregion
    }
}
