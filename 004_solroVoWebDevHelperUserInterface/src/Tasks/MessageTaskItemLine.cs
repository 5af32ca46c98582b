/*
 * Draws a message task item as one line of the task list: an error, warning or information icon on
 * a framed info-coloured background, followed by either a clickable link or plain text.
 * AddControls creates both label controls once. UpdateTaskItem then binds the item, picks which
 * label is shown, and sets its text, tooltip and icon. It must run before LayoutControls or
 * PaintLine, since both read the chosen label and icon. Clicking the link calls the item's method
 * on the task list, passing the item's user data.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel.Design;

namespace solroVo.WebDevHelper.UserInterface.Tasks {
    //--- class MessageTaskItemLine ---

    internal sealed class MessageTaskItemLine : TaskItemLine {

        //--- Fields --

        private static Bitmap _errorImage;
        /// <summary>
        /// The icons are static and loaded lazily, so every line shares one bitmap per message
        /// type.
        /// </summary>
        private static Bitmap _informationImage;
        private static Bitmap _warningImage;

        private LinkLabel _linkLabel;
        private TaskList _taskList;
        private Label _label;
        /// <summary>
        /// Holds either _linkLabel or _label, whichever ShowControls chose; LinkLabel derives from
        /// Label, so one field can hold both.
        /// </summary>
        private Label _displayedLabel;
        private MessageTaskItem _messageItem;
        private Image _image;

        //--- Constructors ---

        public MessageTaskItemLine(IServiceProvider serviceProvider, Control parentControl) :
            base(serviceProvider, parentControl) {
        }

        private Image ErrorImage {
            get {
                // Transparency is applied only on first load, because the bitmap is then shared by
                // all instances.
                if (_errorImage == null) {
                    _errorImage = Resources.Error;
                    _errorImage.MakeTransparent();
                }
                return _errorImage;
            }
        }

        public override sealed string FocusId {
            // Joins the task list's type name and the item's method name; for example, method
            // Refresh on Ns.MyTasks gives "MESSAGE:Ns.MyTasks.Refresh".
            get { return "MESSAGE:" + _taskList.GetType().FullName + "." + _messageItem.MethodName; }
        }

        private Image InformationImage {
            get {
                if (_informationImage == null) {
                    _informationImage = Resources.Information;
                    _informationImage.MakeTransparent();
                }
                return _informationImage;
            }
        }

        private Image WarningImage {
            get {
                if (_warningImage == null) {
                    _warningImage = Resources.Warning;
                    _warningImage.MakeTransparent();
                }
                return _warningImage;
            }
        }

        //--- Methods ---

        public override void AddControls(List<Control> controls) {
            _linkLabel = new LinkLabel();
            _linkLabel.AutoSize = false;
            _linkLabel.BackColor = Color.Transparent;
            _linkLabel.LinkBehavior = LinkBehavior.HoverUnderline;
            _linkLabel.LinkColor = Color.FromArgb(33, 93, 198); // light blue
            _linkLabel.TextAlign = ContentAlignment.MiddleLeft;
            _linkLabel.UseCompatibleTextRendering = true;
            _linkLabel.LinkClicked += OnLinkLabelLinkClicked;
            controls.Add(_linkLabel);

            _label = new Label();
            _label.BackColor = Color.Transparent;
            _label.TextAlign = ContentAlignment.MiddleLeft;
            controls.Add(_label);
        }

        public override Size LayoutControls(int left, int top, int width, bool measureOnly) {
            int imageWidth = _image.Width;
            // Reserves 16 pixels of margin, the icon width and a 4-pixel gap; with a 16-pixel icon
            // and a width of 300, the label gets 264.
            width -= 16 + imageWidth + 4;
            Size size = _displayedLabel.GetPreferredSize(new Size(width, Int32.MaxValue));
            if (!measureOnly) {
                // The label starts just after the icon, which PaintLine draws at x=8: 8 + 16 + 4 =
                // 28 for a 16-pixel icon.
                _displayedLabel.Location = new Point(8 + imageWidth + 4, top + 2 + 1);
                _displayedLabel.Width = width;
                _displayedLabel.Height = size.Height;
            }
            // With a 15-pixel label and a 16-pixel icon the content height is 20 and the returned
            // height is 24; the extra 4 matches the space PaintLine leaves below its frame.
            int height = Math.Max(size.Height, _image.Height) + 4;
            width = 16 + imageWidth + 4 + size.Width + 2;
            return new Size(width, height + 4);
        }

        private void OnLinkLabelLinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            _taskList.InvokeMethod(_messageItem.MethodName, _messageItem.UserData);
        }

        public override void PaintLine(Graphics g, int lineWidth, int lineHeight) {
            // The frame is inset 4 pixels on each side and ends 5 pixels above the line's bottom;
            // with a lineHeight of 24 it is 19 pixels tall, which leaves a gap between stacked
            // messages.
            var rect = new Rectangle(4, 0, lineWidth - 8, lineHeight - 1 - 4);
            g.FillRectangle(SystemBrushes.Info, rect);
            g.DrawRectangle(SystemPens.ControlDark, rect);
            g.DrawImage(_image, new Point(8, 2));
        }

        internal override void ShowControls() {
            // A non-empty method name makes the message actionable, so the link label is shown;
            // otherwise the plain label is shown.
            if (_messageItem.MethodName.Length != 0) {
                _displayedLabel = _linkLabel;
                _label.Visible = false;
            }
            else {
                _displayedLabel = _label;
                _linkLabel.Visible = false;
            }
            _displayedLabel.Visible = true;
            // Both labels share one position, so the chosen one is brought in front of the other.
            _displayedLabel.BringToFront();
        }

        internal override void UpdateTaskItem(TaskList taskList, TaskItem taskItem, ToolTip toolTip) {
            _taskList = taskList;
            // The cast throws InvalidCastException if the item is not a MessageTaskItem.
            _messageItem = (MessageTaskItem)taskItem;
            ShowControls();
            _displayedLabel.Text = _messageItem.Text;
            // Only the three listed message types set an icon here.
            switch (_messageItem.MessageType) {
                case MessageTaskItemType.Error:
                    _image = ErrorImage;
                    break;

                case MessageTaskItemType.Warning:
                    _image = WarningImage;
                    break;

                case MessageTaskItemType.Information:
                    _image = InformationImage;
                    break;
            }
            // The tooltip shows the item's Description, which TaskItem returns as an empty string
            // rather than null.
            toolTip.SetToolTip(_displayedLabel, _messageItem.Description);
        }
    }
}
