#region Using Directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace solroVo.ScriptSharp.Web.Design.UI {

    /// <summary>
    /// The text box that holds the code. It keeps its own undo and redo history of whole texts,
    /// since Mono's text box undo restores wrong text.
    /// </summary>
    internal sealed class CodeEditor : TextBox {
        private Stack<string> _undoTexts;
        private Stack<string> _redoTexts;
        private string _text;
        private bool _restoring;

        public CodeEditor() {
            _undoTexts = new Stack<string>();
            _redoTexts = new Stack<string>();
            _text = String.Empty;

            AcceptsReturn = true;
            AcceptsTab = true;
            BorderStyle = BorderStyle.None;
            Font = new Font(FontFamily.GenericMonospace, 9F);
            HideSelection = false;
            Multiline = true;
            ScrollBars = ScrollBars.Both;
            WordWrap = false;
        }

        public bool CanCopy {
            get {
                return (SelectionLength != 0);
            }
        }

        public bool CanCut {
            get {
                return (SelectionLength != 0);
            }
        }

        public bool CanPaste {
            get {
                return Clipboard.ContainsText();
            }
        }

        public bool CanRedo {
            get {
                return (_redoTexts.Count != 0);
            }
        }

        public new bool CanUndo {
            get {
                return (_undoTexts.Count != 0);
            }
        }

        public new void ClearUndo() {
            _undoTexts.Clear();
            _redoTexts.Clear();
        }

        /// <summary>
        /// Selects the next occurrence of text after the selection, starting again from the start
        /// when none is left.
        /// </summary>
        public void Find(string text, bool matchCase, bool searchUp) {
            StringComparison comparison = matchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            string code = Text;
            int index = code.IndexOf(text, SelectionStart + SelectionLength, comparison);
            if (index < 0) {
                index = code.IndexOf(text, comparison);
            }

            if (index >= 0) {
                Select(index, text.Length);
                ScrollToCaret();
            }
        }

        /// <summary>
        /// Moves the caret to a zero-based line and column: a column before the line's start goes
        /// to the start of the line, and a line past the end goes to the end of the text.
        /// </summary>
        public void Navigate(int line, int column) {
            int index = GetFirstCharIndexFromLine(line);
            Select((index < 0) ? TextLength : index + Math.Max(column, 0), 0);
            ScrollToCaret();
            Focus();
        }

        public void Redo() {
            Restore(_redoTexts, _undoTexts);
        }

        public new void Undo() {
            Restore(_undoTexts, _redoTexts);
        }

        protected override void OnTextChanged(EventArgs e) {
            if (!_restoring) {
                _undoTexts.Push(_text);
                _redoTexts.Clear();
            }
            _text = Text;

            base.OnTextChanged(e);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
            // Ctrl+Z and Ctrl+Y use this editor's history rather than the text box's.
            if (keyData == (Keys.Control | Keys.Z)) {
                if (CanUndo) {
                    Undo();
                }
                return true;
            }
            if (keyData == (Keys.Control | Keys.Y)) {
                if (CanRedo) {
                    Redo();
                }
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void Restore(Stack<string> from, Stack<string> to) {
            string current = _text;
            string text = from.Pop();
            to.Push(current);

            // The caret goes where the two texts first differ.
            int index = 0;
            while ((index < text.Length) && (index < current.Length) && (text[index] == current[index])) {
                index++;
            }

            _restoring = true;
            Text = text;
            _restoring = false;
            Select(index, 0);
        }
    }
}
