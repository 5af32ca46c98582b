/*
 * A fixed-size dialog that shows the product title and the assembly's version, closed by one OK
 * button that serves as both the accept and the cancel button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace solroVo.WebDevHelper.UserInterface
{
    /// <summary>
    /// Shows the name and version of the Web Development Helper.
    /// </summary>
    internal sealed class AboutForm : Form
    {
        private Label _titleLabel;
        private Label _versionLabel;
        private Button _okButton;

        public AboutForm()
        {
            InitializeComponent();
            // Set after InitializeComponent, because the label exists only from that point.
            _versionLabel.Text = "Version " + typeof(AboutForm).Assembly.GetName().Version;
        }

        private void InitializeComponent()
        {
            _titleLabel = new Label();
            _versionLabel = new Label();
            _okButton = new Button();
            SuspendLayout();
            //
            // _titleLabel
            //
            _titleLabel.AutoSize = true;
            _titleLabel.Font = new Font("Tahoma", 8.25F, FontStyle.Bold);
            _titleLabel.Location = new Point(12, 12);
            _titleLabel.Name = "_titleLabel";
            _titleLabel.Text = BHOResources.Title;
            //
            // _versionLabel
            //
            _versionLabel.AutoSize = true;
            _versionLabel.Location = new Point(12, 34);
            _versionLabel.Name = "_versionLabel";
            //
            // _okButton
            //
            _okButton.DialogResult = DialogResult.OK;
            _okButton.Location = new Point(217, 62);
            _okButton.Name = "_okButton";
            _okButton.Size = new Size(75, 23);
            _okButton.TabIndex = 0;
            _okButton.Text = "OK";
            //
            // AboutForm
            //
            AcceptButton = _okButton;
            CancelButton = _okButton;
            ClientSize = new Size(304, 97);
            Controls.Add(_titleLabel);
            Controls.Add(_versionLabel);
            Controls.Add(_okButton);
            Font = new Font("Tahoma", 8.25F);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AboutForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "About " + BHOResources.Title;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
