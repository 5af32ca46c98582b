/*
 * Finishes the host classes that tests use in place of the native side. TestSite always reports
 * that it can debug. It flips a Debugging flag on start and stop, and appends every script passed
 * to ExecuteScript to ExecutedScripts so tests can check them afterwards. TestDocument offers no
 * scriptable object and answers E_NOTIMPL. TestScriptError hands back the frames given to its
 * constructor, one per GetNextStackFrame call in the order given, then answers S_FALSE.
 */
using System.Collections.Generic;

namespace solroVo.WebDevHelper.UserInterface.Tests
{
    // Scripts and debugging of the tests' own host: it can debug, keeps the debugging state, and
    // records the script it is asked to execute.
    internal sealed partial class TestSite
    {
        /// <summary>
        /// Read by IsDebugging, and set only by StartDebugging and StopDebugging.
        /// </summary>
        public bool Debugging;
        public List<string> ExecutedScripts = new List<string>();

        /// <summary>
        /// Answers debuggable whatever the Debugging flag holds.
        /// </summary>
        int Interop.IBHOUserInterfaceSite.CanDebug(out int fDebuggable) { fDebuggable = 1; return Interop.S_OK; }
        int Interop.IBHOUserInterfaceSite.IsDebugging(out int fDebugging) { fDebugging = Debugging ? 1 : 0; return Interop.S_OK; }
        int Interop.IBHOUserInterfaceSite.StartDebugging() { Debugging = true; return Interop.S_OK; }
        int Interop.IBHOUserInterfaceSite.StopDebugging() { Debugging = false; return Interop.S_OK; }
        int Interop.IBHOUserInterfaceSite.ExecuteScript(string bstrScript) { ExecutedScripts.Add(bstrScript); return Interop.S_OK; }
    }

    internal sealed partial class TestDocument
    {
        /// <summary>
        /// The out value is null, so callers that need a scriptable object must handle the failure
        /// code.
        /// </summary>
        int Interop.IBHODocument.GetScriptableObject(out object scriptableObject) { scriptableObject = null; return TestSite.E_NOTIMPL; }
    }

    /// <summary>
    /// A script error with the given stack frames (file, line, description, script line).
    /// </summary>
    internal sealed class TestScriptError : Interop.IBHOScriptError
    {
        /// <summary>
        /// A queue, so the first frame passed to the constructor is the first one returned.
        /// </summary>
        private Queue<string[]> _frames = new Queue<string[]>();

        public TestScriptError(params string[][] frames)
        {
            foreach (string[] frame in frames)
            {
                _frames.Enqueue(frame);
            }
        }

        int Interop.IBHOScriptError.GetNextStackFrame(out string bstrErrorScriptFile, out int nLine, out string pszDescription, out string pszErrorScript)
        {
            // The outputs are cleared first so that a caller reading them after S_FALSE gets nulls
            // and zero, not the previous frame.
            bstrErrorScriptFile = pszDescription = pszErrorScript = null;
            nLine = 0;
            if (_frames.Count == 0)
            {
                return Interop.S_FALSE;
            }
            string[] frame = _frames.Dequeue();
            bstrErrorScriptFile = frame[0];
            // Each frame is four strings: file, line as text, description, script. For example
            // {"a.js", "12", "x", "f()"} gives nLine 12. A non-numeric line makes int.Parse throw.
            nLine = int.Parse(frame[1]);
            pszDescription = frame[2];
            pszErrorScript = frame[3];
            return Interop.S_OK;
        }
    }
}
