/*
 * Browses the document's node tree from a tool window. Every list of nodes, whether all of them,
 * the selection, a node's parents or those found by id or tag, goes through ShowNodes and
 * AddNodes. These build tree nodes tagged with each node's unique id and load children only when a
 * node is expanded. Selecting a tree node calls ShowDetails, which asks the document for that id's
 * attributes, style, markup and layout, and can highlight the node in the page.
 * UpdateUserInterface gets the document again from the bar site and resets the view; the handlers
 * that query the page use the document it stores.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace solroVo.WebDevHelper.UserInterface.PageTools {
    /// <summary>
    /// Shows the document's nodes as a tree (all of them, those of an id or tag, those of the
    /// selection, or a node's parents) and the selected node's attributes, style, markup and
    /// layout. The bar refreshes it when the page changes.
    /// </summary>
    internal sealed class PageInspectorForm : BHOChildForm {

        //--- Fields ---

        private Interop.IBHODocument _document;
        /// <summary>
        /// Unique id of the node now highlighted in the page, or null; Highlight uses it to turn
        /// the previous highlight off before setting a new one.
        /// </summary>
        private string _highlightedID;
        /// <summary>
        /// Bold copy of the attribute list's font, created in InitializeComponent and disposed in
        /// OnClosed, used to mark specified attributes.
        /// </summary>
        private Font _specifiedFont;

        private FlowLayoutPanel _toolPanel;
        private Button _allNodesButton;
        private Button _selectionButton;
        private Button _parentsButton;
        private ComboBox _filterTypeComboBox;
        private TextBox _filterTextBox;
        private Button _findButton;
        private CheckBox _highlightCheckBox;
        private SplitContainer _splitContainer;
        private TreeView _nodesTreeView;
        private TabControl _detailsTabControl;
        private ListView _attributesListView;
        private ListView _styleListView;
        private CheckBox _currentStyleCheckBox;
        private TextBox _markupTextBox;
        private ListView _layoutListView;

        //--- Constructors ---

        public PageInspectorForm(BHOUserInterface owner) : base(owner) {
            // The controls must exist before UpdateUserInterface, which fills the tree from the
            // current page.
            InitializeComponent();
            UpdateUserInterface(true);
        }

        //--- Methods ---

        /// <summary>
        /// Nodes with children get a placeholder child holding their child list, which is read
        /// when the node is first expanded.
        /// </summary>
        private void AddNodes(TreeNodeCollection treeNodes, Interop.IBHODocumentNodes nodes) {
            int count;
            // The node list is read like a cursor: GetInfo reads the current node and Next moves
            // on. If the count can't be read, nothing is added.
            if (nodes.GetCount(out count) != Interop.S_OK) {
                return;
            }
            for (int i = 0; i < count; i++) {
                string name;
                string id;
                string uniqueID;
                string cssClass;
                int hasChildren;
                // Real tree nodes carry the unique id string in Tag, which GetSelectedID casts;
                // placeholders carry the child list instead.
                if (nodes.GetInfo(out name, out id, out uniqueID, out cssClass, out hasChildren) == Interop.S_OK) {
                    TreeNode treeNode = new TreeNode(GetNodeText(name, id, cssClass));
                    treeNode.Tag = uniqueID;
                    Interop.IBHODocumentNodes children;
                    // The placeholder makes the expand box appear without reading the children
                    // yet.
                    if ((hasChildren != Interop.FALSE) && (nodes.GetChildren(out children) == Interop.S_OK) && (children != null)) {
                        TreeNode placeholder = new TreeNode();
                        placeholder.Tag = children;
                        treeNode.Nodes.Add(placeholder);
                    }
                    treeNodes.Add(treeNode);
                }
                // Next runs even when GetInfo fails, so an unreadable node is skipped and the rest
                // are still listed.
                nodes.Next();
            }
        }

        private void FillList(ListView listView, NameValueSet set, bool markSpecified) {
            listView.BeginUpdate();
            listView.Items.Clear();
            ArrayList names = new ArrayList(set.Items.Keys);
            // Names are sorted without regard to case, so Width, align and ID are listed as align,
            // ID, Width.
            names.Sort(StringComparer.OrdinalIgnoreCase);
            foreach (string name in names) {
                ListViewItem item = new ListViewItem(new string[] { name, (string)set.Items[name] });
                if (markSpecified && set.IsSpecified(name)) {
                    item.Font = _specifiedFont;
                }
                listView.Items.Add(item);
            }
            listView.EndUpdate();
        }

        /// <summary>
        /// For example, div with id main and class box gives &lt;div id="main" class="box"&gt;; an
        /// empty id or class is left out.
        /// </summary>
        private static string GetNodeText(string name, string id, string cssClass) {
            string text = "<" + name;
            if (!string.IsNullOrEmpty(id)) {
                text += " id=\"" + id + "\"";
            }
            if (!string.IsNullOrEmpty(cssClass)) {
                text += " class=\"" + cssClass + "\"";
            }
            return text + ">";
        }

        private string GetSelectedID() {
            return (_nodesTreeView.SelectedNode != null) ? (string)_nodesTreeView.SelectedNode.Tag : null;
        }

        private void Highlight(string id) {
            if (_highlightedID != null) {
                // Only the node recorded in _highlightedID is turned off; passing null just clears
                // the highlight.
                _document.HighlightNode(_highlightedID, Interop.FALSE);
                _highlightedID = null;
            }
            if (id != null) {
                _document.HighlightNode(id, Interop.TRUE);
                _highlightedID = id;
            }
        }

        private void OnAfterSelectNode(object sender, TreeViewEventArgs e) {
            ShowDetails();
            if (_highlightCheckBox.Checked) {
                Highlight(GetSelectedID());
            }
        }

        private void OnBeforeExpandNode(object sender, TreeViewCancelEventArgs e) {
            // Only a node still holding its single placeholder is filled. Once it has been
            // expanded, its real children no longer match, so later expansions keep them.
            if ((e.Node.Nodes.Count == 1) && (e.Node.Nodes[0].Tag is Interop.IBHODocumentNodes)) {
                Interop.IBHODocumentNodes children = (Interop.IBHODocumentNodes)e.Node.Nodes[0].Tag;
                _nodesTreeView.BeginUpdate();
                e.Node.Nodes.Clear();
                AddNodes(e.Node.Nodes, children);
                _nodesTreeView.EndUpdate();
            }
        }

        private void OnClickAllNodes(object sender, EventArgs e) {
            Interop.IBHODocumentNodes nodes;
            ShowNodes(_document.GetNodes(out nodes), nodes);
        }

        private void OnClickFind(object sender, EventArgs e) {
            // An empty or blank filter shows all nodes instead of searching.
            if (_filterTextBox.Text.Trim().Length == 0) {
                OnClickAllNodes(sender, e);
                return;
            }
            // Combo index 1 is Tag; any other index searches by ID.
            int filterType = (_filterTypeComboBox.SelectedIndex == 1) ? Interop.NODE_FILTER_TAG : Interop.NODE_FILTER_ID;
            Interop.IBHODocumentNodes nodes;
            ShowNodes(_document.GetFilteredNodes(_filterTextBox.Text.Trim(), filterType, out nodes), nodes);
        }

        private void OnHighlightChanged(object sender, EventArgs e) {
            Highlight(_highlightCheckBox.Checked ? GetSelectedID() : null);
        }

        private void OnClickParents(object sender, EventArgs e) {
            string id = GetSelectedID();
            if (id != null) {
                Interop.IBHODocumentNodes nodes;
                ShowNodes(_document.GetParentNodes(id, out nodes), nodes);
            }
        }

        private void OnClickSelection(object sender, EventArgs e) {
            Interop.IBHODocumentNodes nodes;
            ShowNodes(_document.GetSelectionNodes(out nodes), nodes);
        }

        private void OnFilterKeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Enter) {
                OnClickFind(sender, e);
                // Keeps the Enter key from reaching the text box once the search has run.
                e.SuppressKeyPress = true;
            }
        }

        protected override void OnClosed(EventArgs e) {
            // Highlight calls into the document, so it is skipped when no page was available.
            if (_document != null) {
                Highlight(null);
            }
            _specifiedFont.Dispose();
            base.OnClosed(e);
        }

        /// <summary>
        /// Shows the selected node's attributes (the specified ones in bold), style, markup and
        /// layout; whatever the document can't give stays empty.
        /// </summary>
        private void ShowDetails() {
            string id = GetSelectedID();
            // Parents needs a selected node to start from.
            _parentsButton.Enabled = (id != null);
            // With no selected id these sets stay empty, so the lists below are cleared.
            NameValueSet attributes = new NameValueSet();
            NameValueSet style = new NameValueSet();
            NameValueSet layout = new NameValueSet();
            string markup = null;
            if (id != null) {
                _document.GetAttributes(id, attributes);
                // The Current style check box chooses which style the document returns; toggling
                // it runs this method again.
                _document.GetStyleAttributes(id, _currentStyleCheckBox.Checked ? Interop.TRUE : Interop.FALSE, style);
                // Markup from a failed call is dropped, so the box shows empty.
                if (_document.GetMarkup(id, out markup) != Interop.S_OK) {
                    markup = null;
                }
                _document.GetLayoutInformation(id, layout);
            }
            FillList(_attributesListView, attributes, true);
            FillList(_styleListView, style, false);
            _markupTextBox.Text = markup ?? string.Empty;
            FillList(_layoutListView, layout, false);
        }

        /// <summary>
        /// result is the HRESULT of the call that produced nodes; on failure or null nodes the tree
        /// is only cleared.
        /// </summary>
        private void ShowNodes(int result, Interop.IBHODocumentNodes nodes) {
            _highlightedID = null;
            _nodesTreeView.BeginUpdate();
            _nodesTreeView.Nodes.Clear();
            if ((result == Interop.S_OK) && (nodes != null)) {
                AddNodes(_nodesTreeView.Nodes, nodes);
            }
            _nodesTreeView.EndUpdate();
            // Clearing the tree leaves no selection, so this empties the detail lists.
            ShowDetails();
        }

        /// <summary>
        /// Gets the document again and shows all its nodes, or nothing when there is no page.
        /// </summary>
        protected internal override void UpdateUserInterface(bool documentAvailable) {
            // The previous document is dropped each time, and a new one is requested from BarSite
            // only when the bar reports a page.
            _document = null;
            if (documentAvailable) {
                Interop.IBHODocument document;
                if ((BHOUserInterface.BarSite.GetDocument(out document) == Interop.S_OK) && (document != null)) {
                    _document = document;
                }
            }
            // Without a document the tools and details are disabled, so their handlers don't run
            // while _document is null.
            _toolPanel.Enabled = (_document != null);
            _detailsTabControl.Enabled = (_document != null);
            if (_document != null) {
                OnClickAllNodes(this, EventArgs.Empty);
            }
            else {
                _nodesTreeView.Nodes.Clear();
                ShowDetails();
            }
        }

        /// <summary>
        /// Needs _toolPanel to exist, so InitializeComponent creates the panel before any button.
        /// </summary>
        private Button CreateButton(string text, EventHandler handler) {
            Button button = new Button();
            button.AutoSize = true;
            button.Text = text;
            button.Click += handler;
            _toolPanel.Controls.Add(button);
            return button;
        }

        private static ListView CreateListView(TabPage page) {
            ListView listView = new ListView();
            listView.Dock = DockStyle.Fill;
            listView.View = View.Details;
            listView.FullRowSelect = true;
            listView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            listView.Columns.Add("Name", 140);
            listView.Columns.Add("Value", 220);
            page.Controls.Add(listView);
            return listView;
        }

        /// <summary>
        /// The split container is added to the form before the tool panel, so the Fill-docked
        /// container takes the space under the Top-docked panel.
        /// </summary>
        private void InitializeComponent() {
            _toolPanel = new FlowLayoutPanel();
            _toolPanel.AutoSize = true;
            _toolPanel.Dock = DockStyle.Top;
            _toolPanel.WrapContents = false;
            _allNodesButton = CreateButton("All Nodes", new EventHandler(OnClickAllNodes));
            _selectionButton = CreateButton("Selection", new EventHandler(OnClickSelection));
            _parentsButton = CreateButton("Parents", new EventHandler(OnClickParents));
            _filterTypeComboBox = new ComboBox();
            _filterTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            _filterTypeComboBox.Items.AddRange(new object[] { "ID", "Tag" });
            _filterTypeComboBox.SelectedIndex = 0;
            _filterTypeComboBox.Width = 60;
            _toolPanel.Controls.Add(_filterTypeComboBox);
            _filterTextBox = new TextBox();
            _filterTextBox.Width = 140;
            _filterTextBox.KeyDown += new KeyEventHandler(OnFilterKeyDown);
            _toolPanel.Controls.Add(_filterTextBox);
            _findButton = CreateButton("Find", new EventHandler(OnClickFind));
            _highlightCheckBox = new CheckBox();
            _highlightCheckBox.Appearance = Appearance.Button;
            _highlightCheckBox.AutoSize = true;
            _highlightCheckBox.Text = "Highlight";
            _highlightCheckBox.CheckedChanged += new EventHandler(OnHighlightChanged);
            _toolPanel.Controls.Add(_highlightCheckBox);

            _nodesTreeView = new TreeView();
            _nodesTreeView.Dock = DockStyle.Fill;
            _nodesTreeView.HideSelection = false;
            _nodesTreeView.BeforeExpand += new TreeViewCancelEventHandler(OnBeforeExpandNode);
            _nodesTreeView.AfterSelect += new TreeViewEventHandler(OnAfterSelectNode);

            TabPage attributesPage = new TabPage("Attributes");
            _attributesListView = CreateListView(attributesPage);
            _specifiedFont = new Font(_attributesListView.Font, FontStyle.Bold);

            TabPage stylePage = new TabPage("Style");
            _styleListView = CreateListView(stylePage);
            _currentStyleCheckBox = new CheckBox();
            _currentStyleCheckBox.Dock = DockStyle.Top;
            _currentStyleCheckBox.Text = "Current style";
            _currentStyleCheckBox.CheckedChanged += delegate { ShowDetails(); };
            stylePage.Controls.Add(_currentStyleCheckBox);

            TabPage markupPage = new TabPage("Markup");
            _markupTextBox = new TextBox();
            _markupTextBox.Dock = DockStyle.Fill;
            _markupTextBox.Multiline = true;
            _markupTextBox.ReadOnly = true;
            _markupTextBox.ScrollBars = ScrollBars.Both;
            _markupTextBox.WordWrap = false;
            markupPage.Controls.Add(_markupTextBox);

            TabPage layoutPage = new TabPage("Layout");
            _layoutListView = CreateListView(layoutPage);

            _detailsTabControl = new TabControl();
            _detailsTabControl.Dock = DockStyle.Fill;
            _detailsTabControl.TabPages.AddRange(new TabPage[] { attributesPage, stylePage, markupPage, layoutPage });

            _splitContainer = new SplitContainer();
            _splitContainer.Dock = DockStyle.Fill;
            _splitContainer.Panel1.Controls.Add(_nodesTreeView);
            _splitContainer.Panel2.Controls.Add(_detailsTabControl);

            ClientSize = new Size(720, 480);
            Controls.Add(_splitContainer);
            Controls.Add(_toolPanel);
            _splitContainer.SplitterDistance = 300;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "DOM Inspector";
        }
    }
}
