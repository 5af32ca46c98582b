/*
 * Provides two static actions on the document that the host site returns: saving a PNG screenshot
 * of the page and showing a modal page-information form. Both first ask the site for the document,
 * and they do nothing unless the call returns S_OK with a non-null document. The screenshot path
 * turns the page title into a suggested file name and shows a save dialog. It then captures
 * between StartCaptureImage and EndCaptureImage, drawing into a bitmap's device context, and can
 * rescale the image before saving it as PNG.
 */
using System;
using Interop = solroVo.WebDevHelper.Interop;
using System.Windows.Forms;
using System.IO;
using System.Drawing.Imaging;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace solroVo.WebDevHelper.UserInterface.PageTools {
    internal sealed class PageTasks {

        //--- Constructors ---

        private PageTasks() {
        }

        //--- Methods ---

        public static void CapturePage(IWin32Window owner, Interop.IBHOUserInterfaceSite site) {
            Interop.IBHODocument doc = null;
            int result = site.GetDocument(out doc);
            if ((result == Interop.S_OK) && (doc != null)) {
                string fileName = string.Empty;
                doc.GetTitle(out fileName);

                // The title becomes the suggested file name, so any character not allowed in a
                // file name is replaced with an underscore; for example a title "a/b: c" becomes
                // "a_b_ c".
                if (fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) {
                    foreach (char ch in Path.GetInvalidFileNameChars()) {
                        fileName = fileName.Replace(ch, '_');
                    }
                }

                SaveFileDialog fileDialog = new SaveFileDialog();
                fileDialog.AddExtension = true;
                fileDialog.CheckPathExists = true;
                fileDialog.DefaultExt = "png";
                fileDialog.FileName = fileName;
                fileDialog.Filter = "PNG Images (*.png)|*.png";
                fileDialog.FilterIndex = 0;
                fileDialog.OverwritePrompt = true;
                fileDialog.SupportMultiDottedExtensions = true;
                fileDialog.Title = "Save Screenshot";
                fileDialog.ValidateNames = true;
                // Nothing is captured unless the user confirms the dialog, so cancelling leaves
                // the document untouched.
                if (fileDialog.ShowDialog(owner) == DialogResult.OK) {
                    Bitmap bitmap = null;
                    try {
                        site.StartCaptureImage();
                        int width = 0;
                        int height = 0;
                        // The same preference sets both the bitmap size (whole page or visible
                        // view) and the flag passed to CaptureImage, which keeps the two
                        // consistent.
                        if (BHO.Preferences.ScreenshotFullPage) {
                            result = doc.GetPageSize(out width, out height);
                        }
                        else {
                            result = doc.GetViewSize(out width, out height);
                        }
                        // If the size query fails, the file is not written and the dialog's path
                        // is left unused.
                        if (result == Interop.S_OK) {
                            bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
                            using (Graphics graphics = Graphics.FromImage(bitmap)) {
                                IntPtr hdc = IntPtr.Zero;
                                try {
                                    // GetHdc locks the Graphics object, so the ReleaseHdc in the
                                    // finally block has to run before the Graphics is disposed.
                                    hdc = graphics.GetHdc();
                                    site.CaptureImage(BHO.Preferences.ScreenshotFullPage ? Interop.TRUE : Interop.FALSE, hdc, width, height, 0, 0);
                                }
                                finally {
                                    graphics.ReleaseHdc(hdc);
                                }
                            }
                            // The scale is a percentage: at 50, a 1000x800 capture becomes
                            // 500x400, and the cast truncates, so 75% of 1001 gives 750. The
                            // unscaled bitmap is disposed and replaced, so the finally block
                            // disposes only the scaled one.
                            if (BHO.Preferences.ScreenshotScale != 100) {
                                double factor = BHO.Preferences.ScreenshotScale / 100.0;
                                width = (int)(width * factor);
                                height = (int)(height * factor);
                                var scaledBitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
                                using (Graphics graphics = Graphics.FromImage(scaledBitmap)) {
                                    graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                                    graphics.DrawImage(bitmap, 0, 0, width, height);
                                }
                                bitmap.Dispose();
                                bitmap = scaledBitmap;
                            }
                            bitmap.Save(fileDialog.FileName, ImageFormat.Png);
                        }
                    }
                    finally {
                        // Also when capturing or saving throws.
                        if (bitmap != null) {
                            bitmap.Dispose();
                        }
                        site.EndCaptureImage();
                        doc = null;
                    }
                }
            }
        }

        public static void ShowPageInformation(IWin32Window owner, Interop.IBHOUserInterfaceSite site) {
            Interop.IBHODocument doc = null;
            int result = site.GetDocument(out doc);
            if ((result == Interop.S_OK) && (doc != null)) {
                try {
                    // The site's modeless UI is turned off while the modal form is open and turned
                    // back on in finally, even if the form throws.
                    site.EnableModelessUI(Interop.FALSE);
                    using (var infoForm = new PageInformationForm(doc)) {
                        infoForm.ShowDialog(owner);
                    }
                }
                finally {
                    site.EnableModelessUI(Interop.TRUE);
                }
                doc = null;
            }
        }
    }
}
