using System;
using System.Drawing;

namespace solroVo.WebDevHelper.UserInterface.Tasks {
	/// <summary>
	/// The task panel's images, embedded as solroVo.WebDevHelper.UserInterface.Tasks.*.png. Each
	/// call returns a new bitmap; the lines cache their own.
	/// </summary>
	internal static class Resources {
		internal static Bitmap Collapse {
			get { return new Bitmap(typeof(Resources), "Collapse.png"); }
		}

		internal static Bitmap Error {
			get { return new Bitmap(typeof(Resources), "Error.png"); }
		}

		internal static Bitmap Expand {
			get { return new Bitmap(typeof(Resources), "Expand.png"); }
		}

		internal static Bitmap Information {
			get { return new Bitmap(typeof(Resources), "Information.png"); }
		}

		internal static Bitmap Warning {
			get { return new Bitmap(typeof(Resources), "Warning.png"); }
		}
	}
}
