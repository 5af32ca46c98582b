using System.Windows.Forms;

namespace solroVo.WebDevHelper.UserInterface.ServerTools {
	internal static class ServerTasks {
		public static void RestartApplication(IWin32Window owner, DocumentInformation docInfo) {
		}

		public static void ShowCache(IWin32Window owner, DocumentInformation docInfo) {
		}

		public static void ShowState(IWin32Window owner, DocumentInformation docInfo) {
		}

		public static void ShowTrace(IWin32Window owner, DocumentInformation docInfo) {
		}
	}
}
