/*
 * Supplies an image view for logged HTTP responses. CanViewLogItem accepts a response whose first
 * Content-Type header is one of five image types. CreateView decodes the response bytes into a
 * scrolling picture, or into an error label if decoding fails. DisposeView releases the decoded
 * image before base cleanup.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Web;

namespace solroVo.WebDevHelper.UserInterface.HttpTools
{
    internal sealed class ImageResponseViewer : ResponseViewer
    {
        #region ResponseViewer Members

        public override string ViewerName
        {
            get { return "Image"; }
        }

        public override bool CanViewLogItem(HttpLogItem item)
        {
            // get response content type
            string contentType = null;
            foreach (HttpHeader header in item.ResponseHeaders)
                if (header.Name == "Content-Type")
                {
                    contentType = header.Value;
                    break;
                }

            // The match is exact and case-sensitive, so a missing header, or a value with
            // parameters after the type, is rejected.
            return (contentType == "image/bmp" ||
                contentType == "image/gif" ||
                contentType == "image/jpeg" ||
                contentType == "image/png" ||
                contentType == "image/tiff");
        }

        public override Control CreateView(HttpLogItem item)
        {
            Image image = null;
            string errorText = null;

            try
            {
                // A decoding failure becomes a label that shows the exception message, and nothing
                // is thrown to the caller.
                image = Image.FromStream(new MemoryStream(item.ResponseBytes));
            }
            catch (Exception e)
            {
                errorText = "Error loading image." + Environment.NewLine +
                    e.Message;
            }

            if (image != null)
            {
                Panel panel = new Panel();
                PictureBox picture = new PictureBox();
                // AutoSize sizes the picture box to the image, so the panel's AutoScroll can
                // scroll a large image.
                picture.SizeMode = PictureBoxSizeMode.AutoSize;
                picture.Image = image;
                panel.Controls.Add(picture);
                panel.AutoScroll = true;

                return panel;
            }
            else
            {
                Label label = new Label();
                label.Text = errorText;
                return label;
            }
        }

        public override void DisposeView(Control viewControl)
        {
            Panel panel = viewControl as Panel;
            if (panel != null)
            {
                // Only the panel view holds an image, as the first child added by CreateView. An
                // error label goes straight to base cleanup.
                PictureBox picture = (PictureBox)panel.Controls[0];
                Image image = picture.Image;
                picture.Image = null;
                image.Dispose();
            }

            base.DisposeView(viewControl);
        }

        #endregion
    }
}
