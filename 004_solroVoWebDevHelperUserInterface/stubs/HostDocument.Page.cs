// The stand-in host's document: page information, nodes and layout (see HostDocument.cs).
namespace solroVo.WebDevHelper.Host
{
    internal sealed partial class HostDocument
    {
        int Interop.IBHODocument.GetCharset(out string charset)
        {
            charset = null;
            return E_NOTIMPL;
        }

        int Interop.IBHODocument.GetMimeType(out string mimeType)
        {
            mimeType = null;
            return E_NOTIMPL;
        }

        int Interop.IBHODocument.GetReferrer(out string referrer)
        {
            referrer = null;
            return E_NOTIMPL;
        }

        int Interop.IBHODocument.GetCompatMode(out string mode)
        {
            mode = null;
            return E_NOTIMPL;
        }

        int Interop.IBHODocument.GetFileSize(out string fileSize)
        {
            fileSize = null;
            return E_NOTIMPL;
        }

        int Interop.IBHODocument.GetPageSize(out int width, out int height)
        {
            width = height = 0;
            return E_NOTIMPL;
        }

        int Interop.IBHODocument.GetViewSize(out int width, out int height)
        {
            width = height = 0;
            return E_NOTIMPL;
        }

        int Interop.IBHODocument.GetNodes(out Interop.IBHODocumentNodes nodes)
        {
            nodes = null;
            return E_NOTIMPL;
        }

        int Interop.IBHODocument.GetSelectionNodes(out Interop.IBHODocumentNodes nodes)
        {
            nodes = null;
            return E_NOTIMPL;
        }

        int Interop.IBHODocument.GetFilteredNodes(string filter, int nFilterType, out Interop.IBHODocumentNodes nodes)
        {
            nodes = null;
            return E_NOTIMPL;
        }

        int Interop.IBHODocument.GetParentNodes(string bstrID, out Interop.IBHODocumentNodes nodes)
        {
            nodes = null;
            return E_NOTIMPL;
        }

        int Interop.IBHODocument.HighlightNode(string id, int fHighlight)
        {
            return E_NOTIMPL;
        }

        int Interop.IBHODocument.GetAttributes(string bstrID, Interop.IBHONameValueSet pAttrs)
        {
            return E_NOTIMPL;
        }

        int Interop.IBHODocument.GetStyleAttributes(string bstrID, int fCurrentStyle, Interop.IBHONameValueSet pAttrs)
        {
            return E_NOTIMPL;
        }

        int Interop.IBHODocument.GetMarkup(string bstrID, out string pbstrMarkup)
        {
            pbstrMarkup = null;
            return E_NOTIMPL;
        }

        int Interop.IBHODocument.GetLayoutInformation(string bstrID, Interop.IBHONameValueSet pAttrs)
        {
            return E_NOTIMPL;
        }
    }
}
