using System;
using System.Security.Permissions;

namespace solroVo.WebDevHelper.UserInterface.Tasks {

	/// <summary>
	/// An alert message in the task list. With a method name, the message shows as a link that
	/// calls that method of the task list with UserData; without one, as plain text.
	/// </summary>
	[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
	public sealed class MessageTaskItem : TaskItem {

		//--- Fields ---

		private MessageTaskItemType _messageType;
		private string _methodName;
		private object _userData;

		//--- Constructors ---

		public MessageTaskItem(MessageTaskItemType messageType, string text, string category, string description, string methodName, object userData)
			: base(text, category, description) {
			_messageType = messageType;
			_methodName = methodName;
			_userData = userData;
		}

		//--- Properties ---

		public MessageTaskItemType MessageType {
			get { return _messageType; }
		}

		/// <summary>
		/// The method the message's link calls, or an empty string for a message without a link.
		/// </summary>
		public string MethodName {
			get {
				if (_methodName == null) {
					return String.Empty;
				}
				return _methodName;
			}
		}

		public object UserData {
			get { return _userData; }
		}
	}
}
