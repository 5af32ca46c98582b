/*
 * Base for task items identified by a method name, adding an optional image, caller data and the
 * places where the item may appear. Every constructor chains to the six-argument one. That
 * constructor rejects a null or empty method name and defaults to causing navigation and to
 * showing in both the context menu and the task list. Under the security attributes, both derived
 * classes and direct callers need unmanaged-code permission.
 */
using System;

namespace solroVo.WebDevHelper.UserInterface.Tasks {

	[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.InheritanceDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
	[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
	public abstract class MethodTaskItemBase : TaskItem {
		private bool _causesNavigation;
		private string _methodName;
		private MethodTaskItemUsages _itemUsage;
		private object _image;
		private object _userData;

		protected MethodTaskItemBase(string methodName, string text, string category) : this(methodName, text, category, string.Empty, null, null) {
		}

		protected MethodTaskItemBase(string methodName, string text, string category, string description) : this(methodName, text, category, description, null, null) {
		}

		protected MethodTaskItemBase(string methodName, string text, string category, string description, object image) : this(methodName, text, category, description, image, null) {
		}

		protected MethodTaskItemBase(string methodName, string text, string category, string description, object image, object userData) : base(text, category, description) {
			// An empty name throws ArgumentNullException too, not ArgumentException.
			if (string.IsNullOrEmpty(methodName)) {
				throw new ArgumentNullException("methodName");
			}

			// CausesNavigation and Usage are the only settings that can change after construction;
			// the name, image and user data are fixed here.
			_causesNavigation = true;
			_methodName = methodName;
			_image = image;
			_userData = userData;
			_itemUsage = MethodTaskItemUsages.ContextMenu | MethodTaskItemUsages.TaskList;
		}

		public bool CausesNavigation {
			get {
				return _causesNavigation;
			}
			set {
				_causesNavigation = value;
			}
		}

		public object Image {
			get {
				return _image;
			}
		}

		public string MethodName {
			get {
				return _methodName;
			}
		}

		public MethodTaskItemUsages Usage {
			get {
				return _itemUsage;
			}
			set {
				_itemUsage = value;
			}
		}

		public object UserData {
			get {
				return _userData;
			}
		}
	}
}
