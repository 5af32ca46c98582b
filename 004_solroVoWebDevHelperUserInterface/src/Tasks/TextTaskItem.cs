using System;
using System.Security.Permissions;

namespace solroVo.WebDevHelper.UserInterface.Tasks {

	/// <summary>
	/// A task item that only shows text, with an optional image (an Image, or null) to its left.
	/// </summary>
	[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
	public sealed class TextTaskItem : TaskItem {

		//--- Fields ---

		private object _image;
		private bool _isHeading;

		//--- Constructors ---

		public TextTaskItem(string text, string category, string description, object image)
			: base(text, category, description) {
			_image = image;
		}

		//--- Properties ---

		public object Image {
			get { return _image; }
		}

		/// <summary>
		/// A heading shows in bold.
		/// </summary>
		public bool IsHeading {
			get { return _isHeading; }
			set { _isHeading = value; }
		}
	}
}
