// The stand-in host's document: page information, nodes and layout (see HostDocument.cs).
// There is no renderer here: the page is the host's plain text view of its markup, so sizes,
// layout and highlighting are those of the node's markup in that view, and the current style is
// the inline style.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using HtmlAgilityPack;

namespace solroVo.WebDevHelper.Host
{
    internal sealed partial class HostDocument
    {
        /// <summary>
        /// Attributes every element has; those the markup doesn't give are listed as not
        /// specified.
        /// </summary>
        private static readonly string[] GlobalAttributeNames = { "id", "class", "title", "lang", "dir", "style" };

        private Dictionary<HtmlNode, string> _uniqueIDs = new Dictionary<HtmlNode, string>();
        private Dictionary<string, HtmlNode> _nodesByUniqueID = new Dictionary<string, HtmlNode>();

        /// <summary>
        /// The node's unique id, given the first time the node is listed.
        /// </summary>
        private string GetUniqueID(HtmlNode node)
        {
            string uniqueID;
            if (!_uniqueIDs.TryGetValue(node, out uniqueID))
            {
                uniqueID = "ms__id" + (_uniqueIDs.Count + 1).ToString(CultureInfo.InvariantCulture);
                _uniqueIDs[node] = uniqueID;
                _nodesByUniqueID[uniqueID] = node;
            }
            return uniqueID;
        }

        /// <summary>
        /// Finds an element by its unique id, else by its id.
        /// </summary>
        private HtmlNode FindNode(string id)
        {
            HtmlNode node;
            if (!_nodesByUniqueID.TryGetValue(id ?? string.Empty, out node))
            {
                node = _html.GetElementbyId(id);
            }
            return node;
        }

        private static List<HtmlNode> GetElements(IEnumerable<HtmlNode> nodes)
        {
            List<HtmlNode> elements = new List<HtmlNode>();
            foreach (HtmlNode node in nodes)
            {
                if (node.NodeType == HtmlNodeType.Element)
                {
                    elements.Add(node);
                }
            }
            return elements;
        }

        /// <summary>
        /// Where the node's markup starts and ends in the page's text. The parser's own length is
        /// off for elements closed by an end tag or implicitly, so their end comes from the end
        /// tag or the content.
        /// </summary>
        private bool GetSourceSpan(HtmlNode node, out int start, out int end)
        {
            start = node.OuterStartIndex;
            if ((node.EndNode != null) && (node.EndNode != node) && (node.EndNode.OuterStartIndex >= 0))
            {
                end = node.EndNode.OuterStartIndex + node.EndNode.OuterLength;
            }
            else if (node.InnerLength > 0)
            {
                end = node.InnerStartIndex + node.InnerLength;
            }
            else
            {
                // The parser's length of an empty element's tag can stop before its "/>".
                end = _text.IndexOf('>', Math.Max(start, start + node.OuterLength - 1)) + 1;
            }
            return (start >= 0) && (end > start) && (end <= _text.Length);
        }

        /// <summary>
        /// The elements wholly inside the span, outermost first; if there are none, the innermost
        /// element holding the span.
        /// </summary>
        private void FindSpanNodes(HtmlNode parent, int start, int end, List<HtmlNode> nodes)
        {
            foreach (HtmlNode node in GetElements(parent.ChildNodes))
            {
                int nodeStart;
                int nodeEnd;
                if (GetSourceSpan(node, out nodeStart, out nodeEnd) && (nodeStart < Math.Max(end, start + 1)) && (nodeEnd > start))
                {
                    if ((nodeStart >= start) && (nodeEnd <= end) && (start != end))
                    {
                        nodes.Add(node);
                    }
                    else
                    {
                        List<HtmlNode> inner = new List<HtmlNode>();
                        FindSpanNodes(node, start, end, inner);
                        if ((inner.Count == 0) && (nodeStart <= start) && (nodeEnd >= end))
                        {
                            inner.Add(node);
                        }
                        nodes.AddRange(inner);
                    }
                }
            }
        }

        int Interop.IBHODocument.GetCharset(out string charset)
        {
            charset = _encoding.WebName;
            return Interop.S_OK;
        }

        int Interop.IBHODocument.GetMimeType(out string mimeType)
        {
            mimeType = (_response.ContentType ?? string.Empty).Split(';')[0].Trim();
            return Interop.S_OK;
        }

        /// <summary>
        /// The host navigates only from its address box, which sends no referrer.
        /// </summary>
        int Interop.IBHODocument.GetReferrer(out string referrer)
        {
            referrer = string.Empty;
            return Interop.S_OK;
        }

        /// <summary>
        /// Standards mode with a document type declaration, else quirks mode.
        /// </summary>
        int Interop.IBHODocument.GetCompatMode(out string mode)
        {
            mode = "BackCompat";
            foreach (HtmlNode node in _html.DocumentNode.ChildNodes)
            {
                if ((node.NodeType == HtmlNodeType.Comment) && node.OuterHtml.StartsWith("<!DOCTYPE", StringComparison.OrdinalIgnoreCase))
                {
                    mode = "CSS1Compat";
                }
            }
            return Interop.S_OK;
        }

