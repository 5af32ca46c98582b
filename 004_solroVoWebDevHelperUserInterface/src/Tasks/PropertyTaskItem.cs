/*
 * Describes a task-list entry bound to a named member, with settable flags for read-only,
 * protected and wrapping. The member name is required and fixed once constructed, while the
 * display name, category and description go to the TaskItem base.
 */
using System;
using System.Security.Permissions;

namespace solroVo.WebDevHelper.UserInterface.Tasks {

    /// <summary>
    /// Callers that link to this class must hold permission to call unmanaged code.
    /// </summary>
    [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
    public sealed class PropertyTaskItem : TaskItem {

        //--- Fields ---

        private string _memberName;
        private bool _readOnly;
        private bool _isProtected;
        private bool _canWrap;

        //--- Constructors ---

        public PropertyTaskItem(string memberName, string displayName)
            : this(memberName, displayName, null, null) {
        }

        public PropertyTaskItem(string memberName, string displayName, string category)
            : this(memberName, displayName, category, null) {
        }

        public PropertyTaskItem(string memberName, string displayName, string category, string description)
            : base(displayName, category, description) {
            // An empty member name is rejected just like null, and both throw
            // ArgumentNullException.
            if ((memberName == null) || (memberName.Length == 0)) {
                throw new ArgumentNullException("memberName");
            }
            _memberName = memberName;
        }

        //--- Properties ---

        public bool CanWrap {
            get { return _canWrap; }
            set { _canWrap = value; }
        }

        public bool IsProtected {
            get { return _isProtected; }
            set { _isProtected = value; }
        }

        public bool IsReadOnly {
            get { return _readOnly; }
            set { _readOnly = value; }
        }

        public string MemberName {
            get { return _memberName; }
        }
    }
}
