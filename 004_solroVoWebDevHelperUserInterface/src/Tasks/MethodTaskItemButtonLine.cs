/*
 * Represents one task-panel line holding a button that invokes the line's method item when
 * clicked. AddControls creates the button, so it must run before LayoutControls or
 * OnMethodTaskItemUpdated touch it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

namespace solroVo.WebDevHelper.UserInterface.Tasks
{
    internal sealed class MethodTaskItemButtonLine : MethodTaskItemLine
    {
        private Button _button;

        public MethodTaskItemButtonLine(IServiceProvider serviceProvider, Control parentControl): 
            base(serviceProvider, parentControl)
        {
        }

        public override void AddControls(List<Control> controls)
        {
            _button = new Button();
            _button.AutoSize = true;
            _button.BackColor = SystemColors.Control;
            _button.Click += new EventHandler(OnButtonClick);

            controls.Add(_button);
        }

        public override Size LayoutControls(int left, int top, int width, bool measureOnly)
        {
            Size buttonSize = _button.GetPreferredSize(new Size(width, int.MaxValue));
            if (!measureOnly)
            {
                // The button is right-aligned against width and the left argument is ignored; it
                // sits two pixels below top.
                _button.Location = new Point(width - buttonSize.Width, top + 1 + 1);
                _button.Size = buttonSize;
            }
            // Two pixels of space are kept above and below; a 23-pixel button gives a 27-pixel
            // line.
            int lineHeight = buttonSize.Height + 2 + 2;
            return new Size(buttonSize.Width, lineHeight);
        }

        private void OnButtonClick(object sender, EventArgs e)
        {
            InvokeMethod();
        }

        protected override void OnMethodTaskItemUpdated(ToolTip toolTip)
        {
            _button.Text = MethodItem.Text;
            _button.Enabled = MethodItem.Enabled;
            toolTip.SetToolTip(_button, MethodItem.Description);
        }
    }
}
