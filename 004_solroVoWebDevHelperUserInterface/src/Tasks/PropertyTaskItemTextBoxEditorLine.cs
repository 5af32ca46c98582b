using System;
using System.Windows.Forms;

namespace solroVo.WebDevHelper.UserInterface.Tasks {
	/// <summary>
	/// The line TaskPanel makes for a property with an editor: a plain text box line.
	/// </summary>
	internal sealed class PropertyTaskItemTextBoxEditorLine : PropertyTaskItemTextBoxLine {
		#region Construction (construction functions)

		public PropertyTaskItemTextBoxEditorLine(IServiceProvider serviceProvider, Control parentControl)
			: base(serviceProvider, parentControl) {
		}

		#endregion
	}
}
