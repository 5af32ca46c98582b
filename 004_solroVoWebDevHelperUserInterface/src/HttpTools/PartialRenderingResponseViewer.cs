/*
 * Offers a "Partial Rendering" view for logged requests whose headers mark an UpdatePanel partial
 * postback, handing the raw response text to a PartialRenderingView.
 */
using System.Windows.Forms;

namespace solroVo.WebDevHelper.UserInterface.HttpTools
{
    internal sealed class PartialRenderingResponseViewer : ResponseViewer
    {
        public override string ViewerName
        {
            get { return "Partial Rendering"; }
        }

        public override bool CanViewLogItem(HttpLogItem item)
        {
            // UpdatePanel requests use "x-microsoftajax" in the request
            // headers. The value of the header is "Delta=true".
            foreach (HttpHeader header in item.RequestHeaders)
            {
                // Both comparisons use == and are therefore case-sensitive, so a header spelled in
                // different case does not match.
                if (header.Name == "x-microsoftajax" &&
                    header.Value == "Delta=true")
                {
                    return true;
                }
            }
            return false;
        }

        public override Control CreateView(HttpLogItem item)
        {
            PartialRenderingView view = new PartialRenderingView();
            view.SetResponse(item.ResponseText);
            return view;
        }
    }
}
