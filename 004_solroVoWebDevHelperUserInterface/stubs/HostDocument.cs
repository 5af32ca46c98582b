// The stand-in host's document: what the native helper object would answer from Internet
// Explorer's DOM, answered here from the page the host fetched, parsed with HtmlAgilityPack.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using HtmlAgilityPack;

namespace solroVo.WebDevHelper.Host
{
    internal sealed partial class HostDocument : Interop.IBHODocument
    {
        /// <summary>
        /// Supplies the cookie store for GetCookie and, in the script part of this class, the
        /// script engine and the names to hide.
        /// </summary>
        private HostForm _host;
        /// <summary>
        /// Its ResponseUri, the address after any redirects, is the base for the domain, location
        /// and cookies, and for resolving a script's src.
        /// </summary>
        private HttpWebResponse _response;
        private byte[] _body;
        private Encoding _encoding;
        private string _text;
        private HtmlDocument _html;

        public HostDocument(HostForm host, HttpWebResponse response, byte[] body)
        {
            _host = host;
            _response = response;
            _body = body;
            // UTF-8 is the fallback when the response names no charset.
            _encoding = Encoding.UTF8;
            // Encoding.GetEncoding throws ArgumentException for a charset name it does not know;
            // catching it keeps UTF-8 rather than failing the whole page.
            try
            {
                if (!string.IsNullOrEmpty(response.CharacterSet))
                {
                    _encoding = Encoding.GetEncoding(response.CharacterSet);
                }
            }
            catch (ArgumentException)
            {
            }
            // The body is decoded once. SetAttribute and SetStyleAttribute change only the parsed
            // tree, so afterwards Text still shows the markup as it was fetched.
            _text = _encoding.GetString(body);
            _html = new HtmlDocument();
            _html.LoadHtml(_text);
        }

        internal Encoding Encoding
        {
            get { return _encoding; }
        }

        /// <summary>
        /// The page's markup as the host shows it.
        /// </summary>
        internal string Text
        {
            get { return _text; }
        }

        /// <summary>
        /// Returns one entry per node the xpath matches, in document order, with duplicates kept. A
        /// node without the attribute gives an empty string, and values are not resolved against
        /// the page URL.
        /// </summary>
        internal List<string> GetResourceUrls(string xpath, string attributeName)
        {
            List<string> urls = new List<string>();
            HtmlNodeCollection nodes = _html.DocumentNode.SelectNodes(xpath);
            if (nodes != null)
            {
                foreach (HtmlNode node in nodes)
                {
                    urls.Add(HtmlEntity.DeEntitize(node.GetAttributeValue(attributeName, string.Empty)));
                }
            }
            return urls;
        }

        /// <summary>
        /// Splits an inline style such as "display: none; color: red" into its names and values,
        /// in order.
        /// </summary>
        internal static List<KeyValuePair<string, string>> ParseStyle(string style)
        {
            List<KeyValuePair<string, string>> items = new List<KeyValuePair<string, string>>();
            // A null style gives an empty list. For "color: red; font: a:b;" the pieces are
            // "color: red", " font: a:b" and "", which yield color=red and font=a:b.
            foreach (string declaration in (style ?? string.Empty).Split(';'))
            {
                // The split is at the first colon only, so a value such as a url(...) keeps its
                // own colons.
                int colon = declaration.IndexOf(':');
                // This skips pieces with no colon, such as the empty piece after a trailing
                // semicolon, and pieces with an empty name, such as ":red".
                if (colon > 0)
                {
                    items.Add(new KeyValuePair<string, string>(declaration.Substring(0, colon).Trim().ToLowerInvariant(), declaration.Substring(colon + 1).Trim()));
                }
            }
            return items;
        }

        int Interop.IBHODocument.GetTitle(out string title)
        {
            // Only the first title element counts; a page without one gives an empty title with
            // S_OK.
            HtmlNode node = _html.DocumentNode.SelectSingleNode("//title");
            title = (node == null) ? string.Empty : HtmlEntity.DeEntitize(node.InnerText).Trim();
            return Interop.S_OK;
        }

        int Interop.IBHODocument.GetCookie(out string cookie)
        {
            cookie = _host.Cookies.GetCookieHeader(_response.ResponseUri);
            return Interop.S_OK;
        }

        int Interop.IBHODocument.GetDomain(out string domain)
        {
            domain = _response.ResponseUri.Host;
            return Interop.S_OK;
        }

        int Interop.IBHODocument.GetLocation(out string location)
        {
            location = _response.ResponseUri.AbsoluteUri;
            return Interop.S_OK;
        }

        /// <summary>
        /// "innerHTML" reads the element's markup; any other name reads its attribute, S_FALSE
        /// when the element has none. A missing element fails.
        /// </summary>
        int Interop.IBHODocument.GetAttribute(string bstrID, string bstrName, out string bstrValue)
        {
            bstrValue = null;
            HtmlNode node = _html.GetElementbyId(bstrID);
            if (node == null)
            {
                return Interop.E_FAIL;
            }
            // The match is exact and case-sensitive: "innerhtml" is read as an attribute name.
            if (bstrName == "innerHTML")
            {
                bstrValue = node.InnerHtml;
                return Interop.S_OK;
            }
            HtmlAttribute attribute = node.Attributes[bstrName];
            if (attribute == null)
            {
                return Interop.S_FALSE;
            }
            bstrValue = HtmlEntity.DeEntitize(attribute.Value);
            return Interop.S_OK;
        }

        int Interop.IBHODocument.SetAttribute(string bstrID, string bstrName, string bstrValue)
        {
            HtmlNode node = _html.GetElementbyId(bstrID);
            if (node == null)
            {
                return Interop.E_FAIL;
            }
            node.SetAttributeValue(bstrName, bstrValue);
            return Interop.S_OK;
        }

        int Interop.IBHODocument.GetStyleAttribute(string bstrID, string bstrName, out string bstrValue)
        {
            bstrValue = null;
            HtmlNode node = _html.GetElementbyId(bstrID);
            if (node == null)
            {
                return Interop.E_FAIL;
            }
            foreach (KeyValuePair<string, string> item in ParseStyle(node.GetAttributeValue("style", null)))
            {
                // Keys from ParseStyle are already lower case, so "Color" finds "color". When a
                // name is declared twice, the first declaration is the one returned.
                if (item.Key == bstrName.ToLowerInvariant())
                {
                    bstrValue = item.Value;
                    return Interop.S_OK;
                }
            }
            return Interop.S_FALSE;
        }

        /// <summary>
        /// Replaces or adds the declaration in the element's inline style.
        /// </summary>
        int Interop.IBHODocument.SetStyleAttribute(string bstrID, string bstrName, string bstrValue)
        {
            HtmlNode node = _html.GetElementbyId(bstrID);
            if (node == null)
            {
                return Interop.E_FAIL;
            }
            StringBuilder style = new StringBuilder();
            foreach (KeyValuePair<string, string> item in ParseStyle(node.GetAttributeValue("style", null)))
            {
                // Every existing declaration of the name is dropped and the others keep their
                // order. For example, with "color: red; display: none", setting COLOR to blue
                // gives "display: none; COLOR: blue".
                if (item.Key != bstrName.ToLowerInvariant())
                {
                    style.Append(item.Key + ": " + item.Value + "; ");
                }
            }
            // The new declaration always goes last and keeps the caller's case. An empty value
            // writes "name: ", which ParseStyle later reads back as an empty value.
            style.Append(bstrName + ": " + bstrValue);
            node.SetAttributeValue("style", style.ToString());
            return Interop.S_OK;
        }
    }
}
