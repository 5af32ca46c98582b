using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;

namespace solroVo.WebDevHelper.UserInterface.Tasks {

	/// <summary>
	/// A set of task items together with the object they act on: property items read and write
	/// the list's own properties by member name, and method items call its public methods by name.
	/// </summary>
	public abstract class TaskList {

		//--- Methods ---

		public abstract ICollection GetTaskItems();

		public object GetPropertyValue(string memberName) {
			return TypeDescriptor.GetProperties(this)[memberName].GetValue(this);
		}

		/// <summary>
		/// Calls the list's public instance method of that name. A method that takes a parameter
		/// receives userData; one that takes none is called without it.
		/// </summary>
		public void InvokeMethod(string methodName, object userData) {
			MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance);
			object[] args = null;
			if (method.GetParameters().Length != 0) {
				args = new object[] { userData };
			}
			method.Invoke(this, args);
		}

		public void SetPropertyValue(string memberName, object value) {
			TypeDescriptor.GetProperties(this)[memberName].SetValue(this, value);
		}
	}
}
