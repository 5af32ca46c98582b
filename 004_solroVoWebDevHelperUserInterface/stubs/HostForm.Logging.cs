// The stand-in host: HTTP logging of its requests (see HostForm.cs). While the site's logging is
// on, each request goes through a new HttpLog as IBHOHttpLog, the way the native helper object
// reports the browser's requests: CreateLog and Start when the request starts, Connect when the
// response arrives, then the headers, the body in chunks from unmanaged memory, and Complete.
using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using solroVo.WebDevHelper.UserInterface.HttpTools;

namespace solroVo.WebDevHelper.Host
{
    internal sealed partial class HostForm
    {
        private const int ResponseChunkSize = 4096;

        private bool _httpLogging;

        /// <summary>
        /// The log item of the request in progress; null when logging is off or the URL was
        /// filtered out.
        /// </summary>
        private Interop.IBHOHttpLogItem _logItem;

        int Interop.IBHOUserInterfaceSite.GetHttpLogging(out int fEnabled)
        {
            fEnabled = _httpLogging ? Interop.TRUE : Interop.FALSE;
            return Interop.S_OK;
        }

        int Interop.IBHOUserInterfaceSite.SetHttpLogging(int fEnable)
        {
            _httpLogging = (fEnable != Interop.FALSE);
            return Interop.S_OK;
        }

        /// <summary>
        /// Called by Download as the request starts.
        /// </summary>
        private void StartLogItem(HttpWebRequest request)
        {
            _logItem = null;
            if (_httpLogging)
            {
                object logItem;
                if (((Interop.IBHOHttpLog)new HttpLog()).CreateLog(request.RequestUri.AbsoluteUri, out logItem) == Interop.S_OK)
                {
                    _logItem = (Interop.IBHOHttpLogItem)logItem;
                    _logItem.Start();
                }
            }
        }

        /// <summary>
        /// Called by Download when the response has arrived.
        /// </summary>
        private void ConnectLogItem()
        {
            if (_logItem != null)
            {
                _logItem.Connect();
            }
        }

        /// <summary>
        /// Hands the headers (each block as raw text: the request line or status line, then one
        /// "Name: value" line per header) and the body to the log item and completes it.
        /// </summary>
        partial void OnDownloaded(HttpWebRequest request, HttpWebResponse response, byte[] body)
        {
            Interop.IBHOHttpLogItem logItem = _logItem;
            _logItem = null;
            if (logItem == null)
            {
                return;
            }

            string requestHeaders = request.Method + " " + request.RequestUri.PathAndQuery + " HTTP/" + request.ProtocolVersion + "\r\n" + GetHeaderText(request.Headers);
            string responseHeaders = "HTTP/" + response.ProtocolVersion + " " + (int)response.StatusCode + " " + response.StatusDescription + "\r\n" + GetHeaderText(response.Headers);
            logItem.AddMetadata(requestHeaders, (int)response.StatusCode, responseHeaders);

            IntPtr buffer = Marshal.AllocHGlobal(ResponseChunkSize);
            try
            {
                for (int offset = 0; offset < body.Length; offset += ResponseChunkSize)
                {
                    int count = Math.Min(ResponseChunkSize, body.Length - offset);
                    Marshal.Copy(body, offset, buffer, count);
                    logItem.AddResponseData(buffer, count);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }

            logItem.Complete();
        }

        private static string GetHeaderText(WebHeaderCollection headers)
        {
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < headers.Count; i++)
            {
                text.Append(headers.GetKey(i) + ": " + headers.Get(i) + "\r\n");
            }
            text.Append("\r\n");
            return text.ToString();
        }
    }
}
