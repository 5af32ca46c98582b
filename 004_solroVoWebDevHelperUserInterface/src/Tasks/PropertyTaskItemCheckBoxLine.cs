/*
 * Represents one task-panel line that shows a boolean property item as a check box. Ticking the
 * box sends its state through SetValue, and OnValueChanged copies the stored value back into the
 * box. AddControls creates the check box, so it must run before layout or updates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

namespace solroVo.WebDevHelper.UserInterface.Tasks
{
    internal sealed class PropertyTaskItemCheckBoxLine : PropertyTaskItemLine
    {
        private CheckBox _checkBox;

        public PropertyTaskItemCheckBoxLine(IServiceProvider serviceProvider, Control parentControl) :
            base(serviceProvider, parentControl)
        {
        }

        public override void AddControls(List<Control> controls)
        {
            _checkBox = new CheckBox();
            _checkBox.BackColor = Color.Transparent;
            _checkBox.CheckAlign = ContentAlignment.MiddleLeft;
            _checkBox.CheckedChanged += new EventHandler(OnCheckBoxCheckedChanged);
            _checkBox.TextAlign = ContentAlignment.MiddleLeft;
            _checkBox.CheckAlign = ContentAlignment.MiddleLeft;

            controls.Add(_checkBox);
        }

        public override Size LayoutControls(int left, int top, int width, bool measureOnly)
		{
			Size size = _checkBox.GetPreferredSize(new Size(width, int.MaxValue));
			if (!measureOnly)
			{
				// The box starts ImageChannelWidth pixels right of left, leaving room for the
				// panel's image channel.
				_checkBox.Location = new Point(left + TaskPanel.ImageChannelWidth, top);
				_checkBox.Size = size;
			}
            // The returned size is the box's preferred size with no extra padding added.
            return size;
        }

        private void OnCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            SetValue(_checkBox.Checked);
        }

        protected override void OnPropertyTaskItemUpdated(ToolTip toolTip)
        {
            _checkBox.Text = PropertyItem.Text;
            _checkBox.Enabled = PropertyItem.Enabled;
            _checkBox.AccessibleDescription = PropertyItem.Description;
            toolTip.SetToolTip(_checkBox, PropertyItem.Description);
        }

        protected override void OnValueChanged()
        {
            // Value must be a boxed bool, or the cast throws. When this changes Checked,
            // CheckedChanged fires and passes the same value back to SetValue.
            _checkBox.Checked = (bool)Value;
        }
    }
}
