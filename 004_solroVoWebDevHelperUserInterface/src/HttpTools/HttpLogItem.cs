/*
 * Holds one captured HTTP exchange as the native side reports it. Start, Connect and Complete
 * stamp times; AddMetadata stores raw header text and the status code; AddRequestData stores the
 * posted body; and AddResponseData appends response chunks into a growing memory stream. The
 * viewing properties turn this raw data into usable forms on first access and cache the results.
 * Headers are parsed, request data is split into name/value pairs, and the response stream is
 * frozen into a byte array that is then decoded as text. Complete raises HttpLog's LogComplete
 * event with this item as sender.
 */
using System;
using System.IO;
using System.Collections;
using System.Runtime.InteropServices;

using Interop = solroVo.WebDevHelper.Interop;

namespace solroVo.WebDevHelper.UserInterface.HttpTools {
	internal sealed class HttpLogItem : Interop.IBHOHttpLogItem {
		private string _url;
		private string _requestHeaderText;
		private string _responseHeaderText;
		private HttpHeaderCollection _requestHeaders;
		private HttpHeaderCollection _responseHeaders;
		private IList _requestDataItems;
		private string _requestData;
		private string _responseText;
		private byte[] _responseBytes;
		private MemoryStream _responseStream;
		private bool _isBinaryResponse;
		private DateTime _startTime;
		private DateTime _connectTime;
		private DateTime _completeTime;
		private int _statusCode;
		private bool _visited;

		public HttpLogItem(string url) {
			_url = url;
		}

		public bool IsBinaryResponse {
			get {
				return _isBinaryResponse;
			}
		}

		/// <summary>
		/// Both timings subtract from _startTime. A stamp that was never set stays
		/// DateTime.MinValue and gives a large negative span.
		/// </summary>
		public TimeSpan ConnectionTime {
			get {
				return _connectTime - _startTime;
			}
		}

		/// <summary>
		/// Only 5xx codes count as errors; 4xx responses do not.
		/// </summary>
		public bool IsError {
			get {
				return (_statusCode >= 500 && _statusCode <= 599);
			}
		}

		public string RequestData {
			get {
				return _requestData;
			}
		}

		/// <summary>
		/// Returns a flat list alternating names and values; for example, "a=1&amp;b=%20" gives a,
		/// 1, b and a space. If any part lacks exactly one '=', the whole list is discarded and an
		/// empty array is returned. The result is cached after the first call.
		/// </summary>
		public IList RequestDataItems {
			get {
				if (_requestDataItems == null && !string.IsNullOrEmpty(_requestData))
				{
					_requestDataItems = new ArrayList();

					try
					{
						string[] dataParts = _requestData.Split('&');
						foreach (string dataPart in dataParts)
						{
							string[] dataItem = dataPart.Split('=');

							if (dataItem.Length == 2)
							{
								string name = System.Web.HttpUtility.UrlDecode(dataItem[0]);
								string value = System.Web.HttpUtility.UrlDecode(dataItem[1]);

								// View state values are replaced by a note giving their decoded
								// length.
								if (name.Equals("__VIEWSTATE", StringComparison.Ordinal))
								{
									value = "... (" + value.Length + " characters)";
								}

								_requestDataItems.Add(name);
								_requestDataItems.Add(value);
							}
							else
							{
								_requestDataItems = null;
								break;
							}
						}
					}
					catch (Exception)
					{
					}
				}

				if (_requestDataItems == null)
				{
					_requestDataItems = new string[] {};
				}

				return _requestDataItems;
			}
		}

		public HttpHeaderCollection RequestHeaders {
			get {
				if (_requestHeaders == null) {
					_requestHeaders = HttpHeaderCollection.GetHeaders(_requestHeaderText);
				}

				return _requestHeaders;
			}
		}

		public HttpHeaderCollection ResponseHeaders {
			get {
				if (_responseHeaders == null) {
					_responseHeaders = HttpHeaderCollection.GetHeaders(_responseHeaderText);
				}

				return _responseHeaders;
			}
		}

		public byte[] ResponseBytes {
			get {
				// Copies the stream into an array once and then drops the stream, so later reads
				// return the cached array.
				if (_responseBytes == null && _responseStream != null) {
					_responseStream.Position = 0;
					int length = (int)_responseStream.Length;
					_responseBytes = new byte[length];

					_responseStream.Read(_responseBytes, 0, length);
					_responseStream = null;
				}

				return _responseBytes;
			}
		}

