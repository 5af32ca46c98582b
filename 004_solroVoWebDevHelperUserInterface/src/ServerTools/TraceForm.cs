#region Imports

using System.Drawing;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;

#endregion

namespace solroVo.WebDevHelper.UserInterface.ServerTools {
	/// <summary>
	///		Shows the trace information the page wrote into its trace block.
	/// </summary>
	internal sealed class TraceForm : Form {
		#region Fields

		private Label _traceLabel;
		private TextBox _traceTextBox;
		private Button _closeButton;

		#endregion

		#region Constructors

		/// <summary>Initializes a new instance of the TraceForm class.</summary>
		/// <param name="traceData">The markup of the page's trace block.</param>
		public TraceForm(string traceData) {
			InitializeComponent();
			_traceTextBox.Text = GetTraceText(traceData);
		} // constructor

		#endregion

		#region Implementation

		/// <summary>
		/// Turns the trace block's markup into text: each table row on its own line with its cells
		/// separated by tabs, styles and tags dropped, entities decoded.
		/// </summary>
		private static string GetTraceText(string traceData) {
			string text = Regex.Replace(traceData, @"<(style|script)[^>]*>.*?</\1\s*>", string.Empty, RegexOptions.IgnoreCase | RegexOptions.Singleline);
			text = Regex.Replace(text, @"\s+", " ");
			text = Regex.Replace(text, @"</(tr|table|h\d|p|div)\s*>|<br[^>]*>", "\r\n", RegexOptions.IgnoreCase);
			text = Regex.Replace(text, @"</t[dh]\s*>", "\t", RegexOptions.IgnoreCase);
			text = HttpUtility.HtmlDecode(Regex.Replace(text, @"<[^>]*>", string.Empty));
			text = Regex.Replace(text, @"[ \t]*\r\n *", "\r\n");
			return Regex.Replace(text, @"(\r\n){3,}", "\r\n\r\n").Trim();
		} // method GetTraceText

		private void InitializeComponent() {
			_traceLabel = new Label();
			_traceTextBox = new TextBox();
			_closeButton = new Button();
			SuspendLayout();
			_traceLabel.AutoSize = true;
			_traceLabel.Location = new Point(13, 13);
			_traceLabel.Name = "_traceLabel";
			_traceLabel.Size = new Size(98, 13);
			_traceLabel.TabIndex = 0;
			_traceLabel.Text = "&Trace Information:";
			_traceTextBox.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom;
			_traceTextBox.Font = new Font("Lucida Console", 8F);
			_traceTextBox.Location = new Point(14, 30);
			_traceTextBox.Multiline = true;
			_traceTextBox.Name = "_traceTextBox";
			_traceTextBox.ReadOnly = true;
			_traceTextBox.ScrollBars = ScrollBars.Both;
			_traceTextBox.Size = new Size(570, 300);
			_traceTextBox.TabIndex = 1;
			_traceTextBox.WordWrap = false;
			_closeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			_closeButton.DialogResult = DialogResult.Cancel;
			_closeButton.Location = new Point(509, 336);
			_closeButton.Name = "_closeButton";
			_closeButton.Size = new Size(75, 23);
			_closeButton.TabIndex = 2;
			_closeButton.Text = "Close";
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = _closeButton;
			ClientSize = new Size(596, 367);
			Controls.Add(_closeButton);
			Controls.Add(_traceTextBox);
			Controls.Add(_traceLabel);
			Font = new Font("Tahoma", 8.25F);
			MaximizeBox = false;
			MinimizeBox = false;
			MinimumSize = new Size(320, 240);
			Name = "TraceForm";
			ShowIcon = false;
			ShowInTaskbar = false;
			SizeGripStyle = SizeGripStyle.Show;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Trace Viewer";
			ResumeLayout(false);
			PerformLayout();
		} // method InitializeComponent

		#endregion
	} // class TraceForm
} // namespace solroVo.WebDevHelper.UserInterface.ServerTools
