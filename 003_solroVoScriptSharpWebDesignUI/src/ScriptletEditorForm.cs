/*
 * A modal editor window for one scriptlet's code. The constructor places a code editor above an
 * error list, and OnLoad fills the editor from the scriptlet and project. Toolbar buttons forward
 * clipboard, undo and find actions to the editor. Compile writes the editor text into the project
 * directory, compiles the project, and either reports success or turns each error string into a
 * list row that can jump to its line and column. The References and Arguments buttons edit the
 * scriptlet's collections, regenerate project files and set _collectionsChanged, which makes
 * closing return OK even without Save and Close.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Runtime.Serialization.Formatters;
using System.Web;
using System.Web.UI;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using solroVo.ScriptSharp.Web.UI;

#endregion

namespace solroVo.ScriptSharp.Web.Design.UI {
    internal sealed class ScriptletEditorForm : Form {
        private IContainer components;
        private ToolStripContainer _uiContainer;
        private StatusStrip _mainStatusStrip;
        private SplitContainer _contentContainer;
        private ListView _errorsListView;
        private ColumnHeader _errorDescriptionColumn;
        private ColumnHeader _errorLocationColumn;
        private ToolStrip _mainToolStrip;
        private ToolStripButton _saveCloseButton;
        private ToolStripButton _referencesButton;
        private ToolStripButton _argumentsButton;
        private ToolStripButton _cutButton;
        private ToolStripButton _copyButton;
        private ToolStripButton _pasteButton;
        private ToolStripButton _undoButton;
        private ToolStripButton _redoButton;
        private ToolStripComboBox _findComboBox;
        private ToolStripButton _findButton;
        private ToolStripButton _compileButton;
        private ToolStripButton _replaceButton;

        private Scriptlet _scriptlet;
        private ScriptletProject _project;
        private CodeEditorControl _codeEditor;
        /// <summary>
        /// Set once the arguments or references have been edited and their files regenerated;
        /// OnClosed turns it into DialogResult.OK so the caller learns of the change.
        /// </summary>
        private bool _collectionsChanged;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: tool strip on top, status strip at the bottom, and a horizontal split
        /// whose top panel stays empty for the code editor the constructor adds. Panel2 is fixed,
        /// so resizing the form grows the editor while the error list keeps its height. Layout is
        /// suspended for the whole setup and resumed at the end.
        /// </summary>
        private void InitializeComponent() {
            _uiContainer = new ToolStripContainer();
            _mainStatusStrip = new StatusStrip();
            _contentContainer = new SplitContainer();
            _errorsListView = new ListView();
            _errorDescriptionColumn = new ColumnHeader();
            _errorLocationColumn = new ColumnHeader();
            _mainToolStrip = new ToolStrip();
            _saveCloseButton = new ToolStripButton();
            _cutButton = new ToolStripButton();
            _copyButton = new ToolStripButton();
            _pasteButton = new ToolStripButton();
            _undoButton = new ToolStripButton();
            _redoButton = new ToolStripButton();
            _findComboBox = new ToolStripComboBox();
            _findButton = new ToolStripButton();
            _replaceButton = new ToolStripButton();
            _referencesButton = new ToolStripButton();
            _argumentsButton = new ToolStripButton();
            _compileButton = new ToolStripButton();
            System.Windows.Forms.ToolStripSeparator _toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            System.Windows.Forms.ToolStripSeparator _toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            System.Windows.Forms.ToolStripSeparator _toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            System.Windows.Forms.ToolStripSeparator _toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            _uiContainer.BottomToolStripPanel.SuspendLayout();
            _uiContainer.ContentPanel.SuspendLayout();
            _uiContainer.TopToolStripPanel.SuspendLayout();
            _uiContainer.SuspendLayout();
            _contentContainer.Panel2.SuspendLayout();
            _contentContainer.SuspendLayout();
            _mainToolStrip.SuspendLayout();
            SuspendLayout();
            //
            // _toolStripSeparator1
            //
            _toolStripSeparator1.Name = "_toolStripSeparator1";
            _toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            //
            // _toolStripSeparator2
            //
            _toolStripSeparator2.Name = "_toolStripSeparator2";
            _toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            //
            // _toolStripSeparator3
            //
            _toolStripSeparator3.Name = "_toolStripSeparator3";
            _toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            //
            // _toolStripSeparator4
            //
            _toolStripSeparator4.Name = "_toolStripSeparator4";
            _toolStripSeparator4.Size = new System.Drawing.Size(6, 25);
            //
            // _uiContainer.BottomToolStripPanel
            //
            _uiContainer.BottomToolStripPanel.Controls.Add(_mainStatusStrip);
            //
            // _uiContainer.ContentPanel
            //
            _uiContainer.ContentPanel.Controls.Add(_contentContainer);
            _uiContainer.ContentPanel.Padding = new System.Windows.Forms.Padding(4);
            _uiContainer.ContentPanel.Size = new System.Drawing.Size(792, 526);
            _uiContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            _uiContainer.LeftToolStripPanelVisible = false;
            _uiContainer.Location = new System.Drawing.Point(0, 0);
            _uiContainer.Name = "_uiContainer";
            _uiContainer.RightToolStripPanelVisible = false;
            _uiContainer.Size = new System.Drawing.Size(792, 573);
            _uiContainer.TabIndex = 0;
            _uiContainer.Text = "toolStripContainer1";
            //
            // _uiContainer.TopToolStripPanel
            //
            _uiContainer.TopToolStripPanel.BackColor = System.Drawing.SystemColors.Control;
            _uiContainer.TopToolStripPanel.Controls.Add(_mainToolStrip);
            //
            // _mainStatusStrip
            //
            _mainStatusStrip.Dock = System.Windows.Forms.DockStyle.None;
            _mainStatusStrip.Location = new System.Drawing.Point(0, 0);
            _mainStatusStrip.Name = "_mainStatusStrip";
            _mainStatusStrip.Size = new System.Drawing.Size(792, 22);
            _mainStatusStrip.TabIndex = 3;
            //
            // _contentContainer
            //
            _contentContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            _contentContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            _contentContainer.Location = new System.Drawing.Point(4, 4);
            _contentContainer.Name = "_contentContainer";
            _contentContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            //
            // _contentContainer.Panel1
            //
            _contentContainer.Panel1.BackColor = System.Drawing.SystemColors.ControlDark;
            _contentContainer.Panel1.Padding = new System.Windows.Forms.Padding(1);
            //
            // _contentContainer.Panel2
            //
            _contentContainer.Panel2.Controls.Add(_errorsListView);
            _contentContainer.Size = new System.Drawing.Size(784, 518);
            _contentContainer.SplitterDistance = 428;
            _contentContainer.TabIndex = 3;
            _contentContainer.TabStop = false;
            //
            // _errorsListView
            //
            _errorsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                    _errorDescriptionColumn,
                    _errorLocationColumn});
            _errorsListView.Dock = System.Windows.Forms.DockStyle.Fill;
            _errorsListView.FullRowSelect = true;
            _errorsListView.HideSelection = false;
            _errorsListView.Location = new System.Drawing.Point(0, 0);
            _errorsListView.MultiSelect = false;
            _errorsListView.Name = "_errorsListView";
            _errorsListView.ShowGroups = false;
            _errorsListView.ShowItemToolTips = true;
            _errorsListView.Size = new System.Drawing.Size(784, 86);
            _errorsListView.TabIndex = 0;
            _errorsListView.UseCompatibleStateImageBehavior = false;
            _errorsListView.View = System.Windows.Forms.View.Details;
            _errorsListView.DoubleClick += new System.EventHandler(OnErrorsListViewDoubleClick);
            //
            // _errorDescriptionColumn
            //
            _errorDescriptionColumn.Text = "Description";
            _errorDescriptionColumn.Width = 600;
            //
            // _errorLocationColumn
            //
            _errorLocationColumn.Text = "Location";
            _errorLocationColumn.Width = 100;
            //
            // _mainToolStrip
            //
            _mainToolStrip.Dock = System.Windows.Forms.DockStyle.None;
            _mainToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                    _saveCloseButton,
                    _toolStripSeparator1,
                    _cutButton,
                    _copyButton,
                    _pasteButton,
                    _toolStripSeparator2,
                    _undoButton,
                    _redoButton,
                    _toolStripSeparator3,
                    _findComboBox,
                    _findButton,
                    _replaceButton,
                    _toolStripSeparator4,
                    _referencesButton,
                    _argumentsButton,
                    _compileButton});
            _mainToolStrip.Location = new System.Drawing.Point(3, 0);
            _mainToolStrip.Name = "_mainToolStrip";
            _mainToolStrip.Size = new System.Drawing.Size(677, 25);
            _mainToolStrip.TabIndex = 1;
            //
            // _saveCloseButton
            //
            _saveCloseButton.Image = solroVo.ScriptSharp.Web.Design.Properties.Resources.Save;
            _saveCloseButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            _saveCloseButton.Name = "_saveCloseButton";
            _saveCloseButton.Size = new System.Drawing.Size(101, 22);
            _saveCloseButton.Text = "Save and Close";
            _saveCloseButton.ToolTipText = "Save the code and close the editor.";
            _saveCloseButton.Click += OnSaveCloseButtonClick;
            //
            // _cutButton
            //
            _cutButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            _cutButton.Image = solroVo.ScriptSharp.Web.Design.Properties.Resources.Cut;
            _cutButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            _cutButton.Name = "_cutButton";
            _cutButton.Size = new System.Drawing.Size(23, 22);
            _cutButton.Text = "Cut";
            _cutButton.Click += OnCutButtonClick;
            //
            // _copyButton
            //
            _copyButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            _copyButton.Image = solroVo.ScriptSharp.Web.Design.Properties.Resources.Copy;
            _copyButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            _copyButton.Name = "_copyButton";
            _copyButton.Size = new System.Drawing.Size(23, 22);
            _copyButton.Text = "Copy";
            _copyButton.Click += OnCopyButtonClick;
            //
            // _pasteButton
            //
            _pasteButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            _pasteButton.Image = solroVo.ScriptSharp.Web.Design.Properties.Resources.Paste;
            _pasteButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            _pasteButton.Name = "_pasteButton";
            _pasteButton.Size = new System.Drawing.Size(23, 22);
            _pasteButton.Text = "Paste";
            _pasteButton.Click += OnPasteButtonClick;
            //
            // _undoButton
            //
            _undoButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            _undoButton.Image = solroVo.ScriptSharp.Web.Design.Properties.Resources.Undo;
            _undoButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            _undoButton.Name = "_undoButton";
            _undoButton.Size = new System.Drawing.Size(23, 22);
            _undoButton.Text = "Undo";
            _undoButton.Click += OnUndoButtonClick;
            //
            // _redoButton
            //
            _redoButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            _redoButton.Image = solroVo.ScriptSharp.Web.Design.Properties.Resources.Redo;
            _redoButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            _redoButton.Name = "_redoButton";
            _redoButton.Size = new System.Drawing.Size(23, 22);
            _redoButton.Text = "Redo";
            _redoButton.Click += OnRedoButtonClick;
            //
            // _findComboBox
            //
            _findComboBox.Name = "_findComboBox";
            _findComboBox.Size = new System.Drawing.Size(121, 25);
            _findComboBox.ToolTipText = "Find";
            _findComboBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(OnFindComboBoxKeyPress);
            _findComboBox.SelectedIndexChanged += OnFindComboBoxSelectedIndexChanged;
            _findComboBox.DropDown += OnFindComboBoxDropDown;
            //
            // _findButton
            //
            _findButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            _findButton.Enabled = false;
            _findButton.Image = solroVo.ScriptSharp.Web.Design.Properties.Resources.Find;
            _findButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            _findButton.Name = "_findButton";
            _findButton.Size = new System.Drawing.Size(23, 22);
            _findButton.Text = "Find";
            _findButton.Click += OnFindButtonClick;
            //
            // _replaceButton
            //
            _replaceButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            _replaceButton.Enabled = false;
            _replaceButton.Image = solroVo.ScriptSharp.Web.Design.Properties.Resources.Replace;
            _replaceButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            _replaceButton.Name = "_replaceButton";
            _replaceButton.Size = new System.Drawing.Size(23, 22);
            _replaceButton.Text = "Replace";
            _replaceButton.Click += OnReplaceButtonClick;
            //
            // _referencesButton
            //
            _referencesButton.Image = solroVo.ScriptSharp.Web.Design.Properties.Resources.Assemblies;
            _referencesButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            _referencesButton.Name = "_referencesButton";
            _referencesButton.Size = new System.Drawing.Size(82, 22);
            _referencesButton.Text = "References";
            _referencesButton.ToolTipText = "Modify the list of referenced assemblies.";
            _referencesButton.Click += OnReferencesButtonClick;
            //
            // _argumentsButton
            //
            _argumentsButton.Image = solroVo.ScriptSharp.Web.Design.Properties.Resources.Arguments;
            _argumentsButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            _argumentsButton.Name = "_argumentsButton";
            _argumentsButton.Size = new System.Drawing.Size(79, 22);
            _argumentsButton.Text = "Arguments";
            _argumentsButton.ToolTipText = "Modify the list of arguments for this scriptlet.";
            _argumentsButton.Click += OnArgumentsButtonClick;
            //
            // _compileButton
            //
            _compileButton.Image = solroVo.ScriptSharp.Web.Design.Properties.Resources.Compile;
            _compileButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            _compileButton.Name = "_compileButton";
            _compileButton.Size = new System.Drawing.Size(64, 22);
            _compileButton.Text = "Compile";
            _compileButton.Click += OnCompileButtonClick;
            //
            // ScriptletEditorForm
            //
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(792, 573);
            Controls.Add(_uiContainer);
            Font = new System.Drawing.Font("Tahoma", 8.25F);
            MinimizeBox = false;
            Name = "ScriptletEditorForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Scriptlet Editor";
            _uiContainer.BottomToolStripPanel.ResumeLayout(false);
            _uiContainer.BottomToolStripPanel.PerformLayout();
            _uiContainer.ContentPanel.ResumeLayout(false);
            _uiContainer.TopToolStripPanel.ResumeLayout(false);
            _uiContainer.TopToolStripPanel.PerformLayout();
            _uiContainer.ResumeLayout(false);
            _uiContainer.PerformLayout();
            _contentContainer.Panel2.ResumeLayout(false);
            _contentContainer.ResumeLayout(false);
            _mainToolStrip.ResumeLayout(false);
            _mainToolStrip.PerformLayout();
            ResumeLayout(false);

        }

        /// <summary>
        /// The scriptlet must be sited, since its Site is used here without a null check.
        /// </summary>
        public ScriptletEditorForm(Scriptlet scriptlet, ScriptletProject project) {
            InitializeComponent();

            // Takes the host's "VsRenderer" toolbar renderer when available; each step tolerates a
            // missing service, style table or entry and keeps the default renderer.
            IUIService uiService = (IUIService)scriptlet.Site.GetService(typeof(IUIService));
            if (uiService != null) {
                IDictionary styles = uiService.Styles;
                if (styles != null) {
                    ToolStripRenderer renderer = (ToolStripRenderer)styles["VsRenderer"];
                    if (renderer != null) {
                        _mainToolStrip.Renderer = renderer;
                    }
                }
            }

            // Created after InitializeComponent because it is added to Panel1, which exists only
            // after layout setup.
            _codeEditor = new CodeEditorControl();
            _codeEditor.Dock = DockStyle.Fill;
            _contentContainer.Panel1.Controls.Add(_codeEditor);

            _scriptlet = scriptlet;
            _project = project;
        }

        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
            // The code is loaded when the form loads, not in the constructor.
            _codeEditor.LoadCode(_scriptlet, _project);
        }

        /// <summary>
        /// The editor is disposed before the base close logic runs.
        /// </summary>
        protected override void OnClosed(EventArgs e) {
            _codeEditor.Dispose();

            if (_collectionsChanged) {
                // Replaces whatever result the close produced, so a cancelled editor still reports
                // OK once the collections were edited.
                DialogResult = DialogResult.OK;
            }

            base.OnClosed(e);
        }

        private void OnArgumentsButtonClick(object sender, EventArgs e) {
            // Edit the arguments exposed by the scriptlet for this page. The
            // goal is to reuse as much of the .Net collection editor tooling
            // as possible by hacking together the context and services needed
            // to make the editor superficially work.

            IDesignerHost designerHost =
                (IDesignerHost)_scriptlet.Site.GetService(typeof(IDesignerHost));
            // The property is looked up by the name "Arguments"; the context combines it with the
            // designer host and the scriptlet instance for the collection editor.
            PropertyDescriptor argumentProperty =
                TypeDescriptor.GetProperties(_scriptlet)["Arguments"];

            TypeDescriptorContext editorContext =
                new TypeDescriptorContext(designerHost, argumentProperty,
                _scriptlet, true);

            // The CollectionEditor depends on the service provider collecting
            // various services from the design environment. We should be able
            // to simply reuse the provider sited for the scriptlet.
            UITypeEditorServiceProvider editorProvider = new UITypeEditorServiceProvider(_scriptlet.Site);

            ScriptletArgumentCollectionEditor editor = new ScriptletArgumentCollectionEditor(typeof(ScriptletArgumentCollection));
            // The editor changes _scriptlet.Arguments in place.
            editor.EditValue(editorContext, editorProvider, _scriptlet.Arguments);

            // The arguments file is regenerated and the flag set every time the editor returns,
            // whether or not the collection changed.
            ScriptletProjectGenerator.GenerateArgumentsFile(_project.ProjectDirectory, _scriptlet.Arguments);
            _collectionsChanged = true;
        }

        /// <summary>
        /// Clears earlier errors first, so the list only ever shows the latest compile.
        /// </summary>
        private void OnCompileButtonClick(object sender, EventArgs e) {
            _errorsListView.Items.Clear();

            // Make sure that we save the code before we attempt to compile
            string code = _codeEditor.SaveCode(null);
            // SaveCode gets null here rather than the scriptlet; its returned text is what gets
            // written to the scriptlet file before compiling.
            ScriptletProjectGenerator.GenerateScriptletFile(_project.ProjectDirectory, code);

            List<string> errors = new List<string>();
            bool result = _project.Compile(errors);
            if (result) {
                // Success goes through the host's UI service when there is one, otherwise through
                // a plain MessageBox owned by this form.
                IUIService uiService = (IUIService)_scriptlet.Site.GetService(typeof(IUIService));
                if (uiService != null) {
                    uiService.ShowMessage("The code compiled successfully.", "Compile");
                }
                else {
                    MessageBox.Show(this, "The code compiled successfully.", "Compile");
                }
            }
            else {
                // Batches the additions so the list redraws once.
                _errorsListView.BeginUpdate();

                foreach (string error in errors) {
                    ErrorListViewItem item = new ErrorListViewItem(error);
                    _errorsListView.Items.Add(item);
                }

                _errorsListView.EndUpdate();
            }
        }

        private void OnCopyButtonClick(object sender, EventArgs e) {
            if (_codeEditor.Editor.CanCopy) {
                _codeEditor.Editor.Copy();
            }
        }

        private void OnCutButtonClick(object sender, EventArgs e) {
            if (_codeEditor.Editor.CanCut) {
                _codeEditor.Editor.Cut();
            }
        }

        private void OnErrorsListViewDoubleClick(object sender, EventArgs e) {
            // MultiSelect is off, so the first selected item is the only one.
            if (_errorsListView.SelectedItems.Count != 0) {
                ErrorListViewItem item = (ErrorListViewItem)_errorsListView.SelectedItems[0];
                // Rows without a parsed line are ignored.
                if (item.CanNavigate) {
                    _codeEditor.Editor.Navigate(item.Line, item.Column);
                }
            }
        }

        private void OnFindButtonClick(object sender, EventArgs e) {
        }

        private void OnFindComboBoxDropDown(object sender, EventArgs e) {
        }

        private void OnFindComboBoxKeyPress(object sender, KeyPressEventArgs e) {
            // Enter searches for the typed text; marking the key handled keeps the combo box from
            // processing it further.
            if (e.KeyChar == '\r') {
                string text = _findComboBox.Text;
                _codeEditor.Editor.Find(text, false, false);
                e.Handled = true;
            }
        }

        private void OnFindComboBoxSelectedIndexChanged(object sender, EventArgs e ) {
            string text = (string)_findComboBox.SelectedItem;
            // Null or empty selections are skipped.
            if (!String.IsNullOrEmpty(text)) {
                _codeEditor.Editor.Find(text, false, false);
            }
        }

        private void OnPasteButtonClick(object sender, EventArgs e) {
            if (_codeEditor.Editor.CanPaste) {
                _codeEditor.Editor.Paste();
            }
        }

        private void OnRedoButtonClick(object sender, EventArgs e) {
            if (_codeEditor.Editor.CanRedo) {
                _codeEditor.Editor.Redo();
            }
        }

        private void OnReferencesButtonClick(object sender, EventArgs e) {
            ReferencesEditorForm form = new ReferencesEditorForm(_scriptlet.Site, _scriptlet.References);
            // Files are only regenerated when the dialog returns OK; the form is disposed on both
            // paths.
            if (form.ShowDialog(this) == DialogResult.OK) {
                ScriptletProjectGenerator.GenerateProjectFile(_scriptlet, _project.ProjectDirectory, _project.ProjectGuid, _project.BinPath, _scriptlet.References);
                // Refreshes the project after the project file is rewritten with the new
                // references.
                _project.Refresh();
                _collectionsChanged = true;
            }
            form.Dispose();
        }

        private void OnReplaceButtonClick(object sender, EventArgs e) {
        }

        private void OnSaveCloseButtonClick(object sender, EventArgs e) {
            // Unlike compiling, this writes the code back into the scriptlet itself. OK is set
            // before Close so ShowDialog returns it.
            _codeEditor.SaveCode(_scriptlet);
            DialogResult = DialogResult.OK;
            Close();
        }

        private void OnUndoButtonClick(object sender, EventArgs e) {
            if (_codeEditor.Editor.CanUndo) {
                _codeEditor.Editor.Undo();
            }
        }

        /// <summary>
        /// Parses one compiler message into its text and an optional location.
        /// </summary>
        private sealed class ErrorListViewItem : ListViewItem {
            private int _line;
            private int _column;
            
            public ErrorListViewItem(string error) {
                string location = null;

                if (error.StartsWith("Warning:")) {
                    // Drops the 8-character "Warning:" prefix so warnings parse like errors.
                    error = error.Substring(8);
                }

                // -1 marks "no location"; it stays so unless a "(line,col)" suffix parses.
                _line = -1;

                // Messages about the scriptlet file look like "CS1002: ; expected (8,1)"
                if (error.EndsWith(")")) {
                    int open = error.LastIndexOf("(");
                    if (open > 0) {
                        // Takes the text between the last "(" and the closing ")". For "CS1002: ;
                        // expected (8,1)" this gives location "8,1", and the line and column below
                        // become 7 and 0.
                        location = error.Substring(open + 1, error.Length - open - 2);
                        int commaIndex = location.IndexOf(",");
                        if (commaIndex > 0) {
                            // A failed parse leaves 0, which the decrement turns into -1, so an
                            // unparsable line makes the row non-navigable.
                            Int32.TryParse(location.Substring(0, commaIndex), out _line);
                            Int32.TryParse(location.Substring(commaIndex + 1), out _column);
                            _line--;        // Editor lines are zero-based
                            _column--;      // Editor columns are zero-based
                        }

                        // Cuts the location off the shown text, leaving "CS1002: ; expected " with
                        // its trailing space. An opening parenthesis at index 0 is not treated as
                        // a location.
                        error = error.Substring(0, open);
                    }
                }

                Text = error;
                // The Location column is filled only when a parenthesized suffix was found, even
                // if it had no comma.
                if (location != null) {
                    SubItems.Add(new ListViewItem.ListViewSubItem(this, location));
                }
            }

            /// <summary>
            /// True only when a line number was parsed and was at least 1 before the zero-based
            /// adjustment.
            /// </summary>
            public bool CanNavigate {
                get {
                    return (_line >= 0);
                }
            }

            public int Column {
                get {
                    return _column;
                }
            }

            public int Line {
                get {
                    return _line;
                }
            }
        }
    }
}
