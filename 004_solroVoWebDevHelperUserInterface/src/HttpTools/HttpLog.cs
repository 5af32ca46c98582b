/*
 * Decides which browser requests get recorded and keeps the recorded items in one process-wide
 * list. The native side calls CreateLog for each URL. The URL is tested against either an
 * extension list or a regular expression, optionally inverted by the exclude preference. An
 * accepted URL gets a new HttpLogItem, which is stored and handed back for the native side to fill
 * in. Filter state lives in static fields that the static constructor loads from preferences and
 * SetFilter replaces, so all instances share it. Items announce completion through OnLogComplete,
 * which raises LogComplete.
 */
using System;
using System.IO;
using System.Collections;
using System.Text.RegularExpressions;

using Interop = solroVo.WebDevHelper.Interop;

namespace solroVo.WebDevHelper.UserInterface.HttpTools {

	public sealed class HttpLog : Interop.IBHOHttpLog {
		private static ArrayList Log;
		private static string Filter;
		private static ArrayList FilterExtensions;
		private static Regex FilterRegex;

		/// <summary>
		/// A stored filter that fails to compile or parse is dropped from both memory and
		/// preferences, so a bad value does not break logging on later starts.
		/// </summary>
		static HttpLog() {
			Filter = BHO.Preferences.HttpLogFilter;
			if (!string.IsNullOrEmpty(Filter)) {
				try {
					if (BHO.Preferences.RegexHttpLogFilter) {
						RegexOptions options = RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline;
						FilterRegex = new Regex(Filter, options);
					}
					else {
						FilterExtensions = ParseFilter(Filter);
					}
				}
				catch {
					// Ignore filters.

					Filter = null;
					BHO.Preferences.HttpLogFilter = null;
				}
			}
		}

		public HttpLog() {
		}

		public static bool ExcludeFilter {
			get {
				return BHO.Preferences.ExcludeHttpLogFilter;
			}
		}

		public static string FilterText {
			get {
				if (Filter == null) {
					return string.Empty;
				}
				else {
					return Filter;
				}
			}
		}

		/// <summary>
		/// Returns a read-only wrapper over the live list, not a copy. Before the first item, or
		/// after Clear, it returns an empty array.
		/// </summary>
		public static ICollection Logs {
			get {
				if (Log == null) {
					return new HttpLogItem[0];
				}
				else {
					return ArrayList.ReadOnly(Log);
				}
			}
		}

		public static bool RegexFilter {
			get {
				return BHO.Preferences.RegexHttpLogFilter;
			}
		}

		internal static void Clear() {
			Log = null;
		}

		internal static void DeleteLog(HttpLogItem item) {
			if (Log != null) {
				Log.Remove(item);
			}
		}

		public static event EventHandler LogComplete;

		internal static void OnLogComplete(HttpLogItem item) {
			if (LogComplete != null) {
				LogComplete(item, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Turns the comma-separated Filter text into dot-prefixed extensions; for example, "aspx,
		/// .js" gives ".aspx" and ".js".
		/// </summary>
		private static ArrayList ParseFilter(string filterText) {
			ArrayList extensions = new ArrayList();

			if (!string.IsNullOrEmpty(Filter)) {
				string[] extList = Filter.Split(',');
				foreach (string ext in extList) {
					string extText = ext.Trim();
					if (!extText.StartsWith(".")) {
						extText = "." + extText;
					}
					extensions.Add(extText);
				}
			}

			return extensions;
		}

		/// <summary>
		/// Preferences are written before validation. When a pattern is rejected, the method
		/// returns false with both filter fields null, so CreateLog records every URL until a valid
		/// filter is set.
		/// </summary>
		public static bool SetFilter(string filterText, bool excludeFilter, bool regexFilter) {
			BHO.Preferences.HttpLogFilter = filterText;
			BHO.Preferences.ExcludeHttpLogFilter = excludeFilter;
			BHO.Preferences.RegexHttpLogFilter = regexFilter;

			Filter = filterText;
			FilterExtensions = null;
			FilterRegex = null;

			if (!string.IsNullOrEmpty(filterText)) {
				if (regexFilter) {
					RegexOptions options = RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline;
					try {
						FilterRegex = new Regex(filterText, options);
					}
					catch {
						// Invalid expression.
						return false;
					}
				}
				else {
					try {
						FilterExtensions = ParseFilter(filterText);
					}
					catch {
						// Invalid extension filter.
						return false;
					}
				}
			}

			// Valid filter.
			return true;
		}



		#region IBHOHttpLog implementation

		int Interop.IBHOHttpLog.CreateLog(string szUrl, out object ppLogItem) {
			ppLogItem = null;

			// When no filter has been built, every URL is logged.
			if (FilterExtensions != null || FilterRegex!= null)
			{
				// Check extension or regex filter.

				bool isSkipped = true;
				if (FilterExtensions != null && FilterExtensions.Count > 0)
				{
					// Match on extensions.

					try {
						Uri uri = new Uri(szUrl, UriKind.Absolute);
						string extension = Path.GetExtension(uri.AbsolutePath);
						if (extension.Length > 0 && FilterExtensions.Contains(extension)) {
							if (!ExcludeFilter) {
								isSkipped = false;
							}
						}
						else if (ExcludeFilter) {
							isSkipped = false;
						}
					}
					catch (Exception) {
						return Interop.E_INVALIDARG;
					}
				}
				else
				{
					// Match regular expression.

					bool isMatch = FilterRegex.IsMatch(szUrl);
					if (isMatch) {
						if (!ExcludeFilter) {
							isSkipped = false;
						}
					}
					else if (ExcludeFilter) {
						isSkipped = false;
					}
				}

				// S_FALSE tells the caller the URL was filtered out; ppLogItem stays null.
				if (isSkipped) {
					return Interop.S_FALSE;
				}
			}

			// Create a log item and track it.

			HttpLogItem item = new HttpLogItem(szUrl);
			// The list is created lazily, so the first item after Clear starts a new list.
			if (Log == null) {
				Log = new ArrayList();
			}
			Log.Add(item);
			ppLogItem = item;
			return Interop.S_OK;
		}

		#endregion
	}
}
