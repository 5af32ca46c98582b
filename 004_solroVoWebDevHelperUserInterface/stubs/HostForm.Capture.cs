// The stand-in host: capturing the page as an image (see HostForm.cs). A plain stand-in for
// Internet Explorer's renderer: what is drawn is the host's text view of the page's markup, the
// view as it shows, or the whole page line by line in the view's font and colours.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace solroVo.WebDevHelper.Host
{
    internal sealed partial class HostForm
    {
        private const TextFormatFlags PageTextFormat = TextFormatFlags.NoPadding | TextFormatFlags.ExpandTabs | TextFormatFlags.NoPrefix;

        /// <summary>
        /// The size of the text as the page view lays it out: a line of the view's font height per
        /// line, as wide as the widest line.
        /// </summary>
        internal Size MeasureViewText(string text)
        {
            string[] lines = text.Split('\n');
            int width = 0;
            foreach (string line in lines)
            {
                width = Math.Max(width, TextRenderer.MeasureText(line.TrimEnd('\r'), _pageTextBox.Font, Size.Empty, PageTextFormat).Width);
            }
            return new Size(width, lines.Length * _pageTextBox.Font.Height);
        }

        int Interop.IBHOUserInterfaceSite.StartCaptureImage()
        {
            return (_document != null) ? Interop.S_OK : Interop.E_FAIL;
        }

        /// <summary>
        /// Draws the page into hdc, moved by the offsets. The caller passes its full-page choice as
        /// fComplete: then every line of the page is drawn from its top, else the view as it shows.
        /// </summary>
        int Interop.IBHOUserInterfaceSite.CaptureImage(int fComplete, IntPtr hdc, int nWidth, int nHeight, int offsetX, int offsetY)
        {
            if (_document == null)
            {
                return Interop.E_FAIL;
            }
            using (Graphics graphics = Graphics.FromHdc(hdc))
            {
                if (fComplete == Interop.FALSE)
                {
                    using (Bitmap view = new Bitmap(_pageTextBox.Width, _pageTextBox.Height))
                    {
                        _pageTextBox.DrawToBitmap(view, new Rectangle(Point.Empty, view.Size));
                        graphics.DrawImageUnscaled(view, -offsetX, -offsetY);
                    }
                    return Interop.S_OK;
                }
                using (Brush background = new SolidBrush(_pageTextBox.BackColor))
                {
                    graphics.FillRectangle(background, 0, 0, nWidth, nHeight);
                }
                string[] lines = _pageTextBox.Text.Split('\n');
                int lineHeight = _pageTextBox.Font.Height;
                for (int i = 0; i < lines.Length; i++)
                {
                    int top = i * lineHeight - offsetY;
                    if ((top + lineHeight > 0) && (top < nHeight))
                    {
                        TextRenderer.DrawText(graphics, lines[i].TrimEnd('\r'), _pageTextBox.Font, new Point(-offsetX, top), _pageTextBox.ForeColor, PageTextFormat);
                    }
                }
            }
            return Interop.S_OK;
        }

        int Interop.IBHOUserInterfaceSite.EndCaptureImage()
        {
            return Interop.S_OK;
        }
    }
}
