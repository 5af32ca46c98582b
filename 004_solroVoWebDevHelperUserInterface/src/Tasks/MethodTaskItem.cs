using System;
using System.Security.Permissions;

namespace solroVo.WebDevHelper.UserInterface.Tasks {

	/// <summary>
	/// A task item that calls the task list's method named by MethodName. The class is sealed, so
	/// only the link demand applies here.
	/// </summary>
	[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
	public sealed class MethodTaskItem : MethodTaskItemBase {

		public MethodTaskItem(string methodName, string text, string category, string description) : base(methodName, text, category, description) {
		}

		public MethodTaskItem(string methodName, string text, string category, string description, object image) : base(methodName, text, category, description, image) {
		}
	}
}
