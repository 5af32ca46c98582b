using System;
using System.Windows.Forms;

namespace solroVo.WebDevHelper.UserInterface.Tasks
{
	/// <summary>
	/// Base of the lines that show a method item; calling InvokeMethod runs the item's method on
	/// its task list.
	/// </summary>
	internal abstract class MethodTaskItemLine : TaskItemLine
	{
		private TaskList _taskList;
		private MethodTaskItem _methodItem;

		protected MethodTaskItemLine(IServiceProvider serviceProvider, Control parentControl) :
			base(serviceProvider, parentControl)
		{
		}

		public sealed override string FocusId
		{
			get { return "METHOD:" + _taskList.GetType().FullName + "." + _methodItem.MethodName; }
		}

		protected MethodTaskItem MethodItem
		{
			get { return _methodItem; }
		}

		protected void InvokeMethod()
		{
			_taskList.InvokeMethod(_methodItem.MethodName, _methodItem.UserData);
		}

		protected abstract void OnMethodTaskItemUpdated(ToolTip toolTip);

		internal override void UpdateTaskItem(TaskList taskList, TaskItem taskItem, ToolTip toolTip)
		{
			_taskList = taskList;
			_methodItem = (MethodTaskItem)taskItem;
			OnMethodTaskItemUpdated(toolTip);
		}
	}
}
