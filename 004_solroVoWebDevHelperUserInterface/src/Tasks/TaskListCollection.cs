using System;
using System.Collections.ObjectModel;

namespace solroVo.WebDevHelper.UserInterface.Tasks {

	/// <summary>
	/// The task lists a task panel shows, in order. The same list may be added more than once.
	/// </summary>
	public sealed class TaskListCollection : Collection<TaskList> {
	}
}
