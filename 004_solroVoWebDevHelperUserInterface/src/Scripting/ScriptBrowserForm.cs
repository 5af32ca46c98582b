using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace solroVo.WebDevHelper.Scripting
{
    /// <summary>
    /// Shows a scriptable object as a tree of its members: each node gives the member's name,
    /// its kind (the class name of its value) and, for simple values, the value. Members are read
    /// through TypeDescriptor, which serves a COM IDispatch object, an ICustomTypeDescriptor and a
    /// plain managed object alike; an object's members are read when its node is first expanded.
    /// </summary>
    internal sealed class ScriptBrowserForm : Form
    {
        private TreeView _memberTreeView;
        private Button _closeButton;

        public ScriptBrowserForm(object rootObject)
        {
            InitializeComponent();

            TreeNode rootNode = CreateNode(TypeDescriptor.GetClassName(rootObject), rootObject);
            _memberTreeView.Nodes.Add(rootNode);
            AddMembers(rootNode);
            rootNode.Expand();
        }

        private void InitializeComponent()
        {
            _memberTreeView = new TreeView();
            _closeButton = new Button();
            SuspendLayout();
            //
            // _memberTreeView
            //
            _memberTreeView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _memberTreeView.HideSelection = false;
            _memberTreeView.Location = new Point(12, 12);
            _memberTreeView.Name = "_memberTreeView";
            _memberTreeView.Size = new Size(476, 347);
            _memberTreeView.TabIndex = 0;
            _memberTreeView.BeforeExpand += new TreeViewCancelEventHandler(OnMemberTreeViewBeforeExpand);
            //
            // _closeButton
            //
            _closeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            _closeButton.DialogResult = DialogResult.Cancel;
            _closeButton.Location = new Point(413, 368);
            _closeButton.Name = "_closeButton";
            _closeButton.Size = new Size(75, 23);
            _closeButton.TabIndex = 1;
            _closeButton.Text = "Close";
            //
            // ScriptBrowserForm
            //
            CancelButton = _closeButton;
            ClientSize = new Size(500, 403);
            Controls.Add(_memberTreeView);
            Controls.Add(_closeButton);
            Font = new Font("Tahoma", 8.25F);
            MinimizeBox = false;
            Name = "ScriptBrowserForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Script Class Browser";
            ResumeLayout(false);
        }

        /// <summary>
        /// A node for an object that has members gets one empty child, so it can be expanded; the
        /// members replace it on the first expansion.
        /// </summary>
        private static TreeNode CreateNode(string text, object value)
        {
            TreeNode node = new TreeNode(text);
            if (!IsSimple(value))
            {
                node.Tag = value;
                node.Nodes.Add(new TreeNode());
            }
            return node;
        }

        private static bool IsSimple(object value)
        {
            return value == null || value is string || value is decimal || value is DateTime || value is Enum || value.GetType().IsPrimitive;
        }

        private void OnMemberTreeViewBeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            AddMembers(e.Node);
        }

        /// <summary>
        /// Replaces the empty child of a node not yet expanded with the members of its object.
        /// </summary>
        private static void AddMembers(TreeNode node)
        {
            if (node.Tag == null)
            {
                return;
            }

            object value = node.Tag;
            node.Tag = null;
            node.Nodes.Clear();

            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(value).Sort();
            foreach (PropertyDescriptor property in properties)
            {
                object memberValue;
                string kind;
                try
                {
                    memberValue = property.GetValue(value);
                    kind = (memberValue == null) ? property.PropertyType.FullName : TypeDescriptor.GetClassName(memberValue);
                }
                catch (Exception ex)
                {
                    // A member that fails to read shows why, as its value.
                    memberValue = ex.GetBaseException().Message;
                    kind = property.PropertyType.FullName;
                }

                string text = property.Name + " [" + kind + "]";
                if (IsSimple(memberValue))
                {
                    text += " = " + ((memberValue == null) ? "null" : memberValue.ToString());
                }
                node.Nodes.Add(CreateNode(text, memberValue));
            }
        }
    }
}
