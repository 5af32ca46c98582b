/*
 * Binds one task-list line to a single named property of a task list, keeping a cached copy of its
 * value and pushing edits back to the list. UpdateTaskItem must run first: it sets the list and
 * item, reads the value, lets the subclass rebuild its controls and then has it show the value.
 * Subclasses call SetValue with what the user entered, which converts it if needed, writes it,
 * reads it back and redraws. The descriptor and context are built lazily from the current list and
 * item.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

namespace solroVo.WebDevHelper.UserInterface.Tasks {
	internal abstract class PropertyTaskItemLine : TaskItemLine {
		#region Instance Variables

		private TaskList _taskList;
		private PropertyTaskItem _propertyItem;
		private object _value;
		private bool _pushingValue;
		private PropertyDescriptor _propDesc;
		private ITypeDescriptorContext _typeDescriptorContext;

		#endregion

		#region Construction (construction functions)

		public PropertyTaskItemLine(IServiceProvider serviceProvider, Control parentControl)
			: base(serviceProvider, parentControl) {
			// intentionally left blank
		}

		#endregion

		#region Instance Properties (public)

		public bool CanWrap {
			get { return _propertyItem.CanWrap; }
		}

		public sealed override string FocusId {
			// For a list of type A.B and member Title this gives "PROPERTY:A.B.Title".
			get { return "PROPERTY:" + _taskList.GetType().FullName + "." + _propertyItem.MemberName; }
		}

		#endregion

		#region Instance Properties (protected)

		protected PropertyDescriptor PropertyDescriptor {
			get {
				if (_propDesc == null) {
					// Looked up by member name on the current task list and cached until
					// UpdateTaskItem clears it.
					_propDesc = TypeDescriptor.GetProperties(_taskList)[_propertyItem.MemberName];
				}
				return _propDesc;
			}
		}

		protected PropertyTaskItem PropertyItem {
			get { return _propertyItem; }
		}

		protected ITypeDescriptorContext TypeDescriptorContext {
			get {
				if (_typeDescriptorContext == null) {
					_typeDescriptorContext = new TypeDescriptorContext(ServiceProvider, PropertyDescriptor, _taskList);
				}
				return _typeDescriptorContext;
			}
		}

		protected object Value {
			get { return _value; }
		}

		#endregion

		#region Instance Methods (protected)

		/// <summary>
		/// Pushes a new value to the task list. Reentrant calls, including any made while
		/// OnValueChanged refreshes the display, are ignored. An exception leaves _value unchanged,
		/// and the display shows it again.
		/// </summary>
		protected void SetValue(object newValue) {
			if (_pushingValue) return;
			_pushingValue = true;
			try {
				if (!object.Equals(_value, newValue)) {
					// perform necessary type conversions
					Type sourceType = newValue.GetType();
					// Conversion runs only when the value is not already assignable and the
					// converter accepts its type; a text box's string "42" becomes 42 for an int
					// property, parsed in the current culture.
					if (!PropertyDescriptor.PropertyType.IsAssignableFrom(sourceType)
						&& (PropertyDescriptor.Converter != null)
						&& PropertyDescriptor.Converter.CanConvertFrom(this.TypeDescriptorContext, sourceType)) {
						newValue = PropertyDescriptor.Converter.ConvertFrom(this.TypeDescriptorContext, System.Globalization.CultureInfo.CurrentCulture, newValue);
					}
					_taskList.SetPropertyValue(_propertyItem.MemberName, newValue);
					// Read back rather than kept as pushed, so the stored value is whatever the
					// list returns after the set.
					_value = _taskList.GetPropertyValue(_propertyItem.MemberName);
					OnValueChanged();
				}
			} catch {
				// The value that was not taken is replaced by the stored one.
				OnValueChanged();
			} finally {
				_pushingValue = false;
			}
		}

		#endregion

		#region Instance Methods (internal)

		internal override void UpdateTaskItem(TaskList taskList, TaskItem taskItem, ToolTip toolTip) {
			_taskList = taskList;
			_propertyItem = (PropertyTaskItem)taskItem;

			// Cleared because the new list or item may name a different property.
			_propDesc = null;
			_typeDescriptorContext = null;

			_value = _taskList.GetPropertyValue(_propertyItem.MemberName);

			OnPropertyTaskItemUpdated(toolTip);
			// Keeps SetValue inert while the display is first filled with the new value.
			_pushingValue = true;
			try {
				OnValueChanged();
			} finally {
				_pushingValue = false;
			}
		}

		#endregion

		#region Instance Methods (protected abstract)
		
		protected abstract void OnPropertyTaskItemUpdated(ToolTip toolTip);

		protected abstract void OnValueChanged();

		#endregion
	}
}
