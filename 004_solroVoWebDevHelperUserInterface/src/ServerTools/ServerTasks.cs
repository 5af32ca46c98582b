#region Imports

using System;
using System.Net;
using System.Web.UI;
using System.Windows.Forms;

#endregion

namespace solroVo.WebDevHelper.UserInterface.ServerTools {
	/// <summary>
	///		Opens the ASP.NET tools for the current document: view state, trace, cache and restart.
	/// </summary>
	internal static class ServerTasks {
		/// <summary>
		/// Requests DevInfo.AppRestart.axd and reports its Pair(success, message), or the error of
		/// the request.
		/// </summary>
		public static void RestartApplication(IWin32Window owner, DocumentInformation docInfo) {
			HttpWebRequest request = (HttpWebRequest) WebRequest.Create(docInfo.GetDevInfoUri("DevInfo.AppRestart.axd"));
			request.UseDefaultCredentials = true;
			string message;
			MessageBoxIcon icon = MessageBoxIcon.Stop;
			try {
				using (HttpWebResponse response = (HttpWebResponse) request.GetResponse()) {
					if (response.StatusCode != HttpStatusCode.OK) {
						message = "The returned HTTP status was " + response.StatusDescription + ".";
					} else {
						// The module writes its reply with the framework's formatter, so the same
						// class reads it.
						Pair result = (Pair) new ObjectStateFormatter().Deserialize(response.GetResponseStream());
						if ((bool) result.First) {
							message = "The application was restarted.";
							icon = MessageBoxIcon.Information;
						} else
							message = "The application could not be restarted.\r\n" + (string) result.Second;
					} // if
				} // using
			} catch (Exception ex) {
				message = ex.Message;
			} // try
			MessageBox.Show(owner, message, BHOResources.Title, MessageBoxButtons.OK, icon);
		} // method RestartApplication

		public static void ShowCache(IWin32Window owner, DocumentInformation docInfo) {
			using (CacheForm form = new CacheForm(docInfo)) {
				form.ShowDialog(owner);
			} // using
		} // method ShowCache

		public static void ShowState(IWin32Window owner, DocumentInformation docInfo) {
			using (StateForm form = new StateForm(docInfo.StateData, docInfo.EncryptedStateData)) {
				form.ShowDialog(owner);
			} // using
		} // method ShowState

		public static void ShowTrace(IWin32Window owner, DocumentInformation docInfo) {
			using (TraceForm form = new TraceForm(docInfo.TraceData)) {
				form.ShowDialog(owner);
			} // using
		} // method ShowTrace
	} // class ServerTasks
} // namespace solroVo.WebDevHelper.UserInterface.ServerTools
