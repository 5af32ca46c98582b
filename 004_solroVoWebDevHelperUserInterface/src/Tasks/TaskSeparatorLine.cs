using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace solroVo.WebDevHelper.UserInterface.Tasks {
	/// <summary>
	/// A horizontal rule between the task lines of two categories, or, indented to the text
	/// column, between two task lists of one category. It has no task item and no controls.
	/// </summary>
	internal sealed class TaskSeparatorLine : TaskItemLine {
		private bool _isSubSeparator;

		public TaskSeparatorLine(IServiceProvider serviceProvider, Control parentControl)
			: this(serviceProvider, parentControl, false) {
		}

		public TaskSeparatorLine(IServiceProvider serviceProvider, Control parentControl, bool isSubSeparator)
			: base(serviceProvider, parentControl) {
			_isSubSeparator = isSubSeparator;
		}

		public override void AddControls(List<Control> controls) {
		}

		public override Size LayoutControls(int left, int top, int width, bool measureOnly) {
			// 4 pixels above the rule and 4 below it.
			return new Size(0, 9);
		}

		public override void PaintLine(Graphics g, int lineWidth, int lineHeight) {
			int left = TaskPanel.NearHorizontalPadding;
			if (_isSubSeparator) {
				left = TaskPanel.ImageChannelWidth;
			}
			g.DrawLine(SystemPens.ControlDark, left, lineHeight / 2, lineWidth - TaskPanel.NearHorizontalPadding, lineHeight / 2);
		}

		internal override void UpdateTaskItem(TaskList taskList, TaskItem taskItem, ToolTip toolTip) {
		}
	}
}
