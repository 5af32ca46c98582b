#region Using Directives

using System;

#endregion

namespace solroVo.ScriptSharp.Web.UI {

    /// <summary>
    /// One argument of a scriptlet: the name the code uses and the value the page gives it.
    /// </summary>
    public sealed class ScriptletArgument {
        private string _name;
        private string _value;

        public ScriptletArgument() {
            _name = String.Empty;
            _value = String.Empty;
        }

        public string Name {
            get {
                return _name;
            }
            set {
                _name = value;
            }
        }

        public string Value {
            get {
                return _value;
            }
            set {
                _value = value;
            }
        }
    }
}
