using System;
using System.Windows.Forms;
using System.Drawing;

namespace solroVo.WebDevHelper.UserInterface.HttpTools
{
    /// <summary>
    /// The Text response viewer.
    /// </summary>
    internal sealed class TextResponseViewer : ResponseViewer
    {
        /// <summary>
        /// Gets the name of the viewer.
        /// </summary>
        public override string ViewerName
        {
            get { return "Text"; }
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
            // Any response not flagged binary is accepted, so this viewer can display everything
            // the JSON viewer can and more.
            return !item.IsBinaryResponse;
        }

        /// <summary>
        /// Creates a view control for the specified <see cref="HttpLogItem"/>.
        /// </summary>
        /// <param name="item">The response <see cref="HttpLogItem"/>.</param>
        /// <returns>A view control for the specified <see cref="HttpLogItem"/>.</returns>
        public override Control CreateView(HttpLogItem item)
        {
            TextBox ret = new TextBox();
            ret.Multiline = true;
            ret.ReadOnly = true;
            // Wrapping is off so long lines such as minified markup keep their original line
            // structure, with horizontal scrolling instead.
            ret.WordWrap = false;
            ret.ScrollBars = ScrollBars.Both;
            // A fixed-width font keeps indentation and column alignment of the response text
            // intact.
            ret.Font = new Font("Lucida Console", 8.25f);
            ret.Text = item.ResponseText;
            return ret;
        }
    }
}
