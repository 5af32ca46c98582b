using System;
using System.Collections.Generic;

using System.Drawing;
using System.Windows.Forms;

namespace solroVo.WebDevHelper.UserInterface.Tasks {
	/// <summary>
	/// Task list line that shows a text item as a label with an optional image to its left.
	/// </summary>
	internal sealed class TextTaskItemLine : TaskItemLine {
		private Label _label;
		private Font _headingFont;
		private Image _image;
		private TextTaskItem _textItem;

		public TextTaskItemLine(IServiceProvider serviceProvider, Control parentControl) : base(serviceProvider, parentControl) {
			parentControl.FontChanged += new EventHandler(this.OnParentControlFontChanged);
		}

		public override void AddControls(List<Control> controls) {
			_label = new Label();
			_label.BackColor = Color.Transparent;
			_label.TextAlign = ContentAlignment.MiddleLeft;
			controls.Add(_label);
		}

		public override Size LayoutControls(int left, int top, int width, bool measureOnly) {
			// Calculate label size.

			Size labelSize = _label.GetPreferredSize(new Size(width - TaskPanel.ImageChannelWidth, int.MaxValue));

			// Lines are at least 20 pixels high, or taller if the text or image needs it.
			int height = Math.Max(TaskPanel.ImageHeight, labelSize.Height + 2);

			if (_image != null)
			{
				height = Math.Max(height, _image.Height);
			}

			// Calculate label bounds.

			if (!measureOnly) {
				_label.Location = new Point(left + TaskPanel.ImageChannelWidth, top);
				_label.Width = labelSize.Width;
				_label.Height = height;
				_label.BringToFront();
			}

			// Return total size.

			return new Size(labelSize.Width + TaskPanel.ImageChannelWidth, height);
		}

		private void OnParentControlFontChanged(object sender, EventArgs e) {
			// Before the first UpdateTaskItem there is no item; that call sets the font.
			if (_textItem != null) {
				this.UpdateFont();
			}
		}

		public override void PaintLine(Graphics g, int lineWidth, int lineHeight) {
			if (_image != null)
			{
				// The image is centered vertically in the line.
				g.DrawImage(_image, new Point(TaskPanel.ImageChannelNearPadding, (lineHeight - _image.Height) / 2));
			}
		}

		private void UpdateFont() {
			// The label null check covers only the heading branch. UpdateFont needs both the text
			// item and the label to be set first. The bold font of the previous call is released.
			Font oldHeadingFont = _headingFont;
			if (_textItem.IsHeading && _label != null) {
				_headingFont = new Font(this.ParentControl.Font, FontStyle.Bold);
				_label.Font = _headingFont;
			}
			else {
				_headingFont = null;
				_label.Font = this.ParentControl.Font;
			}
			if (oldHeadingFont != null) {
				oldHeadingFont.Dispose();
			}
		}

		internal override void UpdateTaskItem(TaskList taskList, TaskItem taskItem, ToolTip toolTip) {
			_textItem = (TextTaskItem)taskItem;

			_label.Text = _textItem.Text;
			this.UpdateFont();
			toolTip.SetToolTip(_label, _textItem.Description);

			_image = (_textItem.Image as Image);
			// MakeTransparent changes the item's shared bitmap in place.
			if (_image is Bitmap) {
				((Bitmap)_image).MakeTransparent();
			}
		}
	}
}
