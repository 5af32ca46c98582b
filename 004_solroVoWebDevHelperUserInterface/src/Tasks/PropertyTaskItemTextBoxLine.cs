/*
 * Shows a property as a caption label plus either a borderless editable TextBox or, for read-only
 * or disabled items, a plain label, one of which becomes the active edit control. AddControls must
 * run first, since it creates the controls that every other member uses. ShowControls picks the
 * edit control, and OnValueChanged writes the converted value into it. Typing marks the box dirty,
 * and Enter or loss of focus pushes the text through the base SetValue. LayoutControls measures
 * and places the controls, and PaintLine draws the frame and background behind the borderless box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace solroVo.WebDevHelper.UserInterface.Tasks {
	internal class PropertyTaskItemTextBoxLine : PropertyTaskItemLine {
		#region Instance Variables

		private TextBox _textBox;
		private Label _readOnlyTextBoxLabel;
		private Control _editControl;
		private bool _displayAsReadOnly;

		private Label _label;
		private int _editXPos;

		/// <summary>
		/// Set by every text change and cleared once the box shows the stored value; only a dirty
		/// box is pushed.
		/// </summary>
		private bool _textBoxDirty;

		private Size _textBoxSize;

		// One brush, shared by every line.
		private static Brush _disabledBrush;

		#endregion

		#region Construction (construction functions)

		public PropertyTaskItemTextBoxLine(IServiceProvider serviceProvider, Control parentControl)
			: base(serviceProvider, parentControl) {
			// Default edit column, replaced through SetEditXPos.
			_editXPos = 29;
		}

		#endregion

		#region Instance Properties (protected)

		private Brush DisabledBrush {
			get {
				if (_disabledBrush == null) {
					_disabledBrush = new SolidBrush(Color.FromArgb(236, 233, 216));
				}
				return _disabledBrush;
			}
		}

		protected Control EditControl {
			get { return _editControl; }
		}

		protected virtual bool IsReadOnly {
			get {
				// GetSetMethod() with no arguments returns only a public setter, so a property
				// with a private setter also counts as read-only.
				return PropertyDescriptor.IsReadOnly || PropertyItem.IsReadOnly || (PropertyDescriptor.ComponentType.GetProperty(PropertyDescriptor.Name).GetSetMethod() == null);
			}
		}

		protected Size TextBoxSize {
			get { return _textBoxSize; }
		}

		#endregion

		#region Instance Methods (public)

		#region Control management

		public override void AddControls(List<Control> controls) {
			_label = new Label();
			_label.BackColor = Color.Transparent;
			_label.TextAlign = ContentAlignment.MiddleLeft;

			_readOnlyTextBoxLabel = new Label();
			_readOnlyTextBoxLabel.AutoEllipsis = true;
			_readOnlyTextBoxLabel.AutoSize = false;
			_readOnlyTextBoxLabel.BackColor = Color.Transparent;
			_readOnlyTextBoxLabel.TextAlign = ContentAlignment.TopLeft;
			_readOnlyTextBoxLabel.MouseClick += OnReadOnlyTextBoxLabelClick;
			_readOnlyTextBoxLabel.Visible = false;

			_textBox = new TextBox();
			_textBox.BorderStyle = BorderStyle.None;
			_textBox.Multiline = false;
			_textBox.TextAlign = HorizontalAlignment.Left;
			_textBox.Visible = false;

			_textBox.TextChanged += OnTextBoxTextChanged;
			_textBox.KeyDown += OnTextBoxKeyDown;
			_textBox.LostFocus += OnTextBoxLostFocus;

			controls.Add(_readOnlyTextBoxLabel);
			controls.Add(_textBox);
			controls.Add(_label);
		}

		#endregion

		#region Focus management

		public override void Focus() {
			_editControl.Focus();
		}

		#endregion

		#region Layout

		internal int GetEditXPos() {
			// Caption width is measured against EditControlLabelMaxWidth, so a long caption cannot
			// push the edit column past that limit plus the channel and padding.
			return TaskPanel.ImageChannelWidth + _label.GetPreferredSize(new Size(TaskPanel.EditControlLabelMaxWidth, int.MaxValue)).Width + TaskPanel.EditControlLabelEditControlPadding;
		}

		public override Size LayoutControls(int left, int top, int width, bool measureOnly) {
			// measure subcontrols and get size of line

			Size textBoxSize;
			textBoxSize = _textBox.GetPreferredSize(new Size(width - TaskPanel.ImageChannelWidth, int.MaxValue));

			Size labelSize;

			int labelHeight = 0;
			// When wrapping, the caption sits above the edit and its height pushes the edit down;
			// otherwise labelHeight stays 0 and the edit shares the caption's row.
			if (CanWrap) {
				labelSize = _label.GetPreferredSize(new Size(width, int.MaxValue));

				labelHeight = labelSize.Height;
			} else {
				labelSize = _label.GetPreferredSize(new Size(TaskPanel.EditControlLabelMaxWidth, int.MaxValue));
			}

			int totalHeight = 0;

			int editHeight = 0;
			int editLeft = 0;
			int editTop = 0;

			if (!_displayAsReadOnly) {
				// Editable example: preferred height 20 and no wrap give editHeight 28 and editTop
				// top + 5, and the control is later sized 24 high.
				editHeight = textBoxSize.Height + 8;
				editTop = top + 4 + 1 + labelHeight;
			} else {
				editHeight = textBoxSize.Height;
				editTop = System.Math.Max(top + 1 + labelHeight, 0);
			}

			editLeft = GetTextBoxXPos(_editXPos, totalHeight);

			// The line is as tall as caption plus edit, or as the caption alone if that is taller.
			totalHeight = System.Math.Max(labelHeight + editHeight, labelSize.Height);

			// perform layout, if not in measure mode
			if (!measureOnly) {
				// position edit...
				_editControl.Location = new Point(left + editLeft, editTop);
				_editControl.Height = editHeight - 4;
				_editControl.Width = GetTextBoxWidth(width - editLeft - 4, editHeight - 4);
				_editControl.BringToFront();

				// position label
				_label.Location = new Point(left + TaskPanel.ImageChannelWidth, top);
				if (CanWrap) {
					_label.Size = new Size(labelSize.Width, labelSize.Height);
				} else {
					_label.Size = new Size(labelSize.Width, totalHeight);
				}
			}

			// Computed even in measure mode; with width 300 and _editXPos 29 this is 270 wide, and
			// 299 is returned.
			_textBoxSize = new Size(width - _editXPos + 3 - 4, editHeight - 4);
			width = _textBoxSize.Width + _editXPos;
			return new Size(width, totalHeight);
		}

		#endregion

		#region Painting

		public override void PaintLine(Graphics g, int lineWidth, int lineHeight) {
			// _displayAsReadOnly follows only the item's flag, so a disabled but writable line
			// still gets a frame, filled with the disabled brush.
			if (!_displayAsReadOnly) {
				Rectangle r;

				if (CanWrap) {
					Point textBoxTopLeft = GetTextBoxLocation(true);
					r = new Rectangle(textBoxTopLeft.X, 2 + _label.Height, lineWidth - _editXPos, TextBoxSize.Height);
				} else {
					r = new Rectangle(GetTextBoxLocation(true).X, 2, lineWidth - _editXPos, TextBoxSize.Height);
				}

				if (PropertyItem.Enabled) {
					g.FillRectangle(SystemBrushes.Window, r);
				} else {
					g.FillRectangle(DisabledBrush, r);
				}
				g.DrawRectangle(SystemPens.ControlDark, r);
			}
		}

		#endregion

		#endregion

		#region Instance Methods (protected)

		protected Point GetTextBoxLocation(bool painting) {
			int y = 0;
			if (CanWrap) {
				y += _label.Height;
			}

			int top = 0;

			// Outside painting, the edit's top is turned back into the line's top. An editable
			// line placed at T + 5 + L gives T, and the result is T + 2 + L, which matches the
			// painting case offset by T.
			if (!painting) {
				top = _editControl.Top;

				if (!_displayAsReadOnly) {
					top = (top - 5) - y;
				} else {
					top = (top - 1) - y;
				}
			}

			return new Point(_editXPos - 3, top + 2 + y);
		}

		protected virtual int GetTextBoxWidth(int proposedWidth, int textBoxHeight) {
			return proposedWidth;
		}

		protected virtual int GetTextBoxXPos(int editXPos, int textBoxHeight) {
			return editXPos;
		}

		protected override void OnPropertyTaskItemUpdated(ToolTip toolTip) {
			_label.Text = PropertyItem.Text;

			toolTip.SetToolTip(_label, PropertyItem.Description);

			// Drops pending edits from the previous item so they are not pushed to the new one.
			_textBoxDirty = false;

			ShowControls();

			_editControl.BringToFront();

			_editControl.AccessibleDescription = PropertyItem.Description;
			_editControl.AccessibleName = PropertyItem.Text;

			toolTip.SetToolTip(_editControl, _editControl.Text);

			// Set after ShowControls, which does not read it; layout and painting use it.
			_displayAsReadOnly = PropertyItem.IsReadOnly;
		}

		protected virtual void OnReadOnlyTextBoxLabelClick(object sender, MouseEventArgs e) {
			if (e.Button == MouseButtons.Left) {
				Focus();
			}
		}

		private void OnTextBoxKeyDown(object sender, KeyEventArgs e) {
			if (e.KeyCode == Keys.Return) {
				UpdateValue();
			}
		}

		private void OnTextBoxLostFocus(object sender, EventArgs e) {
			UpdateValue();
		}

		private void OnTextBoxTextChanged(object sender, EventArgs e) {
			_textBoxDirty = true;
		}

		protected override void OnValueChanged() {
			// The converter turns the cached value into display text.
			string valueText = PropertyDescriptor.Converter.ConvertToString(this.Value);
			// Editable protected values use the password character instead; on the read-only label
			// (read-only or disabled lines) they are masked here, keeping the length.
			if ((_editControl == _readOnlyTextBoxLabel) && PropertyItem.IsProtected) {
				// "abc" becomes three dots.
				valueText = new string('●', valueText.Length);
			}
			// Assigning Text may raise TextChanged and mark the box dirty, so the flag must be
			// cleared after this line.
			_editControl.Text = valueText;
			// The box now shows the stored value, so there is nothing to push.
			_textBoxDirty = false;
		}

		#endregion

		#region Instance Methods (internal)

		internal void SetEditXPos(int xPos) {
			_editXPos = xPos;
		}

		internal override void ShowControls() {
			base.ShowControls();
			if (IsReadOnly || !PropertyItem.Enabled) {
				_readOnlyTextBoxLabel.Visible = true;
				_textBox.Visible = false;

				// The label stands in as the edit control, so Focus, layout and value display all
				// work on it.
				_editControl = _readOnlyTextBoxLabel;
			} else {
				_readOnlyTextBoxLabel.Visible = false;
				_textBox.Visible = true;
				_textBox.AccessibleName = PropertyItem.Text;

				_textBox.UseSystemPasswordChar = PropertyItem.IsProtected;

				_editControl = _textBox;
			}
		}

		#endregion

		#region Instance Methods (private)

		private void UpdateValue() {
			// The flag keeps Enter followed by losing focus from pushing the same text twice.
			if (_textBoxDirty) {
				SetValue(_editControl.Text);
				// Cleared whether SetValue accepted the text or redrew the stored value.
				_textBoxDirty = false;
			}
		}

		#endregion
	}
}
