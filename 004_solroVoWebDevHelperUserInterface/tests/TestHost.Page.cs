/*
 * Supplies the page side of the tests' fake browser host: image capture on TestSite, a tree of
 * TestNode elements, a TestNodes cursor over node lists, and the node, size and charset queries on
 * TestDocument. Tests build TestNode trees and put the roots in TestDocument.Nodes or Selection.
 * The code under test walks them through GetNodes, GetChildren and Next, then asks for details of
 * a node by its UniqueID. Return codes follow COM style: S_OK when a value is given, and E_FAIL or
 * E_NOTIMPL when the document can't give one.
 */
using System.Collections.Generic;
using System.Drawing;

namespace solroVo.WebDevHelper.UserInterface.Tests
{
    // Page information, nodes, layout and capture of the tests' own host.
    internal sealed partial class TestSite
    {
        /// <summary>
        /// True only between StartCaptureImage and EndCaptureImage; CaptureImage reports failure
        /// outside that span.
        /// </summary>
        public bool Capturing;
        /// <summary>
        /// Holds the last fComplete passed to CaptureImage, or -1 until it is first called.
        /// </summary>
        public int CaptureFullPage = -1;

        int Interop.IBHOUserInterfaceSite.StartCaptureImage()
        {
            Capturing = true;
            return Interop.S_OK;
        }

        /// <summary>
        /// Paints the whole area red through the hdc.
        /// </summary>
        int Interop.IBHOUserInterfaceSite.CaptureImage(int fComplete, System.IntPtr hdc, int nWidth, int nHeight, int offsetX, int offsetY)
        {
            // Records the flag and paints even when it then returns E_FAIL, so a test can see a
            // capture attempted outside Start and End.
            CaptureFullPage = fComplete;
            using (Graphics graphics = Graphics.FromHdc(hdc))
            {
                graphics.FillRectangle(Brushes.Red, 0, 0, nWidth, nHeight);
            }
            return Capturing ? Interop.S_OK : Interop.E_FAIL;
        }

        int Interop.IBHOUserInterfaceSite.EndCaptureImage()
        {
            Capturing = false;
            return Interop.S_OK;
        }
    }

    /// <summary>
    /// An element of the tests' own document. Attributes are name, value and "1" when specified.
    /// </summary>
    internal sealed class TestNode
    {
        private static int _count;

        public readonly string Name;
        public readonly string Id;
        /// <summary>
        /// Each node takes the next number from a counter shared by every node in the process, and
        /// children are built before the parent that receives them. For new TestNode("div", "a",
        /// new TestNode("span", "b")) after five earlier nodes, the span is uid6 and the div is
        /// uid7.
        /// </summary>
        public readonly string UniqueID = "uid" + (++_count);
        public readonly List<TestNode> Children = new List<TestNode>();
        public readonly List<string[]> Attributes = new List<string[]>();
        public readonly Dictionary<string, string> Style = new Dictionary<string, string>();
        public string Markup;
        public TestNode Parent;

        public TestNode(string name, string id, params TestNode[] children)
        {
            Name = name;
            Id = id;
            foreach (TestNode child in children)
            {
                // GetParentNodes walks up through Parent, so a node shows its ancestors only if it
                // was attached through this constructor.
                child.Parent = this;
                Children.Add(child);
            }
        }

        /// <summary>
        /// Yields this node and then its descendants depth first, in document order.
        /// </summary>
        public IEnumerable<TestNode> All()
        {
            yield return this;
            foreach (TestNode child in Children)
            {
                foreach (TestNode node in child.All())
                {
                    yield return node;
                }
            }
        }
    }

    /// <summary>
    /// A list of nodes read as a cursor.
    /// </summary>
    internal sealed class TestNodes : Interop.IBHODocumentNodes
    {
        private List<TestNode> _nodes;
        /// <summary>
        /// Starts at the first node. GetInfo and GetChildren read the node at this index, and only
        /// Next moves it.
        /// </summary>
        private int _index;

        public TestNodes(List<TestNode> nodes)
        {
            _nodes = nodes;
        }

        int Interop.IBHODocumentNodes.GetInfo(out string pbstrName, out string pbstrID, out string pbstrUniqueID, out string pbstrCSSClass, out int pfHasChildren)
        {
            // An empty list throws ArgumentOutOfRangeException here, so callers must check
            // GetCount before the first GetInfo.
            TestNode node = _nodes[_index];
            pbstrName = node.Name;
            pbstrID = node.Id;
            pbstrUniqueID = node.UniqueID;
            pbstrCSSClass = null;
            pfHasChildren = (node.Children.Count != 0) ? 1 : 0;
            return Interop.S_OK;
        }

        int Interop.IBHODocumentNodes.GetAttribute(string bstrName, out string pbstrValue) { pbstrValue = null; return TestSite.E_NOTIMPL; }
        int Interop.IBHODocumentNodes.GetText(out string pbstrText) { pbstrText = null; return TestSite.E_NOTIMPL; }

        int Interop.IBHODocumentNodes.GetChildren(out Interop.IBHODocumentNodes ppNodes)
        {
            // The new cursor wraps the child's own list, not a copy, and starts at that list's
            // first node.
            ppNodes = new TestNodes(_nodes[_index].Children);
            return Interop.S_OK;
        }

        int Interop.IBHODocumentNodes.Next()
        {
            _index++;
            // S_FALSE means the cursor has moved past the last node.
            return (_index < _nodes.Count) ? Interop.S_OK : Interop.S_FALSE;
        }

