using System;
using System.Collections;
using System.Security.Permissions;

namespace solroVo.WebDevHelper.UserInterface.Tasks {

	/// <summary>
	/// A collapsible group of task items, one level deep. Whether it is expanded is kept in the
	/// task list's boolean property named by MemberName.
	/// </summary>
	[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
	public sealed class GroupTaskItem : TaskItem {

		//--- Fields ---

		private bool _isHeading;
		private ArrayList _items;
		private string _memberName;

		//--- Constructors ---

		public GroupTaskItem(string memberName, string text, string category, string description)
			: base(text, category, description) {
			_memberName = memberName;
			_items = new ArrayList();
		}

		//--- Properties ---

		/// <summary>
		/// A heading shows its text in bold.
		/// </summary>
		public bool IsHeading {
			get { return _isHeading; }
			set { _isHeading = value; }
		}

		/// <summary>
		/// The task items of the group; a group may not hold another group.
		/// </summary>
		public IList Items {
			get { return _items; }
		}

		public string MemberName {
			get { return _memberName; }
		}
	}
}
