using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace solroVo.WebDevHelper.UserInterface.Tasks {
	/// <summary>
	/// A text box line with a "..." button at the right end of its frame. The button opens the
	/// property's UITypeEditor, or, for a property without one, the list of its standard values.
	/// The line is the editor's service provider and shows its drop-downs below the frame.
	/// </summary>
	internal sealed class PropertyTaskItemTextBoxEditorLine : PropertyTaskItemTextBoxLine, IServiceProvider, IWindowsFormsEditorService {
		#region Instance Variables

		private Button _button;
		private FlyoutDialog _dropDownDialog;

		#endregion

		#region Construction (construction functions)

		public PropertyTaskItemTextBoxEditorLine(IServiceProvider serviceProvider, Control parentControl)
			: base(serviceProvider, parentControl) {
		}

		#endregion

		#region Instance Methods (public)

		public override void AddControls(List<Control> controls) {
			base.AddControls(controls);

			_button = new Button();
			_button.BackColor = SystemColors.Control;
			// The button is only as high as the text box, so a small font keeps the dots inside
			// the button's text area.
			_button.Font = new Font(_button.Font.FontFamily, 6);
			_button.Text = "...";
			_button.Click += OnButtonClick;

			controls.Add(_button);
		}

		public override Size LayoutControls(int left, int top, int width, bool measureOnly) {
			Size size = base.LayoutControls(left, top, width, measureOnly);
			if (!measureOnly) {
				// Fills the right end inside the painted frame, which starts 3 pixels above the
				// edit control and ends 3 pixels short of the line's width; GetTextBoxWidth left
				// the room.
				int buttonSize = TextBoxSize.Height - 1;
				_button.Location = new Point(left + width - 3 - buttonSize, EditControl.Top - 2);
				_button.Size = new Size(buttonSize, buttonSize);
				_button.BringToFront();
			}
			return size;
		}

		#endregion

		#region Instance Methods (protected)

		protected override int GetTextBoxWidth(int proposedWidth, int textBoxHeight) {
			return proposedWidth - textBoxHeight;
		}

		protected override void OnPropertyTaskItemUpdated(ToolTip toolTip) {
			base.OnPropertyTaskItemUpdated(toolTip);
			toolTip.SetToolTip(_button, PropertyItem.Description);
		}

		#endregion

		#region Instance Methods (internal)

		/// <summary>
		/// The button shows only while the value can be edited, that is, with the text box.
		/// </summary>
		internal override void ShowControls() {
			base.ShowControls();
			_button.Visible = !IsReadOnly && PropertyItem.Enabled;
		}

		#endregion

		#region Instance Methods (private)

		private void OnButtonClick(object sender, EventArgs e) {
			UITypeEditor editor = (UITypeEditor)PropertyDescriptor.GetEditor(typeof(UITypeEditor));
			if (editor != null) {
				SetValue(editor.EditValue(TypeDescriptorContext, this, Value));
			} else {
				ShowStandardValues();
			}
		}

		/// <summary>
		/// Drops down the standard values as text; a click or Enter sets the chosen one, Escape
		/// closes the list with the value unchanged.
		/// </summary>
		private void ShowStandardValues() {
			TypeConverter converter = PropertyDescriptor.Converter;
			ListBox listBox = new ListBox();
			listBox.BorderStyle = BorderStyle.None;
			foreach (object value in converter.GetStandardValues(TypeDescriptorContext)) {
				listBox.Items.Add(converter.ConvertToString(TypeDescriptorContext, value));
			}
			listBox.SelectedItem = converter.ConvertToString(TypeDescriptorContext, Value);
			listBox.Size = new Size(EditControl.Width + _button.Width, listBox.ItemHeight * Math.Min(listBox.Items.Count, 8) + 4);

			object chosen = null;
			listBox.MouseClick += delegate(object sender, MouseEventArgs e) {
				chosen = listBox.SelectedItem;
				CloseDropDown();
			};
			listBox.KeyDown += delegate(object sender, KeyEventArgs e) {
				if (e.KeyCode == Keys.Return) {
					chosen = listBox.SelectedItem;
					CloseDropDown();
				} else if (e.KeyCode == Keys.Escape) {
					CloseDropDown();
				}
			};

			DropDownControl(listBox);
			listBox.Dispose();
			if (chosen != null) {
				SetValue(chosen);
			}
		}

		#endregion

		#region IServiceProvider Members

		object IServiceProvider.GetService(Type serviceType) {
			if (serviceType == typeof(IWindowsFormsEditorService)) {
				return this;
			}
			return TypeDescriptorContext.GetService(serviceType);
		}

		#endregion

		#region IWindowsFormsEditorService Members

		public void CloseDropDown() {
			if (_dropDownDialog != null) {
				_dropDownDialog.Close();
			}
		}

		/// <summary>
		/// Shows the control below the frame until CloseDropDown is called or the pop-up loses
		/// the activation. The control stays the caller's and is not disposed here.
		/// </summary>
		public void DropDownControl(Control control) {
			_dropDownDialog = new FlyoutDialog(control, EditControl, SystemColors.ControlDark, ParentControl.Font);
			try {
				_dropDownDialog.Location = ParentControl.PointToScreen(new Point(EditControl.Left - 3, EditControl.Bottom + 3));
				_dropDownDialog.ShowDialog(ParentControl);
				_dropDownDialog.Controls.Remove(control);
			} finally {
				_dropDownDialog.Dispose();
				_dropDownDialog = null;
			}
		}

		public DialogResult ShowDialog(Form dialog) {
			return dialog.ShowDialog(ParentControl);
		}

		#endregion
	}
}
