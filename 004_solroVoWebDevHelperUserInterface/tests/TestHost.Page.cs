namespace solroVo.WebDevHelper.UserInterface.Tests
{
    // Page information, nodes, layout and capture of the tests' own host.
    internal sealed partial class TestSite
    {
        int Interop.IBHOUserInterfaceSite.StartCaptureImage()
        {
            return E_NOTIMPL;
        }

        int Interop.IBHOUserInterfaceSite.CaptureImage(int fComplete, System.IntPtr hdc, int nWidth, int nHeight, int offsetX, int offsetY)
        {
            return E_NOTIMPL;
        }

        int Interop.IBHOUserInterfaceSite.EndCaptureImage()
        {
            return E_NOTIMPL;
        }
    }

    internal sealed partial class TestDocument
    {
        int Interop.IBHODocument.GetCharset(out string charset) { charset = null; return TestSite.E_NOTIMPL; }
        int Interop.IBHODocument.GetMimeType(out string mimeType) { mimeType = null; return TestSite.E_NOTIMPL; }
        int Interop.IBHODocument.GetReferrer(out string referrer) { referrer = null; return TestSite.E_NOTIMPL; }
        int Interop.IBHODocument.GetCompatMode(out string mode) { mode = null; return TestSite.E_NOTIMPL; }
        int Interop.IBHODocument.GetFileSize(out string fileSize) { fileSize = null; return TestSite.E_NOTIMPL; }
        int Interop.IBHODocument.GetPageSize(out int width, out int height) { width = height = 0; return TestSite.E_NOTIMPL; }
        int Interop.IBHODocument.GetViewSize(out int width, out int height) { width = height = 0; return TestSite.E_NOTIMPL; }
        int Interop.IBHODocument.GetNodes(out Interop.IBHODocumentNodes nodes) { nodes = null; return TestSite.E_NOTIMPL; }
        int Interop.IBHODocument.GetSelectionNodes(out Interop.IBHODocumentNodes nodes) { nodes = null; return TestSite.E_NOTIMPL; }
        int Interop.IBHODocument.GetFilteredNodes(string filter, int nFilterType, out Interop.IBHODocumentNodes nodes) { nodes = null; return TestSite.E_NOTIMPL; }
        int Interop.IBHODocument.GetParentNodes(string bstrID, out Interop.IBHODocumentNodes nodes) { nodes = null; return TestSite.E_NOTIMPL; }
        int Interop.IBHODocument.HighlightNode(string id, int fHighlight) { return TestSite.E_NOTIMPL; }
        int Interop.IBHODocument.GetAttributes(string bstrID, Interop.IBHONameValueSet pAttrs) { return TestSite.E_NOTIMPL; }
        int Interop.IBHODocument.GetStyleAttributes(string bstrID, int fCurrentStyle, Interop.IBHONameValueSet pAttrs) { return TestSite.E_NOTIMPL; }
        int Interop.IBHODocument.GetMarkup(string bstrID, out string pbstrMarkup) { pbstrMarkup = null; return TestSite.E_NOTIMPL; }
        int Interop.IBHODocument.GetLayoutInformation(string bstrID, Interop.IBHONameValueSet pAttrs) { return TestSite.E_NOTIMPL; }
    }
}
