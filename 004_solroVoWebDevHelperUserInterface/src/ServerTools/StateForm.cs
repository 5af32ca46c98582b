/*
 * Shows a view state string in a three-tab dialog: the raw text with its length, a tree of the
 * serialized tokens and a tree of the decoded objects. The constructor parses the string once with
 * ObjectStateTokenDeserializer and, when possible, ObjectStateFormatter, and keeps the results in
 * _tokenList and _decodedObject. Each tree is filled later, after its view's handle exists,
 * through a BeginInvoke callback that clears its field afterwards. When the input is encrypted or
 * parsing throws, the message label replaces the parsed and decoded tabs.
 */
namespace solroVo.WebDevHelper.UserInterface.ServerTools {
  using System;
  using System.Collections;
  using System.Collections.Specialized;
  using System.ComponentModel;
  using System.Diagnostics;
  using System.Drawing;
  using System.Web.UI;
  using System.Windows.Forms;

  internal sealed class StateForm : Form {
    private const string TokenDescription =
@"ViewState is serialized using ObjectStateFormatter, which compactly stores a state graph into a
binary stream of tokens. Tokens are one of four types.

▪ Serializer tokens: Identify the format of the stream (eg. Version information).
▪ Control tokens: Indicate how the deserializer should interpret the next set of tokens.
▪ Metadata tokens: Provide meta-information about the content (eg. number of items in an array).
▪ Content tokens: The actual content such as strings and numbers.

Click Yes to visit my blog topics around view state.";

    /// <summary>
    /// Owns _tokenImageList, so disposing the form also releases the image list.
    /// </summary>
    private IContainer components = null;

    private TabPage _rawDataTab;
    private TabPage _decodedDataTab;
    private TextBox _sizeTextBox;
    private TextBox _rawTextBox;
    private TreeView _decodedTreeView;
    private TabControl _tabControl;
    private Label _sizeLabel;
    private Button _closeButton;
    private CheckBox _encryptedCheckBox;
    private TabPage _parsedDataTab;
    private TreeView _parsedDataTreeView;
    private GroupBox _legendGroupBox;
    private Label _serializerLabel;
    private PictureBox _serializerPictureBox;
    private PictureBox _metadataPictureBox;
    private Label _metadataLabel;
    private PictureBox _controlPictureBox;
    private Label _controlLabel;
    private PictureBox _contentPictureBox;
    private Label _contentLabel;
    private Label _messageLabel;
    private ImageList _tokenImageList;
    private LinkLabel _descriptionLinkLabel;

