/*
 * A method item shown as a clickable link: AddControls builds the label, UpdateTaskItem copies the
 * item's text, state, description and image into it, LayoutControls sizes and places it to the
 * right of the image column, and PaintLine draws the image. A click calls the item's method on its
 * task list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace solroVo.WebDevHelper.UserInterface.Tasks
{
	/// <summary>
	/// A method item shown as a link, with the item's image, if any, in the image column to its
	/// left.
	/// </summary>
	internal sealed class MethodTaskItemLinkLabelLine : MethodTaskItemLine
	{
		private LinkLabel _linkLabel;
		private Image _image;

		public MethodTaskItemLinkLabelLine(IServiceProvider serviceProvider, Control parentControl) :
			base(serviceProvider, parentControl)
		{
		}

		public override void AddControls(List<Control> controls)
		{
			_linkLabel = new LinkLabel();
			_linkLabel.AutoSize = false;
			_linkLabel.BackColor = Color.Transparent;
			_linkLabel.LinkBehavior = LinkBehavior.HoverUnderline;
			_linkLabel.LinkColor = Color.FromArgb(33, 93, 198); // light blue
			_linkLabel.TextAlign = ContentAlignment.MiddleLeft;
			_linkLabel.UseCompatibleTextRendering = true;
			_linkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(OnLinkLabelLinkClicked);

			controls.Add(_linkLabel);
		}

		public override Size LayoutControls(int left, int top, int width, bool measureOnly)
		{
			// The link gets the width left after the image column, with no height limit, so its
			// preferred height can grow with wrapped text.
			Size linkSize = _linkLabel.GetPreferredSize(new Size(width - TaskPanel.ImageChannelWidth, int.MaxValue));
			// As high as the image row, the link text or the image, whichever is tallest.
			int lineHeight = Math.Max(TaskPanel.ImageHeight, linkSize.Height + 2);
			if (_image != null)
			{
				lineHeight = Math.Max(lineHeight, _image.Height);
			}
			if (!measureOnly)
			{
				// When only measuring, the controls are left where they are.
				_linkLabel.Location = new Point(left + TaskPanel.ImageChannelWidth, top);
				_linkLabel.Size = new Size(linkSize.Width, lineHeight);
			}
			// The width counts the image column even without an image, since the link is always
			// placed after it.
			return new Size(linkSize.Width + TaskPanel.ImageChannelWidth, lineHeight);
		}

		private void OnLinkLabelLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			InvokeMethod();
		}

		/// <summary>
		/// Uses the label made in AddControls, so GetControls must run before the first update.
		/// </summary>
		protected override void OnMethodTaskItemUpdated(ToolTip toolTip)
		{
			_linkLabel.Text = MethodItem.Text;
			_linkLabel.Enabled = MethodItem.Enabled;
			_linkLabel.AccessibleDescription = MethodItem.Description;
			toolTip.SetToolTip(_linkLabel, MethodItem.Description);
			_image = MethodItem.Image as Image;
		}

		public override void PaintLine(Graphics g, int lineWidth, int lineHeight)
		{
			if (_image != null)
			{
				// Centres the image vertically: a 24-pixel line with a 16-pixel image draws it at
				// y = 4.
				g.DrawImage(_image, new Point(TaskPanel.ImageChannelNearPadding, (lineHeight - _image.Height) / 2));
			}
		}
	}
}