        int Interop.IBHODocument.GetFileSize(out string fileSize)
        {
            fileSize = _body.Length.ToString(CultureInfo.InvariantCulture);
            return Interop.S_OK;
        }

        /// <summary>
        /// The whole text as the view lays it out, at least the view's size.
        /// </summary>
        int Interop.IBHODocument.GetPageSize(out int width, out int height)
        {
            Size textSize = _host.MeasureViewText(_host.PageView.Text);
            width = Math.Max(textSize.Width, _host.PageView.ClientSize.Width);
            height = Math.Max(textSize.Height, _host.PageView.ClientSize.Height);
            return Interop.S_OK;
        }

        int Interop.IBHODocument.GetViewSize(out int width, out int height)
        {
            width = _host.PageView.ClientSize.Width;
            height = _host.PageView.ClientSize.Height;
            return Interop.S_OK;
        }

        int Interop.IBHODocument.GetNodes(out Interop.IBHODocumentNodes nodes)
        {
            nodes = new NodeList(this, GetElements(_html.DocumentNode.ChildNodes));
            return Interop.S_OK;
        }

        /// <summary>
        /// The nodes of the text selected in the view.
        /// </summary>
        int Interop.IBHODocument.GetSelectionNodes(out Interop.IBHODocumentNodes nodes)
        {
            List<HtmlNode> selection = new List<HtmlNode>();
            FindSpanNodes(_html.DocumentNode, _host.PageView.SelectionStart, _host.PageView.SelectionStart + _host.PageView.SelectionLength, selection);
            nodes = new NodeList(this, selection);
            return Interop.S_OK;
        }

        /// <summary>
        /// The elements whose id or tag name (by nFilterType) is the filter, ignoring case.
        /// </summary>
        int Interop.IBHODocument.GetFilteredNodes(string filter, int nFilterType, out Interop.IBHODocumentNodes nodes)
        {
            nodes = null;
            if ((nFilterType != Interop.NODE_FILTER_ID) && (nFilterType != Interop.NODE_FILTER_TAG))
            {
                return Interop.E_INVALIDARG;
            }
            List<HtmlNode> matches = new List<HtmlNode>();
            foreach (HtmlNode node in GetElements(_html.DocumentNode.Descendants()))
            {
                string value = (nFilterType == Interop.NODE_FILTER_ID) ? node.Id : node.Name;
                if (string.Equals(value, filter, StringComparison.OrdinalIgnoreCase))
                {
                    matches.Add(node);
                }
            }
            nodes = new NodeList(this, matches);
            return Interop.S_OK;
        }

        /// <summary>
        /// The element's ancestors, outermost first.
        /// </summary>
        int Interop.IBHODocument.GetParentNodes(string bstrID, out Interop.IBHODocumentNodes nodes)
        {
            nodes = null;
            HtmlNode node = FindNode(bstrID);
            if (node == null)
            {
                return Interop.E_FAIL;
            }
            List<HtmlNode> parents = GetElements(node.Ancestors());
            parents.Reverse();
            nodes = new NodeList(this, parents);
            return Interop.S_OK;
        }

        /// <summary>
        /// Selects the element's markup in the view, or clears the selection.
        /// </summary>
        int Interop.IBHODocument.HighlightNode(string id, int fHighlight)
        {
            HtmlNode node = FindNode(id);
            int start;
            int end;
            if ((node == null) || !GetSourceSpan(node, out start, out end))
            {
                return Interop.E_FAIL;
            }
            _host.PageView.Select(start, (fHighlight != Interop.FALSE) ? end - start : 0);
            _host.PageView.ScrollToCaret();
            return Interop.S_OK;
        }

        int Interop.IBHODocument.GetAttributes(string bstrID, Interop.IBHONameValueSet pAttrs)
        {
            HtmlNode node = FindNode(bstrID);
            if (node == null)
            {
                return Interop.E_FAIL;
            }
            foreach (HtmlAttribute attribute in node.Attributes)
            {
                pAttrs.AddItem(attribute.Name, HtmlEntity.DeEntitize(attribute.Value), Interop.TRUE);
            }
            foreach (string name in GlobalAttributeNames)
            {
                if (node.Attributes[name] == null)
                {
                    pAttrs.AddItem(name, string.Empty, Interop.FALSE);
                }
            }
            return Interop.S_OK;
        }

        /// <summary>
        /// The inline style's declarations; without a renderer the current style is the same.
        /// </summary>
        int Interop.IBHODocument.GetStyleAttributes(string bstrID, int fCurrentStyle, Interop.IBHONameValueSet pAttrs)
        {
            HtmlNode node = FindNode(bstrID);
            if (node == null)
            {
                return Interop.E_FAIL;
            }
            foreach (KeyValuePair<string, string> item in ParseStyle(node.GetAttributeValue("style", null)))
            {
                pAttrs.AddItem(item.Key, item.Value, Interop.TRUE);
            }
            return Interop.S_OK;
        }

