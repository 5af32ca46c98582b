/*
 * Turns the Dictionary, ArrayList and scalar values that JsonReader returns into a fully expanded
 * TreeView. SetResponse rebuilds the tree from one root named Response, and CreateNode recurses
 * through members and items to build it.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows.Forms;

namespace solroVo.WebDevHelper.UserInterface.HttpTools
{
    /// <summary>
    /// Shows a value read by JsonReader as a tree: objects and arrays are nodes whose children are
    /// their members and items; strings, numbers, true/false and null are leaves showing the value.
    /// </summary>
    internal sealed class JsonView : UserControl
    {
        private TreeView _treeView;

        public JsonView()
        {
            _treeView = new TreeView();
            _treeView.Dock = DockStyle.Fill;
            _treeView.HideSelection = false;
            Controls.Add(_treeView);
        }

        private static TreeNode CreateNode(string name, object value)
        {
            // Dictionaries are tested before lists; child order is the dictionary's enumeration
            // order.
            IDictionary members = value as IDictionary;
            if (members != null)
            {
                // One member gives "Response {1 member}", three give "Response {3 members}".
                TreeNode node = new TreeNode(name + " {" + members.Count + (members.Count == 1 ? " member}" : " members}"));
                foreach (DictionaryEntry member in members)
                {
                    node.Nodes.Add(CreateNode((string)member.Key, member.Value));
                }
                return node;
            }

            IList items = value as IList;
            if (items != null)
            {
                TreeNode node = new TreeNode(name + " [" + items.Count + (items.Count == 1 ? " item]" : " items]"));
                for (int i = 0; i < items.Count; i++)
                {
                    // Array items are named by position: [0], [1] and so on.
                    node.Nodes.Add(CreateNode("[" + i + "]", items[i]));
                }
                return node;
            }

            string text;
            if (value == null)
            {
                text = "null";
            }
            else if (value is string)
            {
                // Quotes are added but nothing is escaped: the string a"b shows as "a"b".
                text = "\"" + value + "\"";
            }
            else if (value is bool)
            {
                text = ((bool)value) ? "true" : "false";
            }
            else
            {
                // Invariant culture, so a double 1.5 shows as 1.5 whatever the user's locale.
                text = Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            return new TreeNode(name + ": " + text);
        }

        public void SetResponse(object response)
        {
            // BeginUpdate and EndUpdate stop the tree from repainting while it is rebuilt and
            // expanded.
            _treeView.BeginUpdate();
            _treeView.Nodes.Clear();
            TreeNode root = CreateNode("Response", response);
            _treeView.Nodes.Add(root);
            root.ExpandAll();
            _treeView.SelectedNode = root;
            _treeView.EndUpdate();
        }
    }
}