		public string ResponseText {
			get {
				if (_responseText == null) {
					if (ResponseBytes != null && ResponseBytes.Length > 0) {
						// The encoding comes from a byte order mark when one is present, otherwise
						// from StreamReader's UTF-8 default.
						StreamReader reader = new StreamReader(new MemoryStream(ResponseBytes), true);
						_responseText = reader.ReadToEnd();
						reader.Close();
					}
					else {
						_responseText = string.Empty;
					}
				}

				return _responseText;
			}
		}

		public TimeSpan ResponseTime {
			get {
				return _completeTime - _startTime;
			}
		}

		public DateTime StartTime {
			get {
				return _startTime;
			}
		}

		public int StatusCode {
			get {
				return _statusCode;
			}
		}

		public string Url {
			get {
				return _url;
			}
		}

		public bool Visited {
			get {
				return _visited;
			}
			set {
				_visited = true;
			}
		}


		int Interop.IBHOHttpLogItem.Start() {
			_startTime = DateTime.Now;
			return Interop.S_OK;
		}

		int Interop.IBHOHttpLogItem.Connect() {
			_connectTime = DateTime.Now;
			return Interop.S_OK;
		}

		int Interop.IBHOHttpLogItem.Complete() {
			_completeTime = DateTime.Now;
			// Listeners run synchronously on the calling thread, after the completion time is set.
			HttpLog.OnLogComplete(this);
			return Interop.S_OK;
		}

		int Interop.IBHOHttpLogItem.AddMetadata(string szRequestHeaders, int dwStatusCode, string szResponseHeaders) {
			// Header text is kept raw; RequestHeaders and ResponseHeaders parse it on first
			// access.
			_requestHeaderText = szRequestHeaders;
			_responseHeaderText = szResponseHeaders;
			_statusCode = dwStatusCode;

			return Interop.S_OK;
		}

		int Interop.IBHOHttpLogItem.AddRequestData(IntPtr pData, int cbData) {
			// The body is read as ANSI text of exactly cbData bytes, and a later call replaces the
			// earlier data.
			_requestData = Marshal.PtrToStringAnsi(pData, cbData);
			return Interop.S_OK;
		}

		int Interop.IBHOHttpLogItem.AddResponseData(IntPtr pData, int cbData) {
			try {
				// Sizing and binary detection run only for the first chunk.
				if (_responseStream == null) {
					// Determine the response size, if possible.

					int responseLength = 0;

					if (!string.IsNullOrEmpty(_responseHeaderText)) {
						// The header must not start the text (index > 0), which holds when a
						// status line precedes it, and 16 is the length of "Content-Length: ". For
						// "HTTP/1.1 200 OK\r\nContent-Length: 1234\r\n", the value 1234 becomes
						// the initial capacity.
						int responseLengthIndex = _responseHeaderText.IndexOf("Content-Length: ");
						if (responseLengthIndex > 0) {
							responseLengthIndex += 16;
							int responseLengthEndIndex = _responseHeaderText.IndexOf("\r", responseLengthIndex);
							if (responseLengthEndIndex < 0) {
								responseLengthEndIndex = _responseHeaderText.IndexOf("\n", responseLengthIndex);
							}

							if (responseLengthEndIndex > 0) {
								string responseLengthText = _responseHeaderText.Substring(responseLengthIndex, responseLengthEndIndex - responseLengthIndex);
								int.TryParse(responseLengthText.Trim(), out responseLength);
							}
						}
					}

					// A missing or unparsable length falls back to twice the chunk size, so a
					// 4096-byte first chunk reserves 8192.
					if (responseLength == 0) {
						// We cannot determine the size of the response.
						// Assume a factor TWO increase for the response (usually uncompressed).

						responseLength = cbData * 2;
					}

					// Initialize the buffer.

					_responseStream = new System.IO.MemoryStream(responseLength);

					// Try to determine if we are reading binary data.

					for (int i = 0; i < Math.Min(cbData, 16); i++) {
						// Only the first 16 bytes of the first chunk are checked. Tab, CR and LF
						// are allowed; any other control byte, or any byte above 127, marks the
						// response as binary.
						byte b = Marshal.ReadByte(pData, i);
						if (b == 9 || b == 13 || b == 10)
							continue;
						if (b < 32 || b > 127) {
							_isBinaryResponse = true;
							break;
						}
					}
				}
				else {
					// Update the minimum required capacity if necessary (never shrink the buffer).

					_responseStream.Capacity = Math.Max(_responseStream.Capacity, (int)_responseStream.Length + cbData);
				}

				// Write to the buffer stream.

				for (int i = 0; i < cbData; i++) {
					_responseStream.WriteByte(Marshal.ReadByte(pData, i));
				}
			}
			catch (Exception) { }

			// Failures while buffering are swallowed and S_OK is still returned, so only part of
			// the response may be kept.
			return Interop.S_OK;
		}
	}
}