        int Interop.IBHODocument.GetMarkup(string bstrID, out string pbstrMarkup)
        {
            pbstrMarkup = null;
            HtmlNode node = FindNode(bstrID);
            if (node == null)
            {
                return Interop.E_FAIL;
            }
            pbstrMarkup = node.OuterHtml;
            return Interop.S_OK;
        }

        /// <summary>
        /// The box of the element's markup in the text view, in pixels from the start of the
        /// text; nothing for an element that has no markup of its own in the view.
        /// </summary>
        int Interop.IBHODocument.GetLayoutInformation(string bstrID, Interop.IBHONameValueSet pAttrs)
        {
            HtmlNode node = FindNode(bstrID);
            int start;
            int end;
            if (node == null)
            {
                return Interop.E_FAIL;
            }
            if (!GetSourceSpan(node, out start, out end))
            {
                return Interop.S_FALSE;
            }
            TextBox view = _host.PageView;
            Point origin = view.GetPositionFromCharIndex(0);
            Point position = view.GetPositionFromCharIndex(start);
            int lineStart = _text.LastIndexOf('\n', start) + 1;
            Size size = _host.MeasureViewText(_text.Substring(lineStart, end - lineStart));
            int left = position.X - origin.X;
            bool multiline = (_text.IndexOf('\n', start, end - start) >= 0);
            pAttrs.AddItem("offsetLeft", (multiline ? 0 : left).ToString(CultureInfo.InvariantCulture), Interop.TRUE);
            pAttrs.AddItem("offsetTop", (position.Y - origin.Y).ToString(CultureInfo.InvariantCulture), Interop.TRUE);
            pAttrs.AddItem("offsetWidth", (multiline ? size.Width : size.Width - left).ToString(CultureInfo.InvariantCulture), Interop.TRUE);
            pAttrs.AddItem("offsetHeight", size.Height.ToString(CultureInfo.InvariantCulture), Interop.TRUE);
            return Interop.S_OK;
        }

        /// <summary>
        /// A list of elements read as a cursor: GetInfo, GetAttribute, GetText and GetChildren
        /// read the current element, Next moves on (S_FALSE past the last one).
        /// </summary>
        private sealed class NodeList : Interop.IBHODocumentNodes
        {
            private HostDocument _document;
            private List<HtmlNode> _nodes;
            private int _index;

            public NodeList(HostDocument document, List<HtmlNode> nodes)
            {
                _document = document;
                _nodes = nodes;
            }

            private HtmlNode Current
            {
                get { return (_index < _nodes.Count) ? _nodes[_index] : null; }
            }

            int Interop.IBHODocumentNodes.GetInfo(out string pbstrName, out string pbstrID, out string pbstrUniqueID, out string pbstrCSSClass, out int pfHasChildren)
            {
                pbstrName = pbstrID = pbstrUniqueID = pbstrCSSClass = null;
                pfHasChildren = Interop.FALSE;
                HtmlNode node = Current;
                if (node == null)
                {
                    return Interop.E_FAIL;
                }
                pbstrName = node.Name.ToUpperInvariant();
                pbstrID = node.Id;
                pbstrUniqueID = _document.GetUniqueID(node);
                pbstrCSSClass = node.GetAttributeValue("class", string.Empty);
                pfHasChildren = (GetElements(node.ChildNodes).Count != 0) ? Interop.TRUE : Interop.FALSE;
                return Interop.S_OK;
            }

            int Interop.IBHODocumentNodes.GetAttribute(string bstrName, out string pbstrValue)
            {
                pbstrValue = null;
                HtmlNode node = Current;
                if (node == null)
                {
                    return Interop.E_FAIL;
                }
                HtmlAttribute attribute = node.Attributes[bstrName];
                if (attribute == null)
                {
                    return Interop.S_FALSE;
                }
                pbstrValue = HtmlEntity.DeEntitize(attribute.Value);
                return Interop.S_OK;
            }

            int Interop.IBHODocumentNodes.GetChildren(out Interop.IBHODocumentNodes ppNodes)
            {
                ppNodes = null;
                HtmlNode node = Current;
                if (node == null)
                {
                    return Interop.E_FAIL;
                }
                ppNodes = new NodeList(_document, GetElements(node.ChildNodes));
                return Interop.S_OK;
            }

            int Interop.IBHODocumentNodes.GetText(out string pbstrText)
            {
                pbstrText = null;
                HtmlNode node = Current;
                if (node == null)
                {
                    return Interop.E_FAIL;
                }
                pbstrText = HtmlEntity.DeEntitize(node.InnerText);
                return Interop.S_OK;
            }

            int Interop.IBHODocumentNodes.Next()
            {
                if (_index < _nodes.Count)
                {
                    _index++;
                }
                return (_index < _nodes.Count) ? Interop.S_OK : Interop.S_FALSE;
            }

            int Interop.IBHODocumentNodes.GetCount(out int pnCount)
            {
                pnCount = _nodes.Count;
                return Interop.S_OK;
            }
        }
    }
}
