using System;
using System.Collections;
using System.Collections.Specialized;
using System.Security.Permissions;

namespace solroVo.WebDevHelper.UserInterface.Tasks {

    /// <summary>
    /// Callers and subclasses must hold unmanaged code permission.
    /// </summary>
    [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
    [SecurityPermission(SecurityAction.InheritanceDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
    public abstract class TaskItem {

        //--- Fields ---

        private string _category;
        private string _description;
        private bool _enabled;
        private IDictionary _properties;
        private string _text;

        //--- Constructors ---

        protected TaskItem(string text, string category)
            : this(text, category, String.Empty) {
        }

        /// <summary>
        /// Text is required: both null and empty throw ArgumentNullException. Category and
        /// description may be null, and Enabled starts as true.
        /// </summary>
        protected TaskItem(string text, string category, string description) {
            if (String.IsNullOrEmpty(text)) {
                throw new ArgumentNullException("text");
            }
            _category = category;
            _description = description;
            _text = text;
            _enabled = true;
        }

        //--- Properties ---

        /// <summary>
        /// Gets the name of the category to which the <see cref="TaskItem"/> is
        /// associated in the task list.
        /// </summary>
        /// <value>
        /// The name of the category for the <see cref="TaskItem"/>.
        /// </value>
        public string Category {
            get {
                // Maps a null category to an empty string, so callers never see null.
                if (_category == null) {
                    return String.Empty;
                }
                return _category;
            }
        }

        /// <summary>
        /// Gets a custom description for the <see cref="TaskItem"/>.
        /// </summary>
        /// <value>
        /// A custom description for the <see cref="TaskItem"/>, or an empty string
        /// if no description is provided.
        /// </value>
        /// <remarks>
        /// This description is used for informational content within tool tips
        /// for items in the task list.
        /// </remarks>
        public string Description {
            get {
                // Maps a null description to an empty string, including one passed through the
                // three-argument constructor.
                if (_description == null) {
                    return String.Empty;
                }
                return _description;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the <see cref="TaskItem"/> is enabled for
        /// interaction.
        /// </summary>
        /// <value>
        /// <c>true</c> to enable the <see cref="TaskItem"/>; <c>false</c> to disable the
        /// <see cref="TaskItem"/>. The default is <c>true</c>.
        /// </value>
        /// <remarks>
        /// Most derived implementations of <see cref="TaskItem"/> will enable or disable
        /// interactions with the task item based on state contained within this
        /// property, such as should be reflected in the tasks list UI.
        /// </remarks>
        public bool Enabled {
            get {
                return _enabled;
            }
            set {
                _enabled = value;
            }
        }

        /// <summary>
        /// Gets properties associated with the <see cref="TaskItem"/>.
        /// </summary>
        public IDictionary Properties {
            get {
                // Created on first access. A HybridDictionary stays list-based while the count is
                // small.
                if (_properties == null) {
                    _properties = new HybridDictionary();
                }
                return _properties;
            }
        }

        /// <summary>
        /// Gets the text that is displayed for the <see cref="TaskItem"/> in the task list.
        /// </summary>
        /// <value>
        /// The text that is displayed for the <see cref="TaskItem"/> in the tasks list.
        /// </value>
        /// <remarks>
        /// Most implementations will show a control displaying this text, and
        /// potentially other related icons and content.  The display can be
        /// a link, or simple or styled text.
        /// </remarks>
        public string Text {
            get {
                // Never null or empty, as the constructor enforces.
                return _text;
            }
        }
    }
}
