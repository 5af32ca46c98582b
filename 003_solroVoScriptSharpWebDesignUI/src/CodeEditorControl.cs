#region Using Directives

using System;
using System.Windows.Forms;
using solroVo.ScriptSharp.Web.UI;

#endregion

namespace solroVo.ScriptSharp.Web.Design.UI {

    /// <summary>
    /// The code editor of the Scriptlet editor: moves the code between the scriptlet and the
    /// editor it holds.
    /// </summary>
    internal sealed class CodeEditorControl : UserControl {
        private CodeEditor _editor;

        public CodeEditorControl() {
            _editor = new CodeEditor();
            _editor.Dock = DockStyle.Fill;
            Controls.Add(_editor);
        }

        public CodeEditor Editor {
            get {
                return _editor;
            }
        }

        /// <summary>
        /// Shows the scriptlet's code. The plain text editor needs nothing from the project; loading
        /// is not something to undo.
        /// </summary>
        public void LoadCode(Scriptlet scriptlet, ScriptletProject project) {
            _editor.Text = scriptlet.Code;
            _editor.ClearUndo();
        }

        /// <summary>
        /// Returns the edited code and, when a scriptlet is given, stores it there as well.
        /// </summary>
        public string SaveCode(Scriptlet scriptlet) {
            string code = _editor.Text;
            if (scriptlet != null) {
                scriptlet.Code = code;
            }
            return code;
        }
    }
}
