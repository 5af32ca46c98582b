using System;
using System.Windows.Forms;
using System.IO;

namespace solroVo.WebDevHelper.UserInterface.HttpTools
{
    /// <summary>
    /// The JSON response viewer.
    /// </summary>
    internal sealed class JsonResponseViewer : ResponseViewer
    {
        /// <summary>
        /// Gets the name of the viewer.
        /// </summary>
        public override string ViewerName
        {
            get { return "JSON"; }
        }

        /// <summary>
        /// Determines whether this viewer can display the 
        /// specified <see cref="HttpLogItem"/>.
        /// </summary>
        /// <param name="item">The response <see cref="HttpLogItem"/>.</param>
        /// <returns>
        ///     Returns <c>true</c> if this viewer can display the 
        ///     specified <see cref="HttpLogItem"/>; otherwise <c>false</c>.
        /// </returns>
        public override bool CanViewLogItem(HttpLogItem item)
        {
            string contentType = null;
            // Only the first header named exactly "Content-Type" counts; the comparison is
            // case-sensitive, so "content-type" is not matched.
            foreach (HttpHeader hdr in item.ResponseHeaders)
            {
                if (hdr.Name == "Content-Type")
                {
                    contentType = hdr.Value;
                    break;
                }
            }
            // A response with no Content-Type header is never treated as JSON, even if its body
            // parses.
            if (contentType == null)
            {
                return false;
            }
            // StartsWith allows parameters after the media type, e.g. "application/json;
            // charset=utf-8" is accepted.
            return (contentType.StartsWith("text/json") 
                    || contentType.StartsWith("application/json"));
        }

        /// <summary>
        /// Creates a view control for the specified <see cref="HttpLogItem"/>.
        /// </summary>
        /// <param name="item">The response <see cref="HttpLogItem"/>.</param>
        /// <returns>A view control for the specified <see cref="HttpLogItem"/>.</returns>
        public override Control CreateView(HttpLogItem item)
        {
            object json = null;
            string errorMessage = null;
            JsonReader reader;
            try
            {
                reader = new JsonReader(new StringReader(item.ResponseText));
                // Only the first value is read; text after it is not checked here.
                json = reader.ReadValue();
            }
            catch (Exception ex)
            {
                // Any parsing exception is caught so a malformed body shows a message instead of
                // failing view creation.
                errorMessage = "Error parsing JSON response." + Environment.NewLine + ex.Message;
            }
            // The error is checked rather than json being null, because a valid body such as the
            // literal null can parse to a null value.
            if (errorMessage != null)
            {
                Label error = new Label();
                error.Text = errorMessage;
                return error;
            }
            JsonView view = new JsonView();
            view.SetResponse(json);
            return view;
        }
    }
}
