/*
 * Fills a two-column list with one row for each property read from the document interface, each
 * through AddItem, which blanks any row whose call doesn't return S_OK.
 */
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace solroVo.WebDevHelper.UserInterface.PageTools {
    /// <summary>
    /// Lists what the document tells about the page. A value the document can't give shows as
    /// empty.
    /// </summary>
    internal sealed class PageInformationForm : Form {

        //--- Fields ---

        private ListView _infoListView;
        private Button _closeButton;

        //--- Constructors ---

        public PageInformationForm(Interop.IBHODocument document) {
            InitializeComponent();

            string value;
            int width;
            int height;
            // Arguments are evaluated left to right, so each getter fills value before the third
            // argument reads it; the same variable is reused for every row.
            AddItem("Title", document.GetTitle(out value), value);
            AddItem("Location", document.GetLocation(out value), value);
            AddItem("Domain", document.GetDomain(out value), value);
            AddItem("Referrer", document.GetReferrer(out value), value);
            AddItem("Cookie", document.GetCookie(out value), value);
            AddItem("Charset", document.GetCharset(out value), value);
            AddItem("MIME Type", document.GetMimeType(out value), value);
            AddItem("Compatibility Mode", document.GetCompatMode(out value), value);
            AddItem("File Size", document.GetFileSize(out value), value);
            // A size of 1024 by 768 shows as "1024 x 768"; the text is built even when the call
            // fails, but AddItem then replaces it with an empty string.
            AddItem("Page Size", document.GetPageSize(out width, out height), FormatSize(width, height));
            AddItem("View Size", document.GetViewSize(out width, out height), FormatSize(width, height));
        }

        //--- Methods ---

        private void AddItem(string name, int result, string value) {
            // A null value from a call that succeeded is also shown as empty.
            if ((result != Interop.S_OK) || (value == null)) {
                value = string.Empty;
            }
            _infoListView.Items.Add(new ListViewItem(new string[] { name, value }));
        }

        private static string FormatSize(int width, int height) {
            return string.Format(CultureInfo.CurrentCulture, "{0} x {1}", width, height);
        }

        private void InitializeComponent() {
            _infoListView = new ListView();
            _infoListView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _infoListView.Location = new Point(8, 8);
            _infoListView.Size = new Size(464, 280);
            _infoListView.View = View.Details;
            _infoListView.FullRowSelect = true;
            _infoListView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            _infoListView.Columns.Add("Property", 130);
            _infoListView.Columns.Add("Value", 310);

            _closeButton = new Button();
            _closeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            _closeButton.DialogResult = DialogResult.OK;
            _closeButton.Location = new Point(397, 296);
            _closeButton.Size = new Size(75, 23);
            _closeButton.Text = "Close";

            AcceptButton = _closeButton;
            CancelButton = _closeButton;
            ClientSize = new Size(480, 327);
            Controls.Add(_infoListView);
            Controls.Add(_closeButton);
            MaximizeBox = false;
            MinimizeBox = false;
            MinimumSize = new Size(320, 240);
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Page Information";
        }
    }
}
