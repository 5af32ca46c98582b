/*
 * Dialog that edits a list of assembly names. The constructor copies the caller's collection into
 * the list box, Add and Remove change only the list box, and the OK click copies the list box back
 * over the collection before the dialog closes. Cancel or Escape leaves the collection untouched.
 */
#region Using Directives

using System;
using System.Collections.Specialized;
using System.Windows.Forms;

#endregion

namespace solroVo.ScriptSharp.Web.Design.UI {

    /// <summary>
    /// Edits the list of assemblies a scriptlet references. The list is changed only when the
    /// dialog closes with OK.
    /// </summary>
    internal sealed class ReferencesEditorForm : Form {
        private Label _assemblyLabel;
        private TextBox _assemblyTextBox;
        private Button _addButton;
        private ListBox _referencesListBox;
        private Button _removeButton;
        private Button _okButton;
        private Button _cancelButton;

        /// <summary>
        /// The caller's own collection, replaced in place only when OK is clicked.
        /// </summary>
        private StringCollection _references;

        private void InitializeComponent() {
            _assemblyLabel = new Label();
            _assemblyTextBox = new TextBox();
            _addButton = new Button();
            _referencesListBox = new ListBox();
            _removeButton = new Button();
            _okButton = new Button();
            _cancelButton = new Button();
            SuspendLayout();
            //
            // _assemblyLabel
            //
            _assemblyLabel.AutoSize = true;
            _assemblyLabel.Location = new System.Drawing.Point(12, 12);
            _assemblyLabel.Name = "_assemblyLabel";
            _assemblyLabel.Text = "Assembly name:";
            //
            // _assemblyTextBox
            //
            _assemblyTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            _assemblyTextBox.Location = new System.Drawing.Point(12, 30);
            _assemblyTextBox.Name = "_assemblyTextBox";
            _assemblyTextBox.Size = new System.Drawing.Size(255, 21);
            _assemblyTextBox.TabIndex = 0;
            //
            // _addButton
            //
            _addButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            _addButton.Location = new System.Drawing.Point(273, 29);
            _addButton.Name = "_addButton";
            _addButton.Size = new System.Drawing.Size(75, 23);
            _addButton.TabIndex = 1;
            _addButton.Text = "Add";
            _addButton.Click += OnAddButtonClick;
            //
            // _referencesListBox
            //
            _referencesListBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _referencesListBox.IntegralHeight = false;
            _referencesListBox.Location = new System.Drawing.Point(12, 60);
            _referencesListBox.Name = "_referencesListBox";
            _referencesListBox.Size = new System.Drawing.Size(255, 170);
            _referencesListBox.TabIndex = 2;
            //
            // _removeButton
            //
            _removeButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            _removeButton.Location = new System.Drawing.Point(273, 60);
            _removeButton.Name = "_removeButton";
            _removeButton.Size = new System.Drawing.Size(75, 23);
            _removeButton.TabIndex = 3;
            _removeButton.Text = "Remove";
            _removeButton.Click += OnRemoveButtonClick;
            //
            // _okButton
            //
            _okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            _okButton.DialogResult = DialogResult.OK;
            _okButton.Location = new System.Drawing.Point(192, 240);
            _okButton.Name = "_okButton";
            _okButton.Size = new System.Drawing.Size(75, 23);
            _okButton.TabIndex = 4;
            _okButton.Text = "OK";
            _okButton.Click += OnOKButtonClick;
            //
            // _cancelButton
            //
            _cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            _cancelButton.DialogResult = DialogResult.Cancel;
            _cancelButton.Location = new System.Drawing.Point(273, 240);
            _cancelButton.Name = "_cancelButton";
            _cancelButton.Size = new System.Drawing.Size(75, 23);
            _cancelButton.TabIndex = 5;
            _cancelButton.Text = "Cancel";
            //
            // ReferencesEditorForm
            //
            // Enter in the name box adds the assembly; Escape cancels.
            AcceptButton = _addButton;
            CancelButton = _cancelButton;
            ClientSize = new System.Drawing.Size(360, 275);
            Controls.Add(_assemblyLabel);
            Controls.Add(_assemblyTextBox);
            Controls.Add(_addButton);
            Controls.Add(_referencesListBox);
            Controls.Add(_removeButton);
            Controls.Add(_okButton);
            Controls.Add(_cancelButton);
            Font = new System.Drawing.Font("Tahoma", 8.25F);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ReferencesEditorForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "References";
            ResumeLayout(false);
            PerformLayout();
        }

        public ReferencesEditorForm(IServiceProvider serviceProvider, StringCollection references) {
            InitializeComponent();

            _references = references;
            foreach (string reference in references) {
                _referencesListBox.Items.Add(reference);
            }
        }

        /// <summary>
        /// Blank names are ignored, and a name already in the list is added again.
        /// </summary>
        private void OnAddButtonClick(object sender, EventArgs e) {
            string reference = _assemblyTextBox.Text.Trim();
            if (reference.Length != 0) {
                _referencesListBox.Items.Add(reference);
                _assemblyTextBox.Clear();
            }
        }

        /// <summary>
        /// Clearing first makes the collection match the list box exactly, in its order.
        /// </summary>
        private void OnOKButtonClick(object sender, EventArgs e) {
            _references.Clear();
            foreach (string reference in _referencesListBox.Items) {
                _references.Add(reference);
            }
        }

        /// <summary>
        /// Does nothing when no item is selected.
        /// </summary>
        private void OnRemoveButtonClick(object sender, EventArgs e) {
            if (_referencesListBox.SelectedIndex >= 0) {
                _referencesListBox.Items.RemoveAt(_referencesListBox.SelectedIndex);
            }
        }
    }
}
