/*
 * Shows the HttpLogItem stored in the Tag of one item of the console's ListView, and steps to
 * neighbouring items of that same list. The constructor builds the controls, creates the response
 * viewers and starts at the list's first selected index (or 0). ShowLogItem fills every field,
 * then picks a viewer in the combo box, whose change handler builds the content view. The shown
 * view and the viewer that made it are kept as a pair, so the view is always released through that
 * viewer when it is replaced or the form closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace solroVo.WebDevHelper.UserInterface.HttpTools
{
    /// <summary>
    /// Shows one item of the HTTP log: its URL and status, the request headers and data, and the
    /// response headers and content through the response viewers that can show it. Previous and
    /// Next move through the items of the console's list view, selecting each there too.
    /// </summary>
    internal sealed class HttpLogForm : Form
    {
        private ListView _listView;
        /// <summary>
        /// Index into _listView.Items of the shown item; Previous and Next move it by one.
        /// </summary>
        private int _index;
        private HttpLogItem _logItem;
        /// <summary>
        /// Order matters: ShowLogItem selects the last viewer that can show an item, so later
        /// entries take precedence.
        /// </summary>
        private ResponseViewer[] _viewers;
        /// <summary>
        /// Null when the shown view is the fallback label, which no viewer created.
        /// </summary>
        private ResponseViewer _currentViewer;
        private Control _currentView;

        private TextBox _urlTextBox;
        private Label _statusLabel;
        private TabControl _tabControl;
        private TabPage _requestPage;
        private TabPage _responsePage;
        private ListView _requestHeadersListView;
        private ListView _requestDataListView;
        private TextBox _requestDataTextBox;
        private ListView _responseHeadersListView;
        private ComboBox _viewerComboBox;
        private Panel _viewerPanel;
        private Button _previousButton;
        private Button _nextButton;
        private Button _closeButton;

        public HttpLogForm(ListView listView)
        {
            InitializeComponent();

            _listView = listView;
            // Text comes first and PartialRendering last, so a response several viewers accept
            // opens in the most specific one.
            _viewers = new ResponseViewer[]
                {
                    new TextResponseViewer(),
                    new JsonResponseViewer(),
                    new ImageResponseViewer(),
                    new PartialRenderingResponseViewer()
                };

            // With no selection _index stays 0, so ShowLogItem reads the first item; the list view
            // must hold at least one item.
            if (listView.SelectedIndices.Count > 0)
            {
                _index = listView.SelectedIndices[0];
            }
            ShowLogItem();
        }

        private static ListView CreateListView(string nameText, string valueText)
        {
            ListView listView = new ListView();
            listView.Dock = DockStyle.Fill;
            listView.FullRowSelect = true;
            listView.HideSelection = false;
            listView.View = View.Details;
            listView.Columns.Add(nameText, 150);
            listView.Columns.Add(valueText, 480);
            return listView;
        }

        /// <summary>
        /// Controls added later are docked first in WinForms, so each title label, added after its
        /// panel's controls, takes the top edge and the Fill controls take the rest.
        /// FixedPanel.Panel1 keeps the headers 150 pixels high while resizing goes to the lower
        /// panel.
        /// </summary>
        private static SplitContainer CreateSplitContainer(TabPage page, string topText, Control top, string bottomText, Control[] bottom)
        {
            SplitContainer splitContainer = new SplitContainer();
            splitContainer.Dock = DockStyle.Fill;
            splitContainer.FixedPanel = FixedPanel.Panel1;
            splitContainer.Orientation = Orientation.Horizontal;
            splitContainer.Size = new Size(668, 422);
            splitContainer.SplitterDistance = 150;
            splitContainer.Panel1.Controls.Add(top);
            splitContainer.Panel1.Controls.Add(CreateTitleLabel(topText));
            splitContainer.Panel2.Controls.AddRange(bottom);
            splitContainer.Panel2.Controls.Add(CreateTitleLabel(bottomText));
            page.Controls.Add(splitContainer);
            return splitContainer;
        }

        private static Label CreateTitleLabel(string text)
        {
            Label label = new Label();
            label.Dock = DockStyle.Top;
            label.Height = 20;
            label.Text = text;
            label.TextAlign = ContentAlignment.MiddleLeft;
            return label;
        }

        /// <summary>
        /// Releases the shown view through the viewer that created it.
        /// </summary>
        private void DisposeCurrentView()
        {
            // The view is removed from the panel before disposal; both fields are then cleared, so
            // a second call does nothing.
            if (_currentView != null)
            {
                _viewerPanel.Controls.Remove(_currentView);
                if (_currentViewer != null)
                {
                    _currentViewer.DisposeView(_currentView);
                }
                else
                {
                    _currentView.Dispose();
                }
                _currentView = null;
                _currentViewer = null;
            }
        }

        private static void FillHeaders(ListView listView, HttpHeaderCollection headers)
        {
            listView.Items.Clear();
            foreach (HttpHeader header in headers)
            {
                listView.Items.Add(new ListViewItem(new string[] { header.Name, header.Value }));
            }
        }

        /// <summary>
        /// Builds the controls in code. The tab control opens on Response, and Close is both
        /// CancelButton and DialogResult.Cancel, so Esc closes the form. The request page's two
        /// Fill controls share one panel; ShowLogItem keeps just one of them visible.
        /// </summary>
        private void InitializeComponent()
        {
            _urlTextBox = new TextBox();
            _statusLabel = new Label();
            _tabControl = new TabControl();
            _requestPage = new TabPage("Request");
            _responsePage = new TabPage("Response");
            _requestHeadersListView = CreateListView("Header", "Value");
            _requestDataListView = CreateListView("Name", "Value");
            _requestDataTextBox = new TextBox();
            _responseHeadersListView = CreateListView("Header", "Value");
            _viewerComboBox = new ComboBox();
            _viewerPanel = new Panel();
            _previousButton = new Button();
            _nextButton = new Button();
            _closeButton = new Button();
            SuspendLayout();
            //
            // _urlTextBox
            //
            Label urlLabel = new Label();
            urlLabel.AutoSize = true;
            urlLabel.Location = new Point(12, 15);
            urlLabel.Text = "URL:";
            _urlTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            _urlTextBox.Location = new Point(60, 12);
            _urlTextBox.ReadOnly = true;
            _urlTextBox.Size = new Size(628, 21);
            _urlTextBox.TabIndex = 0;
            //
            // _statusLabel
            //
            _statusLabel.AutoSize = true;
            _statusLabel.Location = new Point(12, 42);
            //
            // _requestPage
            //
            _requestDataTextBox.Dock = DockStyle.Fill;
            _requestDataTextBox.Multiline = true;
            _requestDataTextBox.ReadOnly = true;
            _requestDataTextBox.ScrollBars = ScrollBars.Both;
            _requestDataTextBox.WordWrap = false;
            _requestDataTextBox.Font = new Font("Lucida Console", 8.25f);
            CreateSplitContainer(_requestPage, "Headers:", _requestHeadersListView, "Request Data:", new Control[] { _requestDataListView, _requestDataTextBox });
            //
            // _responsePage
            //
            _viewerPanel.Dock = DockStyle.Fill;
            Panel viewerBarPanel = new Panel();
            viewerBarPanel.Dock = DockStyle.Top;
            viewerBarPanel.Height = 28;
            Label viewerLabel = new Label();
            viewerLabel.AutoSize = true;
            viewerLabel.Location = new Point(0, 7);
            viewerLabel.Text = "View as:";
            _viewerComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            _viewerComboBox.Location = new Point(60, 3);
            _viewerComboBox.Size = new Size(160, 21);
            _viewerComboBox.SelectedIndexChanged += new EventHandler(OnViewerComboBoxSelectedIndexChanged);
            viewerBarPanel.Controls.Add(viewerLabel);
            viewerBarPanel.Controls.Add(_viewerComboBox);
            CreateSplitContainer(_responsePage, "Headers:", _responseHeadersListView, "Content:", new Control[] { _viewerPanel, viewerBarPanel });
            //
            // _tabControl
            //
            _tabControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _tabControl.Location = new Point(12, 64);
            _tabControl.Size = new Size(676, 448);
            _tabControl.TabIndex = 1;
            _tabControl.TabPages.Add(_requestPage);
            _tabControl.TabPages.Add(_responsePage);
            _tabControl.SelectedTab = _responsePage;
            //
            // _previousButton
            //
            _previousButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            _previousButton.Location = new Point(12, 522);
            _previousButton.Size = new Size(75, 23);
            _previousButton.TabIndex = 2;
            _previousButton.Text = "< Previous";
            _previousButton.Click += new EventHandler(OnPreviousButtonClick);
            //
            // _nextButton
            //
            _nextButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            _nextButton.Location = new Point(93, 522);
            _nextButton.Size = new Size(75, 23);
            _nextButton.TabIndex = 3;
            _nextButton.Text = "Next >";
            _nextButton.Click += new EventHandler(OnNextButtonClick);
            //
            // _closeButton
            //
            _closeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            _closeButton.DialogResult = DialogResult.Cancel;
            _closeButton.Location = new Point(613, 522);
            _closeButton.Size = new Size(75, 23);
            _closeButton.TabIndex = 4;
            _closeButton.Text = "Close";
            //
            // HttpLogForm
            //
            CancelButton = _closeButton;
            ClientSize = new Size(700, 557);
            Controls.Add(urlLabel);
            Controls.Add(_urlTextBox);
            Controls.Add(_statusLabel);
            Controls.Add(_tabControl);
            Controls.Add(_previousButton);
            Controls.Add(_nextButton);
            Controls.Add(_closeButton);
            Font = new Font("Tahoma", 8.25F);
            MinimizeBox = false;
            MinimumSize = new Size(400, 300);
            Name = "HttpLogForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "HTTP Log Details";
            ResumeLayout(false);
            PerformLayout();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Releases the last view through its viewer; the controls' own disposal would skip
            // DisposeView.
            DisposeCurrentView();
            base.OnFormClosed(e);
        }

        private void OnNextButtonClick(object sender, EventArgs e)
        {
            // Next is enabled only while a later item exists, so the index stays in range.
            SelectLogItem(_index + 1);
        }

        private void OnPreviousButtonClick(object sender, EventArgs e)
        {
            SelectLogItem(_index - 1);
        }

        private void OnViewerComboBoxSelectedIndexChanged(object sender, EventArgs e)
        {
            DisposeCurrentView();

            ResponseViewer viewer = (ResponseViewer)_viewerComboBox.SelectedItem;
            if (viewer != null)
            {
                // With nothing selected, only the old view is released and none is created.
                ShowView(viewer, viewer.CreateView(_logItem));
            }
        }

        /// <summary>
        /// Moves to the list view's item at the index and selects it there.
        /// </summary>
        private void SelectLogItem(int index)
        {
            _index = index;
            ListViewItem listViewItem = _listView.Items[index];
            // Selecting the item in the console's list keeps the console in step with the form;
            // EnsureVisible scrolls it into view.
            listViewItem.Selected = true;
            listViewItem.EnsureVisible();
            ShowLogItem();
        }

        private void ShowLogItem()
        {
            DisposeCurrentView();

            // The Tag must hold an HttpLogItem; any other value makes this cast throw.
            _logItem = (HttpLogItem)_listView.Items[_index].Tag;
            _urlTextBox.Text = _logItem.Url;
            _statusLabel.Text = "Status: " + _logItem.StatusCode;
            FillHeaders(_requestHeadersListView, _logItem.RequestHeaders);
            FillHeaders(_responseHeadersListView, _logItem.ResponseHeaders);

            // Form data shows as name/value pairs; other request data as it was sent.
            _requestDataListView.Items.Clear();
            if (_logItem.RequestDataItems.Count > 0)
            {
                // RequestDataItems alternates names and values. With 5 entries, i takes 0 and 2,
                // giving pairs (0,1) and (2,3); the unpaired fifth entry is not shown.
                for (int i = 0; i + 1 < _logItem.RequestDataItems.Count; i += 2)
                {
                    _requestDataListView.Items.Add(new ListViewItem(new string[] { (string)_logItem.RequestDataItems[i], (string)_logItem.RequestDataItems[i + 1] }));
                }
                _requestDataTextBox.Visible = false;
                _requestDataListView.Visible = true;
            }
            else
            {
                _requestDataTextBox.Text = (_logItem.RequestData == null) ? string.Empty : _logItem.RequestData;
                _requestDataListView.Visible = false;
                _requestDataTextBox.Visible = true;
            }

            // The most specific viewer that can show the response is chosen first; Text, the
            // general one, comes first in the list.
            _viewerComboBox.Items.Clear();
            foreach (ResponseViewer viewer in _viewers)
            {
                if (viewer.CanViewLogItem(_logItem))
                {
                    _viewerComboBox.Items.Add(viewer);
                }
            }
            _viewerComboBox.Enabled = (_viewerComboBox.Items.Count > 0);
            if (_viewerComboBox.Items.Count > 0)
            {
                // Setting SelectedIndex raises the combo's handler, which creates the view. If
                // Text and Json both accept the item, index 1, Json, is chosen.
                _viewerComboBox.SelectedIndex = _viewerComboBox.Items.Count - 1;
            }
            else
            {
                Label label = new Label();
                label.Text = "None of the viewers can show this response.";
                // A null viewer makes DisposeCurrentView dispose the label directly.
                ShowView(null, label);
            }

            _previousButton.Enabled = (_index > 0);
            // With 3 items at index 2, Next is disabled; at index 0, Previous is.
            _nextButton.Enabled = (_index < _listView.Items.Count - 1);
        }

        private void ShowView(ResponseViewer viewer, Control view)
        {
            // Callers release the previous view first; this only records and docks the new one.
            _currentViewer = viewer;
            _currentView = view;
            view.Dock = DockStyle.Fill;
            _viewerPanel.Controls.Add(view);
        }
    }
}
