/*
 * Shows a group row in a task list as an expand/collapse picture box beside a text label. The
 * expanded state lives in the task list as a bool property named by the item's MemberName, and a
 * click on the image flips it. AddControls must run before UpdateTaskItem or LayoutControls, which
 * use the controls it creates, and UpdateTaskItem must bind the item before IsExpanded is read.
 */
namespace solroVo.WebDevHelper.UserInterface.Tasks {
	using System;
	using System.Drawing;
	using System.Collections.Generic;
	using System.Windows.Forms;


	internal sealed class GroupTaskItemLine : TaskItemLine {
		TaskList _taskList;
		GroupTaskItem _taskItem;

		Label _label;
		Font _headingFont;
		PictureBox _pictureBox;
		/// <summary>
		/// Shared by all instances and loaded from Resources the first time each is needed.
		/// </summary>
		static Image _expandImage;
		static Image _collapseImage;


		public GroupTaskItemLine(IServiceProvider serviceProvider, Control parentControl  ) : base(serviceProvider, parentControl) {
		}



		public bool IsExpanded {
			get {
				return (bool)_taskList.GetPropertyValue(_taskItem.MemberName);
			}
		}


		internal override bool IsInCollapsedGroup {
			get {
				return false;
			}
		}



		public override void AddControls(List<Control> controls) {
			_label = new Label( );
			_label.BackColor = Color.Transparent;
			_label.TextAlign = ContentAlignment.MiddleLeft;

			_pictureBox = new PictureBox( );
			_pictureBox.BackColor = Color.Transparent;
			_pictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
			_pictureBox.Click += OnPictureBoxClick;

			controls.Add( _label);
			controls.Add( _pictureBox);
		}



		/// <summary>
		/// The image takes a 26-pixel column and the row is at least 20 pixels high, so a 100 by 15
		/// label gives 126 by 20. With measureOnly set, nothing is moved.
		/// </summary>
		public override Size LayoutControls(int left, int top, int width, bool measureOnly) {
			Size sizeLabel = _label.GetPreferredSize(new Size(width, int.MaxValue));

			const int imageColumnWidth = 26;
			const int imageSize = 20;

			int controlHeight = Math.Max(imageSize, sizeLabel.Height);
			if (!measureOnly) {
				_pictureBox.Location = new Point( left, top);
				_pictureBox.Size = new Size( imageColumnWidth, imageSize);

				_label.Location = new Point( left + imageColumnWidth, top);
				_label.Size = new Size( sizeLabel.Width, controlHeight);
			}

			return new Size( sizeLabel.Width + imageColumnWidth, controlHeight);
		}



		private void OnPictureBoxClick(object sender, EventArgs e) {
			_taskList.SetPropertyValue(_taskItem.MemberName, !IsExpanded);
			UpdateImage( );
			// The parent is laid out and repainted so the change shows.
			ParentControl.PerformLayout( );
			ParentControl.Invalidate( );
		}


		private void UpdateFont( ) {
			Font oldHeadingFont = _headingFont;
			if (_taskItem.IsHeading) {
				// A new bold font is created on every call, and the previous one is released. The
				// parent's own font is shared by reference.
				_headingFont = new Font( ParentControl.Font, FontStyle.Bold);
				_label.Font = _headingFont;
			} else {
				_headingFont = null;
				_label.Font = ParentControl.Font;
			}
			// The old bold font is freed only after the label has switched away from it.
			if (oldHeadingFont != null) {
				oldHeadingFont.Dispose( );
			}
		}


		private void UpdateImage( ) {
			if (IsExpanded) {
				if (_collapseImage == null) {
					_collapseImage = Resources.Collapse;
				}
				_pictureBox.Image = _collapseImage;
			} else {
				if (_expandImage == null) {
					_expandImage = Resources.Expand;
				}
				_pictureBox.Image = _expandImage;
			}
		}



		/// <summary>
		/// The cast throws for items that are not GroupTaskItem; the fields are set first because
		/// UpdateFont and UpdateImage read them.
		/// </summary>
		internal override void UpdateTaskItem(TaskList taskList, TaskItem taskItem, ToolTip toolTip) {
			_taskList = taskList;
			_taskItem = (GroupTaskItem)taskItem;

			_label.Text = taskItem.Text;
			UpdateFont( );

			toolTip.SetToolTip( _label, taskItem.Description);

			UpdateImage( );
		}

	}
}