    /// <summary>
    /// Top-level TokenInfo entries from the parser, nested through Children; set back to null once
    /// the parsed tree is filled.
    /// </summary>
    private ArrayList _tokenList;
    /// <summary>
    /// Root of the decoded graph; stays null when the stream holds binary serialized data or
    /// decoding fails.
    /// </summary>
    private object _decodedObject;

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      _tabControl = new TabControl();
      _rawDataTab = new TabPage();
      _encryptedCheckBox = new CheckBox();
      _rawTextBox = new TextBox();
      _sizeTextBox = new TextBox();
      _sizeLabel = new Label();
      _parsedDataTab = new TabPage();
      _legendGroupBox = new GroupBox();
      _descriptionLinkLabel = new LinkLabel();
      _contentPictureBox = new PictureBox();
      _contentLabel = new Label();
      _metadataPictureBox = new PictureBox();
      _metadataLabel = new Label();
      _controlPictureBox = new PictureBox();
      _controlLabel = new Label();
      _serializerPictureBox = new PictureBox();
      _serializerLabel = new Label();
      _parsedDataTreeView = new TreeView();
      _tokenImageList = new ImageList(this.components);
      _decodedDataTab = new TabPage();
      _decodedTreeView = new TreeView();
      _closeButton = new Button();
      _messageLabel = new Label();
      _tabControl.SuspendLayout();
      _rawDataTab.SuspendLayout();
      _parsedDataTab.SuspendLayout();
      _legendGroupBox.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(_contentPictureBox)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(_metadataPictureBox)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(_controlPictureBox)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(_serializerPictureBox)).BeginInit();
      _decodedDataTab.SuspendLayout();
      this.SuspendLayout();
      //
      // _tabControl
      //
      _tabControl.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
                  | AnchorStyles.Left)
                  | AnchorStyles.Right));
      _tabControl.Controls.Add(_rawDataTab);
      _tabControl.Controls.Add(_parsedDataTab);
      _tabControl.Controls.Add(_decodedDataTab);
      _tabControl.Location = new Point(13, 13);
      _tabControl.Name = "_tabControl";
      _tabControl.SelectedIndex = 0;
      _tabControl.Size = new Size(487, 326);
      _tabControl.TabIndex = 0;
      //
      // _rawDataTab
      //
      _rawDataTab.Controls.Add(_encryptedCheckBox);
      _rawDataTab.Controls.Add(_rawTextBox);
      _rawDataTab.Controls.Add(_sizeTextBox);
      _rawDataTab.Controls.Add(_sizeLabel);
      _rawDataTab.Location = new Point(4, 22);
      _rawDataTab.Name = "_rawDataTab";
      _rawDataTab.Padding = new Padding(3);
      _rawDataTab.Size = new Size(479, 300);
      _rawDataTab.TabIndex = 0;
      _rawDataTab.Text = "Raw Data";
      //
      // _encryptedCheckBox
      //
      _encryptedCheckBox.AutoSize = true;
      _encryptedCheckBox.Enabled = false;
      _encryptedCheckBox.Location = new Point(388, 15);
      _encryptedCheckBox.Name = "_encryptedCheckBox";
      _encryptedCheckBox.Size = new Size(75, 17);
      _encryptedCheckBox.TabIndex = 2;
      _encryptedCheckBox.Text = "Encrypted";
      //
      // _rawTextBox
      //
      _rawTextBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
                  | AnchorStyles.Left)
                  | AnchorStyles.Right));
      _rawTextBox.Font = new Font("Lucida Console", 8F);
      _rawTextBox.Location = new Point(7, 40);
      _rawTextBox.Multiline = true;
      _rawTextBox.Name = "_rawTextBox";
      _rawTextBox.ReadOnly = true;
      _rawTextBox.ScrollBars = ScrollBars.Vertical;
      _rawTextBox.Size = new Size(466, 254);
      _rawTextBox.TabIndex = 3;
      //
      // _sizeTextBox
      //
      _sizeTextBox.Location = new Point(53, 13);
      _sizeTextBox.Name = "_sizeTextBox";
      _sizeTextBox.ReadOnly = true;
      _sizeTextBox.Size = new Size(274, 21);
      _sizeTextBox.TabIndex = 1;
      //
      // _sizeLabel
      //
      _sizeLabel.Location = new Point(6, 16);
      _sizeLabel.Name = "_sizeLabel";
      _sizeLabel.Size = new Size(63, 16);
      _sizeLabel.TabIndex = 0;
      _sizeLabel.Text = "Length:";
      //
      // _parsedDataTab
      //
      _parsedDataTab.Controls.Add(_legendGroupBox);
      _parsedDataTab.Controls.Add(_parsedDataTreeView);
      _parsedDataTab.Location = new Point(4, 22);
      _parsedDataTab.Name = "_parsedDataTab";
      _parsedDataTab.Size = new Size(479, 300);
      _parsedDataTab.TabIndex = 2;
      _parsedDataTab.Text = "Parsed Data";
      //
      // _legendGroupBox
      //
      _legendGroupBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
      _legendGroupBox.BackColor = SystemColors.Window;
      _legendGroupBox.Controls.Add(_descriptionLinkLabel);
      _legendGroupBox.Controls.Add(_contentPictureBox);
      _legendGroupBox.Controls.Add(_contentLabel);
      _legendGroupBox.Controls.Add(_metadataPictureBox);
      _legendGroupBox.Controls.Add(_metadataLabel);
      _legendGroupBox.Controls.Add(_controlPictureBox);
      _legendGroupBox.Controls.Add(_controlLabel);
      _legendGroupBox.Controls.Add(_serializerPictureBox);
      _legendGroupBox.Controls.Add(_serializerLabel);
      _legendGroupBox.Location = new Point(330, 8);
      _legendGroupBox.Name = "_legendGroupBox";
      _legendGroupBox.Size = new Size(128, 130);
      _legendGroupBox.TabIndex = 1;
      _legendGroupBox.TabStop = false;
      _legendGroupBox.Text = "Legend";
      //
      // _descriptionLinkLabel
      //
      _descriptionLinkLabel.AutoSize = true;
      _descriptionLinkLabel.LinkColor = Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(93)))), ((int)(((byte)(198)))));
      _descriptionLinkLabel.Location = new Point(6, 107);
      _descriptionLinkLabel.Name = "_descriptionLinkLabel";
      _descriptionLinkLabel.Size = new Size(72, 13);
      _descriptionLinkLabel.TabIndex = 8;
      _descriptionLinkLabel.TabStop = true;
      _descriptionLinkLabel.Text = "Description...";
      _descriptionLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(OnDescriptionLabelClicked);
      //
      // _contentPictureBox
      //
      _contentPictureBox.Location = new Point(6, 80);
      _contentPictureBox.Name = "_contentPictureBox";
      _contentPictureBox.Size = new Size(16, 16);
      _contentPictureBox.TabIndex = 7;
      _contentPictureBox.TabStop = false;
      //
      // _contentLabel
      //
      _contentLabel.AutoSize = true;
      _contentLabel.Location = new Point(27, 81);
      _contentLabel.Name = "_contentLabel";
      _contentLabel.Size = new Size(78, 13);
      _contentLabel.TabIndex = 7;
      _contentLabel.Text = "Content Token";
      //
      // _metadataPictureBox
      //
      _metadataPictureBox.Location = new Point(6, 60);
      _metadataPictureBox.Name = "_metadataPictureBox";
      _metadataPictureBox.Size = new Size(16, 16);
      _metadataPictureBox.TabIndex = 5;
      _metadataPictureBox.TabStop = false;
      //
      // _metadataLabel
      //
      _metadataLabel.AutoSize = true;
      _metadataLabel.Location = new Point(27, 61);
      _metadataLabel.Name = "_metadataLabel";
      _metadataLabel.Size = new Size(85, 13);
      _metadataLabel.TabIndex = 5;
      _metadataLabel.Text = "Metadata Token";
      //
      // _controlPictureBox
      //
      _controlPictureBox.Location = new Point(6, 40);
      _controlPictureBox.Name = "_controlPictureBox";
      _controlPictureBox.Size = new Size(16, 16);
      _controlPictureBox.TabIndex = 3;
      _controlPictureBox.TabStop = false;
      //
      // _controlLabel
      //
      _controlLabel.AutoSize = true;
      _controlLabel.Location = new Point(27, 41);
      _controlLabel.Name = "_controlLabel";
      _controlLabel.Size = new Size(74, 13);
      _controlLabel.TabIndex = 3;
      _controlLabel.Text = "Control Token";
      //
      // _serializerPictureBox
      //
      _serializerPictureBox.Location = new Point(6, 20);
      _serializerPictureBox.Name = "_serializerPictureBox";
      _serializerPictureBox.Size = new Size(16, 16);
      _serializerPictureBox.TabIndex = 1;
      _serializerPictureBox.TabStop = false;
      //
      // _serializerLabel
      //
      _serializerLabel.AutoSize = true;
      _serializerLabel.Location = new Point(27, 21);
      _serializerLabel.Name = "_serializerLabel";
      _serializerLabel.Size = new Size(82, 13);
      _serializerLabel.TabIndex = 1;
      _serializerLabel.Text = "Serializer Token";
      //
      // _parsedDataTreeView
      //
      _parsedDataTreeView.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                  | AnchorStyles.Left)
                  | AnchorStyles.Right)));
      _parsedDataTreeView.DrawMode = TreeViewDrawMode.OwnerDrawText;
      _parsedDataTreeView.HideSelection = false;
      _parsedDataTreeView.ImageIndex = 0;
      _parsedDataTreeView.ImageList = _tokenImageList;
      _parsedDataTreeView.Location = new Point(4, 3);
      _parsedDataTreeView.Name = "_parsedDataTreeView";
      _parsedDataTreeView.SelectedImageIndex = 0;
      _parsedDataTreeView.ShowNodeToolTips = true;
      _parsedDataTreeView.Size = new Size(472, 294);
      _parsedDataTreeView.TabIndex = 0;
      _parsedDataTreeView.DrawNode += new DrawTreeNodeEventHandler(OnParseDataTreeDrawNode);
      //
      // _tokenImageList
      //
      _tokenImageList.ColorDepth = ColorDepth.Depth32Bit;
      _tokenImageList.ImageSize = new Size(16, 16);
      _tokenImageList.TransparentColor = Color.White;
      //
      // _decodedDataTab
      //
      _decodedDataTab.Controls.Add(_decodedTreeView);
      _decodedDataTab.Location = new Point(4, 22);
      _decodedDataTab.Name = "_decodedDataTab";
      _decodedDataTab.Padding = new Padding(3);
      _decodedDataTab.Size = new Size(479, 300);
      _decodedDataTab.TabIndex = 1;
      _decodedDataTab.Text = "Decoded Data";
      //
      // _decodedTreeView
      //
      _decodedTreeView.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                  | AnchorStyles.Left)
                  | AnchorStyles.Right)));
      _decodedTreeView.Location = new Point(7, 7);
      _decodedTreeView.Name = "_decodedTreeView";
      _decodedTreeView.Size = new Size(452, 253);
      _decodedTreeView.TabIndex = 0;
      _decodedTreeView.ShowNodeToolTips = true;
      //
      // _closeButton
      //
      _closeButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
      _closeButton.DialogResult = DialogResult.Cancel;
      _closeButton.Location = new Point(425, 345);
      _closeButton.Name = "_closeButton";
      _closeButton.Size = new Size(75, 23);
      _closeButton.TabIndex = 1;
      _closeButton.Text = "Close";
      //
      // _messageLabel
      //
      _messageLabel.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left)
                  | AnchorStyles.Right)));
      _messageLabel.ForeColor = System.Drawing.Color.Red;
      _messageLabel.Location = new System.Drawing.Point(12, 342);
      _messageLabel.Name = "_messageLabel";
      _messageLabel.Size = new Size(403, 28);
      _messageLabel.TabIndex = 2;
      _messageLabel.Visible = false;
      //
      // StateForm
      //
      this.AcceptButton = _closeButton;
      this.AutoScaleDimensions = new SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.CancelButton = _closeButton;
      this.ClientSize = new Size(512, 373);
      this.Controls.Add(_messageLabel);
      this.Controls.Add(_closeButton);
      this.Controls.Add(_tabControl);
      this.Font = new Font("Tahoma", 8.25F);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.MinimumSize = new Size(520, 400);
      this.Name = "StateForm";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.SizeGripStyle = SizeGripStyle.Show;
      this.StartPosition = FormStartPosition.CenterParent;
      this.Text = "ViewState Viewer";
      _tabControl.ResumeLayout(false);
      _rawDataTab.ResumeLayout(false);
      _rawDataTab.PerformLayout();
      _parsedDataTab.ResumeLayout(false);
      _legendGroupBox.ResumeLayout(false);
      _legendGroupBox.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(_contentPictureBox)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(_metadataPictureBox)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(_controlPictureBox)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(_serializerPictureBox)).EndInit();
      _decodedDataTab.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    /// <summary>
    /// length counts Base64 characters, while tokenLength receives the decoded byte count from the
    /// parser. An empty, unencrypted string sets no message, so both tabs stay but no fill handlers
    /// are attached.
    /// </summary>
    public StateForm(string stateData, bool encrypted) {
      InitializeComponent();

      int length = stateData.Length;
      int tokenLength = 0;

      if (!encrypted) {
        if (stateData.Length != 0) {
          try {
            ObjectStateTokenDeserializer parser = new ObjectStateTokenDeserializer();
            _tokenList = parser.Deserialize(stateData, out tokenLength);

            // The framework's formatter creates binary serialized objects of whatever types the
            // page's author wrote into the view state, so such view state is only parsed.
            if (!parser.HasBinarySerializedData) {
              ObjectStateFormatter formatter = new ObjectStateFormatter();
              _decodedObject = formatter.Deserialize(stateData);
            }
          }
          catch {
            _messageLabel.Text = "There was an unknown error parsing and decoding the viewstate.";
          }
        }
      }
      else {
        _messageLabel.Text = "Set ViewStateEncryptionMode to 'Never' in the Page directive temporarily to enable parsing and decoding.";
      }

      // A non-empty message is the single failure signal shared by the encrypted branch and the
      // catch block.
      if (_messageLabel.Text.Length != 0) {
        _messageLabel.Visible = true;
        _tabControl.TabPages.Remove(_parsedDataTab);
        _tabControl.TabPages.Remove(_decodedDataTab);
      }
      else {
        if (_tokenList != null) {
          // Filling is deferred until the tree view has a window handle, so nodes are added to a
          // live control.
          _parsedDataTreeView.HandleCreated += new EventHandler(this.OnParsedDataTreeHandleCreated);
        }
        if (_decodedObject != null) {
          _decodedTreeView.HandleCreated += new EventHandler(OnDecodedTreeHandleCreated);
        }
      }

      // For example, 100 characters decoding to 75 bytes reads "100 characters (Base64-encoding of
      // 75 bytes)"; when nothing was parsed, tokenLength stays 0 and the suffix is omitted.
      string size = length + " characters";
      if (tokenLength != 0) {
        size += " (Base64-encoding of " + tokenLength + " bytes)";
      }

      _rawTextBox.Text = stateData;
      _sizeTextBox.Text = size;
      _encryptedCheckBox.Checked = encrypted;
    }

    private void OnDecodedTreeHandleCreated(object sender, EventArgs e) {
      if (_decodedObject != null) {
        // Posting the work lets the HandleCreated event return before the tree is populated.
        BeginInvoke(new MethodInvoker(this.ProcessObject));
      }
    }

    private void OnDescriptionLabelClicked(object sender, LinkLabelLinkClickedEventArgs e) {
      DialogResult res = MessageBox.Show(this, TokenDescription, "ObjectStateFormatter Token Overview", MessageBoxButtons.YesNo, MessageBoxIcon.Information);
      if (res == DialogResult.Yes) {
        Process.Start("http://blog.example/ViewStateNotes.aspx");
      }
    }

    private void OnParseDataTreeDrawNode(object sender, DrawTreeNodeEventArgs e) {
      // With OwnerDrawText, Bounds covers only the text, so the icon is drawn one indent to the
      // left of it; with Left 40 and Indent 19, it lands at x 22.
      _tokenImageList.Draw(e.Graphics, e.Bounds.Left - _parsedDataTreeView.Indent + 1, e.Bounds.Top, e.Node.ImageIndex);
      e.DrawDefault = true;
    }

    private void OnParsedDataTreeHandleCreated(object sender, EventArgs e) {
      if (_tokenList != null) {
        BeginInvoke(new MethodInvoker(this.ProcessTokenList));
      }
    }

    /// <summary>
    /// Clearing the field afterwards keeps a second HandleCreated from adding the nodes again.
    /// </summary>
    private void ProcessObject() {
      if (_decodedObject != null) {
        ProcessObjectCore(null, _decodedObject, true, null);
        _decodedObject = null;
      }
    }

    private void ProcessObjectCore(TreeNode parentNode, object data) {
      ProcessObjectCore(parentNode, data, false, null);
    }

    /// <summary>
    /// Builds one node for data, recursing into containers, then attaches it to parentNode or to
    /// the tree root. IndexedString is tested before string, and Pair before the generic cases, so
    /// each gets its own label. When name is given, it wraps the text, for example "ViewState
    /// [Pair]".
    /// </summary>
    private void ProcessObjectCore(TreeNode parentNode, object data, bool topLevel, string name) {
      TreeNode node = null;

      if (data == null) {
        node = new TreeNode("<null>");
      }
      else if (data is Pair) {
        Pair pair = (Pair)data;

        node = new TreeNode("Pair");
        // At the top level, the Pair's two halves are labelled as view state and control state.
        if (topLevel) {
          ProcessObjectCore(node, pair.First, false, "ViewState");
          ProcessObjectCore(node, pair.Second, false, "ControlState");
        }
        else {
          ProcessObjectCore(node, pair.First);
          ProcessObjectCore(node, pair.Second);
        }
      }
      else if (data is Triplet) {
        Triplet triplet = (Triplet)data;

        node = new TreeNode("Triplet");
        ProcessObjectCore(node, triplet.First);
        ProcessObjectCore(node, triplet.Second);
        ProcessObjectCore(node, triplet.Third);
      }
      else if (data is bool) {
        node = new TreeNode("Boolean: " + (bool)data);
      }
      else if (data is int) {
        node = new TreeNode("Integer: " + (int)data);
      }
      else if (data is IndexedString) {
        node = new TreeNode("IndexedString: \"" + ((IndexedString)data).Value + "\"");
      }
      else if (data is string) {
        node = new TreeNode("String: \"" + (string)data + "\"");
      }
      else if (data is Type) {
        node = new TreeNode("Type: " + ((Type)data).FullName);
      }
      else if ((data is ArrayList) || (data is Array)) {
        // ArrayList and arrays both implement ICollection, so one loop covers both, with the count
        // shown in the label.
        ICollection list = (ICollection)data;
        node = new TreeNode(data.GetType().Name + " (" + list.Count + " items)");

        foreach (object item in list) {
          ProcessObjectCore(node, item);
        }
      }
      else if ((data is Hashtable) || (data is HybridDictionary)) {
        IDictionary dictionary = (IDictionary)data;
        node = new TreeNode(data.GetType().Name + " (" + dictionary.Count + " items)");

        foreach (DictionaryEntry entry in dictionary) {
          // Each entry becomes a node titled with its key, and the entry's value is added as that
          // node's child.
          TreeNode subNode = new TreeNode(entry.Key.ToString());
          ProcessObjectCore(subNode, entry.Value);
          node.Nodes.Add(subNode);
        }
      }
      else {
        // As a fallback, any type whose converter can produce a string is shown as its type name
        // followed directly by the quoted converted text.
        TypeConverter c = TypeDescriptor.GetConverter(data);
        if ((c != null) && (c.CanConvertTo(typeof(string)))) {
          node = new TreeNode(data.GetType().Name + "\"" + c.ConvertToString(data) + "\"");
        }
        else {
          node = new TreeNode("Unknown Type (" + data.GetType().FullName + ")");
        }
      }

      if (name != null) {
        node.Text = name + " [" + node.Text + "]";
      }

      if (parentNode == null) {
        _decodedTreeView.Nodes.Add(node);
      }
      else {
        parentNode.Nodes.Add(node);
      }

      // Only the root node is expanded; deeper levels start collapsed.
      if (topLevel) {
        node.Expand();
      }
    }

    private void ProcessTokenList() {
      if (_tokenList != null) {
        // ImageSize is 16x16, so the strip is split into 16-pixel images. Index 0 is serializer, 1
        // control, 2 metadata and 3 content, and (int)info.Type must match this order.
        _tokenImageList.Images.AddStrip(BHOResources.StateLegend);

        _serializerPictureBox.Image = _tokenImageList.Images[0];
        _controlPictureBox.Image = _tokenImageList.Images[1];
        _metadataPictureBox.Image = _tokenImageList.Images[2];
        _contentPictureBox.Image = _tokenImageList.Images[3];

        ProcessTokenList(null, _tokenList);

        _tokenList = null;
      }
    }

    /// <summary>
    /// Recurses depth-first, so a token's children are attached before the token's own node is
    /// added to its parent.
    /// </summary>
    private void ProcessTokenList(TreeNode parentNode, ICollection tokens) {
      foreach (TokenInfo info in tokens) {
        TreeNode node = new TreeNode(info.Text, (int)info.Type, (int)info.Type);

        // A token with children also shows the size of its whole subtree, for example "Token Size:
        // 3; Token Tree Size: 20".
        string tip = "Token Size: " + info.Size;

        ICollection collection = info.Children;
        if (collection != null) {
          ProcessTokenList(node, collection);

          tip += "; Token Tree Size: " + info.TotalSize;
        }

        node.ToolTipText = tip;

        if (parentNode == null) {
          _parsedDataTreeView.Nodes.Add(node);
        }
        else {
          parentNode.Nodes.Add(node);
        }
      }
    }
  }
}
