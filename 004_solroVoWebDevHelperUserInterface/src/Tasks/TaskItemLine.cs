using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace solroVo.WebDevHelper.UserInterface.Tasks {
	/// <summary>
	/// One line of a task panel: it owns the controls that show a task item, lays them out and
	/// paints what they leave uncovered. Each control's Tag holds its line, so the panel can tell
	/// which line has the focus.
	/// </summary>
	internal abstract class TaskItemLine {
		#region Instance Variables

		private IServiceProvider _serviceProvider;
		private Control _parentControl;
		private List<Control> _controls;
		private GroupTaskItemLine _group;

		#endregion

		#region Construction (construction functions)

		protected TaskItemLine(IServiceProvider serviceProvider, Control parentControl) {
			_serviceProvider = serviceProvider;
			_parentControl = parentControl;
		}

		#endregion

		#region Instance Properties (public)

		/// <summary>
		/// Names the line across updates, so the panel can give the focus back to the line that
		/// had it. Lines that never take the focus keep the empty string.
		/// </summary>
		public virtual string FocusId {
			get { return String.Empty; }
		}

		#endregion

		#region Instance Properties (internal)

		internal virtual bool IsInCollapsedGroup {
			get { return (_group != null) && !_group.IsExpanded; }
		}

		#endregion

		#region Instance Properties (protected)

		protected Control ParentControl {
			get { return _parentControl; }
		}

		protected IServiceProvider ServiceProvider {
			get { return _serviceProvider; }
		}

		#endregion

		#region Instance Methods (public)

		public abstract void AddControls(List<Control> controls);

		public virtual void Focus() {
			foreach (Control control in _controls) {
				if (control.CanFocus) {
					control.Focus();
					return;
				}
			}
		}

		/// <summary>
		/// Returns the size the line needs at the given width; unless measureOnly is set, it also
		/// places its controls with the line's top at top.
		/// </summary>
		public abstract Size LayoutControls(int left, int top, int width, bool measureOnly);

		/// <summary>
		/// Paints the line in its own coordinates, its top at y = 0.
		/// </summary>
		public virtual void PaintLine(Graphics g, int lineWidth, int lineHeight) {
		}

		#endregion

		#region Instance Methods (internal)

		/// <summary>
		/// Creates the line's controls on the first call and returns them.
		/// </summary>
		internal ICollection GetControls() {
			if (_controls == null) {
				_controls = new List<Control>();
				AddControls(_controls);
				foreach (Control control in _controls) {
					control.Tag = this;
				}
			}
			return _controls;
		}

		internal virtual void HideControls() {
			foreach (Control control in _controls) {
				control.Visible = false;
			}
		}

		internal void RemoveControls(Control.ControlCollection controls) {
			foreach (Control control in _controls) {
				controls.Remove(control);
			}
		}

		internal void SetGroup(GroupTaskItemLine group) {
			_group = group;
		}

		internal virtual void ShowControls() {
			foreach (Control control in _controls) {
				control.Visible = true;
			}
		}

		internal void UpdateTabIndexes(ref int tabIndex) {
			foreach (Control control in _controls) {
				control.TabIndex = tabIndex++;
			}
		}

		internal abstract void UpdateTaskItem(TaskList taskList, TaskItem taskItem, ToolTip toolTip);

		#endregion
	}
}
