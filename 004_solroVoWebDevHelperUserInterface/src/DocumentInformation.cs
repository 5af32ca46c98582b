/*
 * Reads development information for the current browser page by looking for a .DEVINFO cookie.
 * When the cookie is present, it records the debug and trace flags, the page's trace markup and
 * view state, and an application-relative URL that is later resolved against the page location.
 * All of this happens once, in the constructor, through the site's document. The properties only
 * expose the captured values, so an instance reflects the page as it was when it was created.
 */
using System;

using Interop = solroVo.WebDevHelper.Interop;

namespace solroVo.WebDevHelper.UserInterface {

	internal sealed class DocumentInformation {
		private string _appRelativeUrl;
		private Uri _uri;
		private bool _traceEnabled;
		private bool _debugEnabled;

		private bool _hasInformation = false;
		private string _traceData;
		private string _stateData;
		private bool _encryptedStateData;

		public DocumentInformation(Interop.IBHOUserInterfaceSite site, bool hideTraceInfo) {
			// Get the document.

			int hr;
			// If the document can't be obtained, every field keeps its default and HasInformation
			// stays false.
			Interop.IBHODocument document = null;
			hr = site.GetDocument(out document);
			if (hr != Interop.S_OK || document == null) {
				return;
			}

			// Get the cookie.

			string cookie;
			hr = document.GetCookie(out cookie);
			if (hr == Interop.S_OK && !string.IsNullOrEmpty(cookie)) {
				// Split cookie elements.

				string[] cookies = cookie.Split(';');
				foreach (string cookiePair in cookies) {
					// Split pair.

					string[] cookieValues = cookiePair.Split('=');
					// Names are trimmed because pairs after the first one begin with a space. A
					// value that itself contains '=' splits into more than two parts and is
					// ignored.
					if (cookieValues != null && cookieValues.Length == 2 && cookieValues[0].Trim() == ".DEVINFO") {
						_hasInformation = true;

						// Update values.

						string info = cookieValues[1];

						// Debug enabled.

						if (info.IndexOf("[debug]") >= 0) {
							_debugEnabled = true;
						}

						// Trace enabled.

						if (info.IndexOf("[trace]") >= 0) {
							document.GetAttribute("__asptrace", "innerHTML", out _traceData);
							// Trace counts as enabled only when the cookie carries the marker and
							// the page actually holds non-empty trace markup.
							if (!string.IsNullOrEmpty(_traceData)) {
								_traceEnabled = true;

								// Hide standard trace data.

								if (hideTraceInfo) {
									document.SetStyleAttribute("__asptrace", "display", "none");
								}
							}
						}

						// Get __VIEWSTATE information.

						document.GetAttribute("__VIEWSTATE", "value", out _stateData);
						hr = document.GetAttribute("__VIEWSTATEENCRYPTED", "value", out cookie);
						// A successful lookup is taken to mean the encrypted view state field
						// exists; its value is not used.
						if (hr == Interop.S_OK) {
							_encryptedStateData = true;
						}

						// Get URL information.

						int urlIndex = info.LastIndexOf('[');
						// The URL is the last bracketed token. For info "[debug][trace][/app/]",
						// the last '[' is at 14 and the length is 21, so Substring(15, 5) yields
						// "/app/". A '[' found only at index 0 gives no URL.
						if (urlIndex > 0) {
							_appRelativeUrl = info.Substring(urlIndex + 1, info.Length - urlIndex - 2);

							// Make URL absolute.

							string documentUrl;
							hr = document.GetLocation(out documentUrl);
							Uri documentUri = null;
							// If the location is missing or not absolute, the exception is
							// swallowed and _uri stays null, which HasUriInformation then reports.
							try {
								documentUri = new Uri(documentUrl, UriKind.Absolute);
							}
							catch { }
							_uri = documentUri;
						}
					}
				}
			}
		}

		public bool DebugEnabled {
			get {
				return _debugEnabled;
			}
		}

		public bool EncryptedStateData {
			get {
				return _encryptedStateData;
			}
		}

		public bool HasInformation {
			get {
				return _hasInformation;
			}
		}

		public bool HasUriInformation {
			get {
				return (_uri != null);
			}
		}

		public string StateData {
			get {
				if (_stateData == null) {
					return string.Empty;
				}
				return _stateData;
			}
		}

		public string TraceData {
			get {
				if (_traceData == null) {
					return string.Empty;
				}
				return _traceData;
			}
		}

		public bool TraceEnabled {
			get {
				return _traceEnabled;
			}
		}

		public Uri GetDevInfoUri(string devInfoUri) {
			return new Uri(_uri, (_appRelativeUrl + devInfoUri));
		}
	}
}