        int Interop.IBHODocumentNodes.GetCount(out int pnCount)
        {
            // Gives the total count of the list, whatever the cursor's position.
            pnCount = _nodes.Count;
            return Interop.S_OK;
        }
    }

    /// <summary>
    /// A charset left null or a size left empty is one the document can't give, like the MIME
    /// type, referrer, compatibility mode and file size.
    /// </summary>
    internal sealed partial class TestDocument
    {
        public string Charset;
        public Size PageSize;
        public Size ViewSize;
        public List<TestNode> Nodes = new List<TestNode>();
        public List<TestNode> Selection = new List<TestNode>();
        public string Highlighted;

        private static int GetSize(Size size, out int width, out int height)
        {
            width = size.Width;
            height = size.Height;
            // Size.IsEmpty is true only when width and height are both zero, so a size of 0 by 10
            // still returns S_OK. The out values are set either way.
            return size.IsEmpty ? Interop.E_FAIL : Interop.S_OK;
        }

        /// <summary>
        /// Returns null for an unknown id, so the by-id queries below then throw
        /// NullReferenceException.
        /// </summary>
        private TestNode Find(string uniqueID)
        {
            foreach (TestNode root in Nodes)
            {
                foreach (TestNode node in root.All())
                {
                    if (node.UniqueID == uniqueID)
                    {
                        return node;
                    }
                }
            }
            return null;
        }

        int Interop.IBHODocument.GetCharset(out string charset) { charset = Charset; return (Charset != null) ? Interop.S_OK : Interop.E_FAIL; }
        int Interop.IBHODocument.GetMimeType(out string mimeType) { mimeType = null; return TestSite.E_NOTIMPL; }
        int Interop.IBHODocument.GetReferrer(out string referrer) { referrer = null; return TestSite.E_NOTIMPL; }
        int Interop.IBHODocument.GetCompatMode(out string mode) { mode = null; return TestSite.E_NOTIMPL; }
        int Interop.IBHODocument.GetFileSize(out string fileSize) { fileSize = null; return TestSite.E_NOTIMPL; }
        int Interop.IBHODocument.GetPageSize(out int width, out int height) { return GetSize(PageSize, out width, out height); }
        int Interop.IBHODocument.GetViewSize(out int width, out int height) { return GetSize(ViewSize, out width, out height); }
        int Interop.IBHODocument.GetNodes(out Interop.IBHODocumentNodes nodes) { nodes = new TestNodes(Nodes); return Interop.S_OK; }
        int Interop.IBHODocument.GetSelectionNodes(out Interop.IBHODocumentNodes nodes) { nodes = new TestNodes(Selection); return Interop.S_OK; }

        int Interop.IBHODocument.GetFilteredNodes(string filter, int nFilterType, out Interop.IBHODocumentNodes nodes)
        {
            List<TestNode> matches = new List<TestNode>();
            foreach (TestNode root in Nodes)
            {
                foreach (TestNode node in root.All())
                {
                    // Matches are exact and case-sensitive: on Id for NODE_FILTER_ID and on Name
                    // for any other filter type. They come in document order across every root.
                    if (((nFilterType == Interop.NODE_FILTER_ID) ? node.Id : node.Name) == filter)
                    {
                        matches.Add(node);
                    }
                }
            }
            nodes = new TestNodes(matches);
            return Interop.S_OK;
        }

        int Interop.IBHODocument.GetParentNodes(string bstrID, out Interop.IBHODocumentNodes nodes)
        {
            List<TestNode> parents = new List<TestNode>();
            for (TestNode node = Find(bstrID).Parent; node != null; node = node.Parent)
            {
                // Inserting at the front puts the root first and the node's direct parent last.
                // The node itself is left out, and a root gives an empty list.
                parents.Insert(0, node);
            }
            nodes = new TestNodes(parents);
            return Interop.S_OK;
        }

        int Interop.IBHODocument.HighlightNode(string id, int fHighlight)
        {
            Highlighted = (fHighlight != 0) ? id : null;
            return Interop.S_OK;
        }

        int Interop.IBHODocument.GetAttributes(string bstrID, Interop.IBHONameValueSet pAttrs)
        {
            foreach (string[] attribute in Find(bstrID).Attributes)
            {
                // The third entry must be exactly "1" for the attribute to count as specified.
                pAttrs.AddItem(attribute[0], attribute[1], (attribute[2] == "1") ? 1 : 0);
            }
            return Interop.S_OK;
        }

        int Interop.IBHODocument.GetStyleAttributes(string bstrID, int fCurrentStyle, Interop.IBHONameValueSet pAttrs)
        {
            // fCurrentStyle is not used: the same Style entries, each marked specified, come back
            // for either kind of style.
            foreach (KeyValuePair<string, string> item in Find(bstrID).Style)
            {
                pAttrs.AddItem(item.Key, item.Value, 1);
            }
            return Interop.S_OK;
        }

        int Interop.IBHODocument.GetMarkup(string bstrID, out string pbstrMarkup)
        {
            pbstrMarkup = Find(bstrID).Markup;
            return Interop.S_OK;
        }

        int Interop.IBHODocument.GetLayoutInformation(string bstrID, Interop.IBHONameValueSet pAttrs)
        {
            // Returns S_FALSE and adds no items, so the layout query never yields information from
            // this host.
            return Interop.S_FALSE;
        }
    }
}
