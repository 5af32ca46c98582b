/*
 * Declares message severities and combinable flags telling where a method task item is used.
 */
#region Using directives

using System;
#endregion

namespace solroVo.WebDevHelper.UserInterface.Tasks
{

	public enum MessageTaskItemType
	{
		Information,
		Warning,
		Error
	}

	[Flags]
	public enum MethodTaskItemUsages
	{
		TaskList = 0x01,
		ContextMenu = 0x02
	}

}
