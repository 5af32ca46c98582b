// A plain stand-in for Internet Explorer and the native helper object of the Web Development
// Helper, which can't be had here. It loads a URL over HTTP (keeping cookies), shows the page's
// markup as plain text, and hosts BHOUserInterface through IBHOUserInterface with itself as the
// IBHOUserInterfaceSite, as the native side would.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;
using solroVo.WebDevHelper.UserInterface;

namespace solroVo.WebDevHelper.Host
{
    internal sealed partial class HostForm : Form, Interop.IBHOUserInterfaceSite
    {
        private TextBox _addressTextBox;
        private TextBox _pageTextBox;
        private Panel _barPanel;
        private BHOUserInterface _bar;
        private CookieContainer _cookies;
        private HostDocument _document;

        /// <summary>
        /// The text of each script the page references by src, by its absolute URL.
        /// </summary>
        private Dictionary<string, string> _scriptSources;

        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new HostForm(args.Length > 0 ? args[0] : string.Empty));
        }

        public HostForm(string url)
        {
            _cookies = new CookieContainer();
            _scriptSources = new Dictionary<string, string>();

            _addressTextBox = new TextBox();
            _addressTextBox.Dock = DockStyle.Top;
            _addressTextBox.Text = url;
            _addressTextBox.KeyDown += new KeyEventHandler(OnAddressTextBoxKeyDown);

            _pageTextBox = new TextBox();
            _pageTextBox.Dock = DockStyle.Fill;
            _pageTextBox.Multiline = true;
            _pageTextBox.ReadOnly = true;
            _pageTextBox.HideSelection = false;
            _pageTextBox.ScrollBars = ScrollBars.Both;
            _pageTextBox.WordWrap = false;
            _pageTextBox.Font = new Font("Lucida Console", 8.25F);

            _barPanel = new Panel();
            _barPanel.Dock = DockStyle.Bottom;
            _barPanel.Height = 260;

            Controls.Add(_pageTextBox);
            Controls.Add(_barPanel);
            Controls.Add(_addressTextBox);
            ClientSize = new Size(900, 640);
            Text = "Web Development Helper Host";
        }

        /// <summary>
        /// The text view that shows the loaded page.
        /// </summary>
        internal TextBox PageView
        {
            get { return _pageTextBox; }
        }

        /// <summary>
        /// Gets the URL over HTTP with the host's cookies. An HTTP error status still gives its
        /// response and body; a failure to connect throws.
        /// </summary>
        internal byte[] Download(Uri uri, out HttpWebResponse response)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            request.CookieContainer = _cookies;
            StartLogItem(request);
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex)
            {
                response = ex.Response as HttpWebResponse;
                if (response == null)
                {
                    throw;
                }
            }
            ConnectLogItem();

            MemoryStream body = new MemoryStream();
            using (Stream stream = response.GetResponseStream())
            {
                stream.CopyTo(body);
            }
            response.Close();
            OnDownloaded(request, response, body.ToArray());
            return body.ToArray();
        }

        internal CookieContainer Cookies
        {
            get { return _cookies; }
        }

        /// <summary>
        /// Loads the page, then the scripts and images it references, and tells the bar that a
        /// document is available.
        /// </summary>
        internal void Navigate(string url)
        {
            try
            {
                Uri uri = new Uri(url, UriKind.Absolute);
                HttpWebResponse response;
                byte[] body = Download(uri, out response);
                _document = new HostDocument(this, response, body);
                _pageTextBox.Text = _document.Text;
                _pageTextBox.Select(0, 0);
                _addressTextBox.Text = response.ResponseUri.AbsoluteUri;

                _scriptSources.Clear();
                foreach (string source in _document.GetResourceUrls("//script[@src]", "src"))
                {
                    HttpWebResponse scriptResponse;
                    byte[] script = Download(new Uri(response.ResponseUri, source), out scriptResponse);
                    _scriptSources[new Uri(response.ResponseUri, source).AbsoluteUri] = _document.Encoding.GetString(script);
                }
                foreach (string source in _document.GetResourceUrls("//img[@src]", "src"))
                {
                    HttpWebResponse imageResponse;
                    Download(new Uri(response.ResponseUri, source), out imageResponse);
                }
            }
            catch (Exception ex)
            {
                _document = null;
                _pageTextBox.Text = ex.Message;
            }

            OnDocumentLoaded();
            ((Interop.IBHOUserInterface)_bar).Update(_document != null ? Interop.TRUE : Interop.FALSE);
        }

        /// <summary>
        /// Called for every completed request of the host; the HTTP logging part hands it on.
        /// </summary>
        partial void OnDownloaded(HttpWebRequest request, HttpWebResponse response, byte[] body);

        /// <summary>
        /// Called after a page has loaded; the scripting part runs the page's scripts.
        /// </summary>
        partial void OnDocumentLoaded();

        private void OnAddressTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                Navigate(_addressTextBox.Text);
                e.SuppressKeyPress = true;
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (_bar != null)
            {
                ((Interop.IBHOUserInterfaceSite)this).CloseUI();
            }
            base.OnFormClosed(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            _bar = new BHOUserInterface();
            IntPtr hwnd;
            ((Interop.IBHOUserInterface)_bar).Initialize(this, _barPanel.Handle, out hwnd);
            _bar.Dock = DockStyle.Fill;
            _barPanel.Controls.Add(_bar);
            ((Interop.IBHOUserInterface)_bar).Update(Interop.FALSE);

            if (_addressTextBox.Text.Length != 0)
            {
                Navigate(_addressTextBox.Text);
            }
        }

        #region IBHOUserInterfaceSite

        int Interop.IBHOUserInterfaceSite.CloseUI()
        {
            ((Interop.IBHOUserInterface)_bar).Close();
            _bar = null;
            _barPanel.Visible = false;
            return Interop.S_OK;
        }

        int Interop.IBHOUserInterfaceSite.UpdateFocusUI(int fFocus)
        {
            return Interop.S_OK;
        }

        int Interop.IBHOUserInterfaceSite.EnableModelessUI(int fEnable)
        {
            return Interop.S_OK;
        }

        int Interop.IBHOUserInterfaceSite.GetDocument(out Interop.IBHODocument ppDocument)
        {
            ppDocument = _document;
            return (_document != null) ? Interop.S_OK : Interop.E_FAIL;
        }

        #endregion
    }
}
