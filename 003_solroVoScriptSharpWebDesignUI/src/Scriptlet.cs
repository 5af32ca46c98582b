#region Using Directives

using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Web.UI;
using solroVo.ScriptSharp.Web.Design;

#endregion

namespace solroVo.ScriptSharp.Web.UI {

    /// <summary>
    /// The server control that carries a scriptlet: its code, the arguments the page passes to it
    /// and the assemblies the code references. At design time its designer opens the Scriptlet
    /// editor on them.
    /// </summary>
    [Designer(typeof(ScriptletDesigner))]
    public class Scriptlet : Control {
        private ScriptletArgumentCollection _arguments;
        private StringCollection _references;
        private string _code;

        public Scriptlet() {
            _arguments = new ScriptletArgumentCollection();
            _references = new StringCollection();
            _code = String.Empty;
        }

        public ScriptletArgumentCollection Arguments {
            get {
                return _arguments;
            }
        }

        public string Code {
            get {
                return _code;
            }
            set {
                _code = value;
            }
        }

        public StringCollection References {
            get {
                return _references;
            }
        }
    }
}
