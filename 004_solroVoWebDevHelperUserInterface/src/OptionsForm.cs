/*
 * Shows a fixed-size dialog whose tab pages edit the screenshot, HTTP log and ASP.NET settings.
 * The constructor keeps only the pages whose Tag matches the requested group. It then copies the
 * current values from BHO.Preferences and HttpLog into the controls. On OK, the HTTP filter is
 * checked and stored through HttpLog.SetFilter first, and only if it is accepted are the other
 * values written back to the preferences and saved.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using HttpTools = solroVo.WebDevHelper.UserInterface.HttpTools;

namespace solroVo.WebDevHelper.UserInterface
{
    /// <summary>
    /// Edits the preferences. OptionsGroup.None shows every group; a group shows only its own page,
    /// and a group without options of its own shows them all.
    /// </summary>
    internal sealed class OptionsForm : Form
    {
        private TabControl _tabControl;
        private TabPage _pageToolsPage;
        private TabPage _httpToolsPage;
        private TabPage _aspNetToolsPage;
        private CheckBox _screenshotFullPageCheckBox;
        private NumericUpDown _screenshotScaleUpDown;
        private TextBox _httpLogFilterTextBox;
        private RadioButton _includeFilterRadioButton;
        private RadioButton _excludeFilterRadioButton;
        private RadioButton _extensionFilterRadioButton;
        private RadioButton _regexFilterRadioButton;
        private CheckBox _detectDebugTraceCheckBox;
        private CheckBox _hideTraceCheckBox;
        private Button _okButton;
        private Button _cancelButton;

        public OptionsForm(OptionsGroup group)
        {
            InitializeComponent();

            // The pages are built in InitializeComponent but not added there; each Tag holds its
            // OptionsGroup, which the cast below relies on.
            TabPage[] pages = new TabPage[] { _pageToolsPage, _httpToolsPage, _aspNetToolsPage };
            foreach (TabPage page in pages)
            {
                if ((group == OptionsGroup.None) || ((OptionsGroup)page.Tag == group))
                {
                    _tabControl.TabPages.Add(page);
                }
            }
            // No page matched, as for OptionsGroup.ScriptTools, which has no page here, so every
            // page is shown.
            if (_tabControl.TabPages.Count == 0)
            {
                _tabControl.TabPages.AddRange(pages);
            }

            BHOPreferences preferences = BHO.Preferences;
            _screenshotFullPageCheckBox.Checked = preferences.ScreenshotFullPage;
            // Clamped to the 10 to 100 range set on the control, because a Value out of range
            // throws; a stored 150 shows as 100 and a stored 5 as 10.
            _screenshotScaleUpDown.Value = Math.Max(_screenshotScaleUpDown.Minimum, Math.Min(_screenshotScaleUpDown.Maximum, preferences.ScreenshotScale));
            _httpLogFilterTextBox.Text = HttpTools.HttpLog.FilterText;
            // Each pair sits in its own panel, so the two pairs don't clear each other; both
            // buttons of a pair are set so exactly one of them is checked.
            _excludeFilterRadioButton.Checked = HttpTools.HttpLog.ExcludeFilter;
            _includeFilterRadioButton.Checked = !HttpTools.HttpLog.ExcludeFilter;
            _regexFilterRadioButton.Checked = HttpTools.HttpLog.RegexFilter;
            _extensionFilterRadioButton.Checked = !HttpTools.HttpLog.RegexFilter;
            _detectDebugTraceCheckBox.Checked = preferences.DetectDebugTrace;
            _hideTraceCheckBox.Checked = preferences.HideTrace;
        }

        private static CheckBox CreateCheckBox(TabPage page, string text, int top)
        {
            CheckBox checkBox = new CheckBox();
            checkBox.AutoSize = true;
            checkBox.Location = new Point(12, top);
            checkBox.Text = text;
            page.Controls.Add(checkBox);
            return checkBox;
        }

        private static RadioButton CreateRadioButton(Panel panel, string text, int left)
        {
            RadioButton radioButton = new RadioButton();
            radioButton.AutoSize = true;
            radioButton.Location = new Point(left, 0);
            radioButton.Text = text;
            panel.Controls.Add(radioButton);
            return radioButton;
        }

        private void InitializeComponent()
        {
            _tabControl = new TabControl();
            _pageToolsPage = new TabPage("Page");
            _httpToolsPage = new TabPage("HTTP");
            _aspNetToolsPage = new TabPage("ASP.NET");
            _okButton = new Button();
            _cancelButton = new Button();
            SuspendLayout();
            //
            // _pageToolsPage
            //
            _pageToolsPage.Tag = OptionsGroup.PageTools;
            _screenshotFullPageCheckBox = CreateCheckBox(_pageToolsPage, "Capture the full page in screenshots", 12);
            Label scaleLabel = new Label();
            scaleLabel.AutoSize = true;
            scaleLabel.Location = new Point(12, 42);
            scaleLabel.Text = "Screenshot scale (%):";
            _pageToolsPage.Controls.Add(scaleLabel);
            _screenshotScaleUpDown = new NumericUpDown();
            _screenshotScaleUpDown.Location = new Point(140, 40);
            _screenshotScaleUpDown.Minimum = 10;
            _screenshotScaleUpDown.Maximum = 100;
            _screenshotScaleUpDown.Increment = 5;
            _screenshotScaleUpDown.Size = new Size(60, 21);
            _pageToolsPage.Controls.Add(_screenshotScaleUpDown);
            //
            // _httpToolsPage
            //
            _httpToolsPage.Tag = OptionsGroup.HttpTools;
            Label filterLabel = new Label();
            filterLabel.AutoSize = true;
            filterLabel.Location = new Point(12, 12);
            filterLabel.Text = "Filter: extensions such as \"js, css\", or a regular expression";
            _httpToolsPage.Controls.Add(filterLabel);
            _httpLogFilterTextBox = new TextBox();
            _httpLogFilterTextBox.Location = new Point(12, 30);
            _httpLogFilterTextBox.Size = new Size(340, 21);
            _httpToolsPage.Controls.Add(_httpLogFilterTextBox);
            Panel includePanel = new Panel();
            includePanel.Location = new Point(12, 60);
            includePanel.Size = new Size(340, 22);
            _httpToolsPage.Controls.Add(includePanel);
            _includeFilterRadioButton = CreateRadioButton(includePanel, "Log matching URLs", 0);
            _excludeFilterRadioButton = CreateRadioButton(includePanel, "Log all other URLs", 170);
            Panel kindPanel = new Panel();
            kindPanel.Location = new Point(12, 86);
            kindPanel.Size = new Size(340, 22);
            _httpToolsPage.Controls.Add(kindPanel);
            _extensionFilterRadioButton = CreateRadioButton(kindPanel, "Extensions", 0);
            _regexFilterRadioButton = CreateRadioButton(kindPanel, "Regular expression", 170);
            //
            // _aspNetToolsPage
            //
            _aspNetToolsPage.Tag = OptionsGroup.AspNetTools;
            _detectDebugTraceCheckBox = CreateCheckBox(_aspNetToolsPage, "Warn when debug or trace is turned on", 12);
            _hideTraceCheckBox = CreateCheckBox(_aspNetToolsPage, "Hide the trace information in the page", 36);
            //
            // _tabControl
            //
            _tabControl.Location = new Point(12, 12);
            _tabControl.Name = "_tabControl";
            _tabControl.Size = new Size(376, 150);
            _tabControl.TabIndex = 0;
            //
            // _okButton
            //
            _okButton.Location = new Point(232, 172);
            _okButton.Name = "_okButton";
            _okButton.Size = new Size(75, 23);
            _okButton.TabIndex = 1;
            _okButton.Text = "OK";
            _okButton.Click += new EventHandler(OnOKButtonClick);
            //
            // _cancelButton
            //
            _cancelButton.DialogResult = DialogResult.Cancel;
            _cancelButton.Location = new Point(313, 172);
            _cancelButton.Name = "_cancelButton";
            _cancelButton.Size = new Size(75, 23);
            _cancelButton.TabIndex = 2;
            _cancelButton.Text = "Cancel";
            //
            // OptionsForm
            //
            AcceptButton = _okButton;
            CancelButton = _cancelButton;
            ClientSize = new Size(400, 207);
            Controls.Add(_tabControl);
            Controls.Add(_okButton);
            Controls.Add(_cancelButton);
            Font = new Font("Tahoma", 8.25F);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "OptionsForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Options";
            ResumeLayout(false);
        }

        /// <summary>
        /// An invalid HTTP log filter is reported and keeps the dialog open; otherwise the
        /// preferences are stored and saved.
        /// </summary>
        private void OnOKButtonClick(object sender, EventArgs e)
        {
            // The trimmed text and both radio choices go to HttpLog in one call. A false result
            // keeps the dialog open on the HTTP page, and none of the preferences are changed or
            // saved.
            if (!HttpTools.HttpLog.SetFilter(_httpLogFilterTextBox.Text.Trim(), _excludeFilterRadioButton.Checked, _regexFilterRadioButton.Checked))
            {
                _tabControl.SelectedTab = _httpToolsPage;
                MessageBox.Show(this, "The HTTP log filter is not valid.", BHOResources.Title, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            BHOPreferences preferences = BHO.Preferences;
            preferences.ScreenshotFullPage = _screenshotFullPageCheckBox.Checked;
            preferences.ScreenshotScale = (int)_screenshotScaleUpDown.Value;
            preferences.DetectDebugTrace = _detectDebugTraceCheckBox.Checked;
            preferences.HideTrace = _hideTraceCheckBox.Checked;
            preferences.Save();

            // Setting DialogResult tells a caller of ShowDialog that the changes were accepted;
            // the Cancel button returns Cancel without running this handler.
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
