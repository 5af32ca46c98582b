/*
 * Shows at most two message task items inline and gathers the task lists that hold any further
 * messages, which are reached through a right-aligned "N more alert(s)" link under the lines. The
 * base UpdateTasks drives the cycle. OnTasksUpdating resets the count and the gathered lists, then
 * IsValidTaskItem runs once per item and counts messages, and OnTasksUpdated shows or hides the
 * link. Clicking the link opens a flyout dialog under or over the link. The dialog hosts a nested
 * panel that shows every message of the gathered lists.
 */
#region Using directives

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

#endregion

namespace solroVo.WebDevHelper.UserInterface.Tasks
{
	internal sealed class AlertsPanel : TaskPanel
	{
		/// <summary>
		/// Messages seen so far in the current update, counted across all task lists; only the
		/// first two pass the filter.
		/// </summary>
		private int _messageTaskCount;
		private LinkLabel _linkLabel;
		private TaskListCollection _excessMessages;

		public AlertsPanel (IServiceProvider serviceProvider) : base (serviceProvider)
		{
			SuspendLayout ();

			try {
				_linkLabel = new LinkLabel ();
				_linkLabel.BackColor = Color.Transparent;
				_linkLabel.LinkColor = Color.FromArgb(33, 93, 198);
				_linkLabel.LinkBehavior = LinkBehavior.HoverUnderline;
				_linkLabel.TextAlign = ContentAlignment.MiddleRight;
				_linkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler (OnLinkLabelLinkClicked);
				Controls.Add (_linkLabel);

				// With AutoScroll off, the base OnLayout skips its scroll bar handling, so the
				// panel grows to fit its lines and the link.
				AutoScroll = false;
			} finally {
				ResumeLayout (false);
			}
			
			_excessMessages = new TaskListCollection();
		}

		protected override Size DoLayout(Size proposedSize, bool measureOnly)
		{
			Size panelSize = base.DoLayout(proposedSize, measureOnly);
			// The link sits right-aligned directly under the base lines and adds its height plus
			// BottomPadding; for example, lines ending at 80 and a 15-pixel link give a height of
			// 80 + 15 + 4 = 99.
			if (_linkLabel.Visible == true) {
				Size linkLabelSize = _linkLabel.GetPreferredSize (new Size (proposedSize.Width, Int32.MaxValue));

				if (measureOnly == false) {
					_linkLabel.Location = new Point (proposedSize.Width - linkLabelSize.Width, panelSize.Height);
					_linkLabel.Size = linkLabelSize;
				}

				return new Size (Math.Max (panelSize.Width, linkLabelSize.Width), panelSize.Height + linkLabelSize.Height + TaskPanel.BottomPadding);
			} else {
				return panelSize;
			}
		}
		
		protected override bool IsValidTaskItem(TaskList taskList, TaskItem taskItem)
		{
			// Non-message items always return false, so this panel lists messages only; counts of
			// 1 and 2 pass, and a third or later message is held back.
			if (taskItem is MessageTaskItem) {
				_messageTaskCount ++;
	
				if (_messageTaskCount < 3) {
					return true;
				} else if (_excessMessages.Contains (taskList) == false) {
					// The owning task list is stored for the pop-up once, however many of its
					// messages are in excess.
					_excessMessages.Add (taskList);
				}
			}
			
			return false;
		}
		
		private	void OnLinkLabelLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			FlyoutAlertsPanel panel = new FlyoutAlertsPanel (ServiceProvider);
			panel.GradientDark = GradientDark;
			panel.GradientLight = GradientLight;
			panel.UpdateTasks (_excessMessages);
			FlyoutDialog flyout = new FlyoutDialog (panel, _linkLabel, SystemColors.ControlDark, Font);
			
			// The flyout is sized to the panel's preferred size at this panel's width, plus two
			// pixels of width.
			Size panelSize = panel.GetPreferredSize (new Size (Width, Int32.MaxValue));
			flyout.Size = new Size (panelSize.Width + 2, panelSize.Height);
			Point linkLabelPosition = _linkLabel.PointToScreen (new Point (0, 0));
			Size size = flyout.Size;
			Rectangle screenBounds = Screen.FromControl (_linkLabel).WorkingArea;
			
			// The flyout's right edge is aligned with the link's right edge less
			// EditControlPanelFarPadding; if that would cross the screen's left edge, it is
			// clamped there.
			linkLabelPosition.X += _linkLabel.Width - size.Width - TaskPanel.EditControlPanelFarPadding;
			
			if (screenBounds.Left > linkLabelPosition.X) {
				linkLabelPosition.X = screenBounds.Left;
			}
				
			// The flyout opens below the link unless that would pass the working area's bottom, in
			// which case it opens above the link, one pixel clear of it.
			if (screenBounds.Bottom < size.Height + linkLabelPosition.Y + _linkLabel.Height) {
				linkLabelPosition.Y -= size.Height + 1;
			} else {
				linkLabelPosition.Y += _linkLabel.Height;
			}

			flyout.Location = linkLabelPosition;
			flyout.RightToLeft = _linkLabel.RightToLeft;
			
			flyout.HookMouse();
			// The dialog is modal; UnhookMouse and Dispose run in finally, so they also run if
			// ShowDialog throws.
			try {
				flyout.ShowDialog (_linkLabel);
			} finally {
				flyout.UnhookMouse();
				// Also disposes the hosted panel.
				flyout.Dispose();
			}
		}

		protected override void OnTasksUpdating()
		{
			// Runs before any IsValidTaskItem call of an update, so counts and gathered lists
			// never carry over between updates.
			_messageTaskCount = 0;
			_excessMessages.Clear();
		}


		protected override void OnTasksUpdated()
		{
			if (_messageTaskCount > 2) {
				_linkLabel.Visible = true;
				// With 5 messages, 2 are shown and the link reads "3 more alert(s)".
				_linkLabel.Text = (_messageTaskCount - 2).ToString(System.Globalization.CultureInfo.CurrentCulture) + " more alert(s)";
			} else {
				_linkLabel.Visible = false;
			}
		}

		/// <summary>
		/// Accepts every message item, so it shows all messages of the lists passed to UpdateTasks,
		/// including any already shown inline.
		/// </summary>
		private	sealed class FlyoutAlertsPanel : TaskPanel
		{
			public FlyoutAlertsPanel (IServiceProvider serviceProvider) : base (serviceProvider)
			{
			}

			protected override bool IsValidTaskItem (TaskList taskList, TaskItem taskItem)
			{
				return (taskItem is MessageTaskItem);
			}
		}
	}
}
