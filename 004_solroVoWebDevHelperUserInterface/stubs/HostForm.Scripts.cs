// The stand-in host: running the page's scripts and debugging them (see HostForm.cs). Jint plays
// the browser's script engine: the page's scripts and the console's script run in one engine per
// page, which also holds the browser's window (the global object) and a document object with the
// page's title, URL and cookie. While debugging is on, JScript's Debug.write/Debug.writeln go to
// the script debugger's OutputDebugString and script errors to its RaiseError, as the native
// helper object would pass them on.
using System;
using System.Collections.Generic;
using Jint;
using Jint.Native;
using Jint.Parser;
using Jint.Runtime;
using Jint.Runtime.Descriptors;
using Jint.Runtime.Interop;
using solroVo.WebDevHelper.UserInterface.ScriptTools;

namespace solroVo.WebDevHelper.Host
{
    internal sealed partial class HostForm
    {
        private Engine _engine;
        private List<string> _builtInNames;
        private Interop.IBHOScriptDebugger _debugger;

        /// <summary>
        /// The text of each script run, by the name it ran under, for the line an error points at.
        /// </summary>
        private Dictionary<string, string> _scriptTexts;

        /// <summary>
        /// The page's script engine; null before a page has loaded.
        /// </summary>
        internal Engine ScriptEngine
        {
            get { return _engine; }
        }

        /// <summary>
        /// The names the engine defines before any page script runs; they are not the page's.
        /// </summary>
        internal List<string> BuiltInScriptNames
        {
            get { return _builtInNames; }
        }

        /// <summary>
        /// Starts a new engine for the page and runs its scripts in document order. A script that
        /// fails stops only itself, unless the debugger answers not to continue.
        /// </summary>
        partial void OnDocumentLoaded()
        {
            _engine = new Engine();
            _scriptTexts = new Dictionary<string, string>();
            JsValue debug = _engine.Object.Construct(Arguments.Empty);
            debug.AsObject().FastAddProperty("write", new ClrFunctionInstance(_engine, OnDebugWrite), true, false, true);
            debug.AsObject().FastAddProperty("writeln", new ClrFunctionInstance(_engine, OnDebugWriteLine), true, false, true);
            _engine.SetValue("Debug", debug);
            _builtInNames = new List<string>();
            foreach (KeyValuePair<string, PropertyDescriptor> property in _engine.Global.GetOwnProperties())
            {
                _builtInNames.Add(property.Key);
            }

            if (_document != null)
            {
                // The browser's own page objects, as far as the host knows them.
                Interop.IBHODocument document = _document;
                string title;
                string location;
                string cookie;
                document.GetTitle(out title);
                document.GetLocation(out location);
                document.GetCookie(out cookie);
                JsValue documentObject = _engine.Object.Construct(Arguments.Empty);
                documentObject.AsObject().FastAddProperty("title", title, true, true, true);
                documentObject.AsObject().FastAddProperty("URL", location, true, true, true);
                documentObject.AsObject().FastAddProperty("cookie", cookie, true, true, true);
                _engine.SetValue("document", documentObject);
                _engine.SetValue("window", _engine.Global);

                foreach (KeyValuePair<string, string> script in _document.GetScripts(_scriptSources))
                {
                    if (!RunScript(script.Value, script.Key))
                    {
                        break;
                    }
                }
            }
        }

        private JsValue OnDebugWrite(JsValue thisObject, JsValue[] arguments)
        {
            if (_debugger != null)
            {
                _debugger.OutputDebugString(string.Join(string.Empty, Array.ConvertAll(arguments, TypeConverter.ToString)));
            }
            return JsValue.Undefined;
        }

        private JsValue OnDebugWriteLine(JsValue thisObject, JsValue[] arguments)
        {
            OnDebugWrite(thisObject, arguments);
            return OnDebugWrite(thisObject, new JsValue[] { "\r\n" });
        }

        /// <summary>
        /// Runs one script; on an error it reports the error to the debugger (while debugging)
        /// and returns whether the page may go on.
        /// </summary>
        private bool RunScript(string source, string name)
        {
            string errorSource;
            string description;
            int line;
            _scriptTexts[name] = source;
            try
            {
                _engine.Execute(source, new ParserOptions { Source = name });
                return true;
            }
            catch (JavaScriptException ex)
            {
                // An Error object names its kind; anything else thrown has no name.
                errorSource = (ex.Error.IsObject() && ex.Error.AsObject().Class == "Error") ? TypeConverter.ToString(ex.Error.AsObject().Get("name")) : "Exception thrown and not caught";
                description = (ex.Message.Length != 0) ? ex.Message : TypeConverter.ToString(ex.Error);
                // The error may lie in a function of an earlier script.
                if (ex.Location != null && ex.Location.Source != null)
                {
                    name = ex.Location.Source;
                }
                line = ex.LineNumber;
            }
            catch (ParserException ex)
            {
                errorSource = "SyntaxError";
                description = ex.Description;
                line = ex.LineNumber;
            }

            if (_debugger == null)
            {
                return true;
            }
            string[] lines = _scriptTexts[name].Split('\n');
            string errorScript = (line >= 1 && line <= lines.Length) ? lines[line - 1].TrimEnd('\r') : string.Empty;
            int fContinue;
            int fDebug;
            _debugger.RaiseError(Handle, errorSource, description, new ScriptError(name, line, description, errorScript), out fContinue, out fDebug);
            return fContinue != Interop.FALSE;
        }

        int Interop.IBHOUserInterfaceSite.CanDebug(out int fDebuggable)
        {
            fDebuggable = Interop.TRUE;
            return Interop.S_OK;
        }

        int Interop.IBHOUserInterfaceSite.IsDebugging(out int fDebugging)
        {
            fDebugging = (_debugger != null) ? Interop.TRUE : Interop.FALSE;
            return Interop.S_OK;
        }

        int Interop.IBHOUserInterfaceSite.StartDebugging()
        {
            if (_debugger == null)
            {
                _debugger = new ScriptDebugger();
            }
            return Interop.S_OK;
        }

        int Interop.IBHOUserInterfaceSite.StopDebugging()
        {
            _debugger = null;
            return Interop.S_OK;
        }

        int Interop.IBHOUserInterfaceSite.ExecuteScript(string bstrScript)
        {
            if (_engine == null)
            {
                return Interop.E_FAIL;
            }
            RunScript(bstrScript, "Console");
            return Interop.S_OK;
        }

        /// <summary>
        /// The error object handed to the debugger: the one frame Jint tells of, the place where
        /// the error was raised.
        /// </summary>
        private sealed class ScriptError : Interop.IBHOScriptError
        {
            private string _file;
            private int _line;
            private string _description;
            private string _script;
            private bool _read;

            public ScriptError(string file, int line, string description, string script)
            {
                _file = file;
                _line = line;
                _description = description;
                _script = script;
            }

            int Interop.IBHOScriptError.GetNextStackFrame(out string bstrErrorScriptFile, out int nLine, out string pszDescription, out string pszErrorScript)
            {
                bstrErrorScriptFile = _file;
                nLine = _line;
                pszDescription = _description;
                pszErrorScript = _script;
                if (_read)
                {
                    return Interop.S_FALSE;
                }
                _read = true;
                return Interop.S_OK;
            }
        }
    }
}
