/*
 * Turns a collection of task lists into a vertical stack of line objects, one per accepted task
 * item, and paints them in a scrollable control over a horizontal gradient. UpdateTasks is the
 * entry point: it flattens the lists' items into lines ordered by category and then by task list,
 * adds separators, and reconciles the result with the current lines by position. DoLayout places
 * the lines top to bottom and records each height in a parallel list, which OnPaint uses to paint
 * only lines inside the clip area. Subclasses filter items through IsValidTaskItem and hook
 * OnTasksUpdating and OnTasksUpdated around each update, during which layout and painting are
 * skipped.
 */
#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
#endregion

namespace solroVo.WebDevHelper.UserInterface.Tasks
{
	internal class TaskPanel : ContainerControl
	{
		#region Constants

		/// <summary>
		/// Windows API call used by OnLayout to hide the horizontal scroll bar; SB_HORZ selects
		/// that bar.
		/// </summary>
		[DllImport ("User32.dll")]
		[SuppressMessage ("Microsoft.Portability", "CA1901:PInvokeDeclarationsShouldBePortable", MessageId = "3")]
		private	static extern bool ShowScrollBar(IntPtr hWnd, int wBar, bool bShow);

		private	const int SB_HORZ = 0;

		/// <summary>
		/// Pixel measurements shared with the line classes and subclasses, such as AlertsPanel's
		/// use of BottomPadding and EditControlPanelFarPadding.
		/// </summary>
		internal	const int MessagePadding = 4;
		internal	const int MessageInternalHorizontalPadding = 4;
		internal	const int MessageInternalVerticalPadding = 2;
		internal	const int MessageImageTextSpacing = 4;
		internal	const int MessageBottomPadding = 4;
		internal	const int ButtonTopPadding = 2;
		internal	const int ButtonBottomPadding = 2;
		internal	const int ImageChannelWidth = 26;
		internal	const int ImageHeight = 20;
		internal	const int ImageChannelNearPadding = 5;
		internal	const int EditControlWidth = 200;
		internal	const int EditControlLabelEditControlPadding = 5;
		internal	const int EditControlVerticalPadding = 4;
		internal	const int EditControlHorizontalPadding = 3;
		internal	const int EditControlVerticalOffset = 1;
		internal	const int EditControlPanelVerticalPadding = 2;
		internal	const int EditControlPanelFarPadding = 4;
		internal	const int EditControlButtonVerticalPadding = 4;
		internal	const int EditControlButtonEditControlPadding = 1;
		internal	const int EditControlButtonFarPadding = 3;
		internal	const int EditControlLabelMaxWidth = 125;
		internal	const int TextTopPadding = 2;
		internal	const int NearHorizontalPadding = 2;
		internal	const int BottomPadding = 4;
		internal	const int MinimumWidth = 200;
		internal	const int MaximumWidth = 500;
		#endregion
		#region Fields

		private	ToolTip	_toolTip;
		/// <summary>
		/// Lines in display order; _lineHeights holds the matching heights from the last DoLayout,
		/// with 0 for lines in collapsed groups.
		/// </summary>
		private	List<TaskItemLine> _lines;
		private	List<int> _lineHeights;
		private	Color _gradientDark;
		private	Color _gradientLight;

		private	IServiceProvider _serviceProvider;

		/// <summary>
		/// Set for the whole of UpdateTasks so that OnLayout and OnPaint return early while _lines
		/// is half rebuilt.
		/// </summary>
		private	bool _updatingTasks;

		#endregion
		#region Constructors

		public TaskPanel (IServiceProvider serviceProvider)
		{
			_serviceProvider = serviceProvider;
			// Opaque with UserPaint means the background is not erased for the control, which is
			// why OnPaint fills the whole client area first.
			SetStyle (ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.ResizeRedraw | ControlStyles.Selectable | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

			_gradientDark = Color.FromArgb (236, 233, 216);
			_gradientLight = Color.FromArgb (250, 249, 246);

			_lines = new List<TaskItemLine> ();
			_lineHeights = new List<int> ();
			_toolTip = new ToolTip ();

			SuspendLayout ();
			try {
				MinimumSize = new Size (150, 0);
				AutoScroll = true;
			} finally {
				ResumeLayout (false);
			}
		}

		#endregion
		#region Properties

		public Color GradientDark {
			get { return _gradientDark; }
			set {
				_gradientDark = value;
				Invalidate ();
			}
		}

		public Color GradientLight {
			get { return _gradientLight; }
			set {
				this._gradientLight = value;
				Invalidate ();
			}
		}

		public bool HasLines {
			get { return _lines.Count > 0; }
		}

		protected IServiceProvider ServiceProvider {
			get { return _serviceProvider; }
		}

		#endregion
		#region Overrides

		/// <summary>
		/// Lays out every line and returns the content size. The width starts at EditControlWidth,
		/// less the scroll bar width when shown, and grows to the widest line. The height subtracts
		/// the scroll offset again, so it does not depend on scrolling. For example, lines of 20
		/// and 30 scrolled by 10 start at 4 - 10 = -6, end at 44, and return 44 + 4 + 10 = 58.
		/// </summary>
		protected virtual Size DoLayout (Size proposedSize, bool measureOnly)
		{
			int editControlVerticalPos = EditControlWidth;
			int yPos = TaskPanel.BottomPadding;

			int width = proposedSize.Width - 2;
			int autoScrollVertOffset = 0;
			int scrollPos = 0;

			if (VerticalScroll.Visible) {
				autoScrollVertOffset += SystemInformation.VerticalScrollBarWidth;
				scrollPos = AutoScrollPosition.Y;

				editControlVerticalPos -= autoScrollVertOffset;
				width -= autoScrollVertOffset;
				yPos += scrollPos;
			}

			SuspendLayout ();

			try {
				_lineHeights.Clear ();
				for (int i=0; i < _lines.Count; i ++) {
					TaskItemLine line = _lines[i];
					// Collapsed lines still get an entry of 0, keeping _lineHeights index-aligned
					// with _lines for OnPaint.
					if (line.IsInCollapsedGroup == true) {
						_lineHeights.Add (0);
						line.HideControls ();
					} else {
						line.ShowControls ();
						
						Size lineSize = line.LayoutControls (0, yPos, width, measureOnly);
						editControlVerticalPos = Math.Max (editControlVerticalPos, lineSize.Width);
						_lineHeights.Add (lineSize.Height);
						yPos += lineSize.Height;
					}
				}
			} finally {
				// A measure-only pass only queues the layout; a real pass runs it.
				ResumeLayout(!measureOnly);
			}

			return new Size (editControlVerticalPos, yPos + TaskPanel.BottomPadding - scrollPos);
		}
		
		public override Size GetPreferredSize (Size proposedSize)
		{
			// An empty proposed size is returned unmeasured.
			if (proposedSize.IsEmpty) {
				return proposedSize;
			} else {
				return DoLayout (proposedSize, true);
			}
		}
		
		/// <summary>
		/// By default message items are rejected; AlertsPanel reverses this to show only messages.
		/// </summary>
		protected virtual bool IsValidTaskItem (TaskList taskList, TaskItem taskItem)
		{
			return ((taskItem is MessageTaskItem) == false);
		}

		protected override void OnFontChanged (EventArgs e)
		{
			base.OnFontChanged (e);
			// A new font changes label widths, so the shared edit column is recomputed.
			UpdateEditXPos ();
		}

		protected override void OnLayout (LayoutEventArgs levent)
		{
			// Skipped during UpdateTasks; its final ResumeLayout(true) runs the pending layout
			// once the lines are settled.
			if (_updatingTasks == true) {
				return;
			}
			
				Size proposedSize = DoLayout (Size, false);

				// AutoScrollMinSize tells the base layout how tall the content is. If that layout
				// toggles the vertical bar, the usable width changes and the lines are laid out
				// again.
				if (AutoScroll == true) {
					AutoScrollMinSize = proposedSize;
					bool verticalScrollVisible = VerticalScroll.Visible;

					base.OnLayout (levent);
					
					if (verticalScrollVisible != VerticalScroll.Visible) {
						DoLayout (Size, false);
					}
					
					// Lines are fitted to the panel width, so any horizontal scrolling turned on
					// by the base layout is switched off and its bar hidden.
					if (HScroll == true) {
						HScroll = false;
						HorizontalScroll.Visible = false;
						// User32 is there only on Windows; elsewhere the two lines above hide it.
						if (Environment.OSVersion.Platform == PlatformID.Win32NT) {
							ShowScrollBar (Handle, SB_HORZ, false);
						}
					}
				}
		}
		
		protected override void OnPaint (PaintEventArgs e)
		{
			base.OnPaint(e);
			
			if (_updatingTasks == true) {
				return;
			}
			
				Rectangle bounds = ClientRectangle;

				// LinearGradientBrush cannot take an empty rectangle, so a zero height becomes 1
				// and a zero width becomes EditControlWidth; the fill itself still covers
				// ClientRectangle.
				if (bounds.Height == 0) {
					bounds.Height = 1;
				}

				if (bounds.Width == 0) {
					bounds.Width = EditControlWidth;
				}

				using (Brush brush = new LinearGradientBrush(bounds, GradientLight, GradientDark, LinearGradientMode.Horizontal)) {
					e.Graphics.FillRectangle (brush, ClientRectangle);
				}
				
				Rectangle clipRect = e.ClipRectangle;

				{
					int yPos = TaskPanel.BottomPadding;
					Graphics g = e.Graphics;

					int autoScrollVertOffset = 0;

					// Starts from the same scrolled offset and width as DoLayout, so each line is
					// painted where its controls were placed.
					if (VerticalScroll.Visible) {
						yPos += this.AutoScrollPosition.Y;
						autoScrollVertOffset += SystemInformation.VerticalScrollBarWidth;
					}

					for (int i=0; i < _lineHeights.Count; i ++) {
						TaskItemLine line = _lines[i];

						if (line.IsInCollapsedGroup == false) {
							int lineHeight = _lineHeights[i];

							// A line is painted when its bottom reaches below the clip's top;
							// clipping and translation let it paint from its own (0, 0).
							if (yPos > clipRect.Y || yPos + lineHeight > clipRect.Y) {
								int width = Width - 2 - autoScrollVertOffset;
								g.SetClip (new Rectangle (0, yPos, width, lineHeight));
								g.TranslateTransform (0, yPos);
								line.PaintLine (g, width, lineHeight);
								g.ResetTransform ();
							}

							yPos += lineHeight;

							// Lines further down are past the clip area, so the loop stops.
							if (yPos > clipRect.Bottom) {
								break;
							}
						}
					}
				}
		}

		protected virtual void OnTasksUpdated ()
		{
		}

		protected virtual void OnTasksUpdating()
		{
		}
		
		#endregion
		#region Methods

		/// <summary>
		/// Picks the line class for a single item. Method items get a line only when their Usage
		/// has the TaskList bit: a link label if they cause navigation, otherwise a button.
		/// Property items look up the task list's property by MemberName. A UITypeEditor or
		/// standard values give an editor line, a writable bool gives a check box, and anything
		/// else gives a text box. Unknown item types return null, and a group here means nesting,
		/// which throws.
		/// </summary>
		private	TaskItemLineInfo ProcessNonGroupTaskItem (TaskList taskList, TaskItem taskItem)
		{
			TaskItemLine line = null;

			if (taskItem is MethodTaskItem) {
				MethodTaskItem methodTaskItem = (MethodTaskItem) taskItem;
				if ((methodTaskItem.Usage & MethodTaskItemUsages.TaskList) != 0) {
					if (methodTaskItem.CausesNavigation == true) {
						line = new MethodTaskItemLinkLabelLine (_serviceProvider, this);
					} else {
						line = new MethodTaskItemButtonLine (_serviceProvider, this);
					}
				}
			} else if (taskItem is PropertyTaskItem) {
				PropertyTaskItem propertyTaskItem = (PropertyTaskItem) taskItem;
				PropertyDescriptor descr = TypeDescriptor.GetProperties (taskList)[propertyTaskItem.MemberName];
				TypeDescriptorContext tdc = new TypeDescriptorContext(_serviceProvider, descr, taskList);

				UITypeEditor editor = (UITypeEditor) descr.GetEditor (typeof (UITypeEditor));
				bool standardValuesSupported = descr.Converter.GetStandardValuesSupported (tdc);

				if (editor == null) {
					if (descr.PropertyType == typeof (bool)) {
						if (propertyTaskItem.IsReadOnly == true) {
							line = new PropertyTaskItemTextBoxLine (_serviceProvider, this);
						} else {
							line = new PropertyTaskItemCheckBoxLine (_serviceProvider, this);
						}
					} else {
						if (standardValuesSupported == true) {
							line = new PropertyTaskItemTextBoxEditorLine (_serviceProvider, this);
						} else {
							line = new PropertyTaskItemTextBoxLine (_serviceProvider, this);
						}
					}
				} else {
					line = new PropertyTaskItemTextBoxEditorLine (_serviceProvider, this);
				}
			} else if (taskItem is TextTaskItem) {
				line = new TextTaskItemLine (_serviceProvider, this);
			} else if (taskItem is MessageTaskItem) {
				line = new MessageTaskItemLine (_serviceProvider, this);
			} else if (taskItem is GroupTaskItem) {
				throw new InvalidOperationException ("Nested groups are not allowed in task lists!");
			}
			
			if (line != null) {
				return new TaskItemLineInfo (taskList, taskItem, line);
			} else {
				return null;
			}
		}
		
		/// <summary>
		/// Returns an empty list for a rejected item. An accepted group yields its header followed
		/// by each accepted child that maps to a line. All of these lines point to one
		/// GroupReference in groupMap.
		/// </summary>
		private	IList<TaskItemLineInfo> ProcessTaskItem (TaskList taskList, TaskItem taskItem, Dictionary<TaskItemLine, GroupReference> groupMap)
		{
			List<TaskItemLineInfo> taskItems = new List<TaskItemLineInfo>();
			
			if (IsValidTaskItem (taskList, taskItem)) {
				if (taskItem is GroupTaskItem) {
					GroupTaskItemLine groupLine = new GroupTaskItemLine (_serviceProvider, this);
					TaskItemLineInfo lineInfo = new TaskItemLineInfo (taskList, taskItem, groupLine);
					taskItems.Add (lineInfo);

					// One shared GroupReference lets step c redirect every child to a reused
					// header by updating a single field.
					GroupReference groupRef = new GroupReference (groupLine);
					groupMap[groupLine] = groupRef;

					foreach (TaskItem childTaskItem in ((GroupTaskItem) taskItem).Items) {
						if (IsValidTaskItem (taskList, childTaskItem)) {
							TaskItemLineInfo childInfo = ProcessNonGroupTaskItem (taskList, childTaskItem);
							if (childInfo != null) {
								taskItems.Add (childInfo);
								groupMap[childInfo.Line] = groupRef;
							}
						}
					}
				} else {
					TaskItemLineInfo lineInfo = ProcessNonGroupTaskItem (taskList, taskItem);
					if (lineInfo != null) {
						taskItems.Add (lineInfo);
					}
				}
			}
			
			return taskItems;
		}
		
		/// <summary>
		/// Aligns the edit controls of all non-wrapping property text box lines to one column:
		/// their largest GetEditXPos plus 6, so positions 80 and 95 both become 101.
		/// </summary>
		private	void UpdateEditXPos ()
		{
			int maxEditXPos = 0;

			for (int i=0; i < _lines.Count; i ++) {
				PropertyTaskItemTextBoxLine line = _lines[i] as PropertyTaskItemTextBoxLine;
				if ((line != null) && (line.CanWrap == false)) {
					maxEditXPos = Math.Max (maxEditXPos, line.GetEditXPos ());
				}
			}

			maxEditXPos += 6;

			for (int i=0; i < _lines.Count; i ++) {
				PropertyTaskItemTextBoxLine line = _lines[i] as PropertyTaskItemTextBoxLine;
				if ((line != null) && (line.CanWrap == false)) {
					line.SetEditXPos (maxEditXPos);
				}
			}
		}
		
		public void UpdateTasks (TaskListCollection taskLists)
		{
				// The order matters: the flag and OnTasksUpdating come before any IsValidTaskItem
				// call, and layout is suspended until the lines are rebuilt.
				_updatingTasks = true;
				OnTasksUpdating ();
				SuspendLayout ();
				
				try {
					// a collection, indexed by taskitem's 'group' name (in case of group task items, this is the
					// text that appears in the header of the group), containing a collections of lines.
					// each line collection is emitted by one task list.
					Dictionary<TaskItemLine, GroupReference> groupMap = new Dictionary<TaskItemLine, GroupReference>();
					// ListDictionary keeps insertion order, so categories follow the order each is
					// first seen, and within a category so do task lists; it maps a category to a
					// ListDictionary of task list to lines.
					ListDictionary dict = new ListDictionary();
					// The FocusId of the line whose control holds focus, found through the
					// control's Tag, is kept so that focus can be restored after reconciliation.
					string focusedId = null;
					if (ActiveControl != null) {
						if (this.ContainsFocus == true) {
							TaskItemLine currentlyFocused = (TaskItemLine) ActiveControl.Tag;
							if (currentlyFocused != null) {
								focusedId = currentlyFocused.FocusId;
							}
						}
					}

					// a) 'Flatten' all visible task items into a single-dimensional list
					//    holding the UI line that will handle the task item.
					foreach (TaskList taskList in taskLists) {
						// A null item collection or a null item is skipped.
						ICollection taskItems = taskList.GetTaskItems ();
						if (taskItems != null) {
							foreach (TaskItem taskItem in taskItems) {
								if (taskItem != null) {
									IList<TaskItemLineInfo> taskItemCollection = ProcessTaskItem (taskList, taskItem, groupMap);
									if (taskItemCollection.Count > 0) {
										ListDictionary lists = (ListDictionary) dict[taskItem.Category];
										if (lists == null) {
											lists = new ListDictionary ();
											dict.Add (taskItem.Category, lists);
										}
										
										List<TaskItemLineInfo> lines = (List<TaskItemLineInfo>) lists[taskList];
										if (lines == null) {
											lines = new List<TaskItemLineInfo>();
											lists.Add (taskList, lines);
										}
										
										lines.AddRange (taskItemCollection);
									}
								}
							}
						}
					}
	
					// b) transform into lines structure.
					List<TaskItemLineInfo> newLines = new List<TaskItemLineInfo>();
					int dictIndex = 0;
					
					foreach (ListDictionary lists in dict.Values) {
						int listIndex = 0;
						// Starts true and is cleared by any non-message line. A separator after a
						// category is added only when the category has a non-message line and is
						// not the last one. Task lists within a category are always split by a
						// TaskSeparatorLine created with true.
						bool addSeparator = true;
						foreach (List<TaskItemLineInfo> lines in lists.Values) {
							for (int i=0; i < lines.Count; i ++) {
								newLines.Add (lines[i]);
								if ((lines[i].TaskItem is MessageTaskItem) == false) {
									addSeparator = false;
								}
							}
							
							listIndex ++;
							if (listIndex < lists.Count) {
								// add a separator
								newLines.Add (new TaskItemLineInfo (null, null, new TaskSeparatorLine (_serviceProvider, this, true)));
							}
						}
						
						dictIndex ++;
						if ((addSeparator == false) && (dictIndex < dict.Count)) {
							// add a separator
							newLines.Add (new TaskItemLineInfo (null, null, new TaskSeparatorLine (_serviceProvider, this)));
						}
					}
					
					// c) reuse and replace lines as needed, and properly handle  group lines
					int tabIndex = 1;
					// Reconciles by position. An old line of the same type is reused with the new
					// item. Otherwise the old line's controls are removed and it is dropped, which
					// shifts later old lines down, and the new line is inserted at that index.
					for (int i=0; i < newLines.Count; i ++) {
						TaskItemLineInfo lineInfo = newLines[i];
						TaskItemLine line = lineInfo.Line;
						bool reused = false;
						if (i < _lines.Count) {
							TaskItemLine existingLine = _lines[i];
							if (existingLine.GetType() == line.GetType()) {
								existingLine.UpdateTaskItem (lineInfo.TaskList, lineInfo.TaskItem, _toolTip);
								if (existingLine is GroupTaskItemLine) {
									// groupMap is keyed by the new line objects, so a reused
									// header is written into the shared reference, and later
									// children get SetGroup with the header actually shown.
									groupMap[line].GroupLine = (GroupTaskItemLine) existingLine;
								} else if (groupMap.ContainsKey (line)) {
									existingLine.SetGroup (groupMap[line].GroupLine);
								}
								reused = true;
							} else {
								existingLine.RemoveControls (Controls);
								_lines.RemoveAt(i);
							}
						}
						
						if (reused == false) {
							// The controls of a new line are added to the panel before
							// UpdateTaskItem fills them.
							ICollection lineControls = line.GetControls();
							Control[] array = new Control[lineControls.Count];
							lineControls.CopyTo (array, 0);
							Controls.AddRange (array);
							line.UpdateTaskItem (lineInfo.TaskList, lineInfo.TaskItem, _toolTip);
							if (groupMap.ContainsKey (line) == true) {
								line.SetGroup(groupMap[line].GroupLine);
							}
							_lines.Insert (i, line);
						}
						
						TaskItemLine currentLine = _lines[i];
						if (String.Equals (currentLine.FocusId, focusedId)) {
							currentLine.Focus();
						}
						
						// Tab indexes run on from 1 across all lines through the shared counter.
						currentLine.UpdateTabIndexes (ref tabIndex);
					}
					
					// Old lines beyond the new count are removed from the end down, with their
					// controls.
					for (int i=_lines.Count - 1; i >= newLines.Count; i--) {
						TaskItemLine unusedLine = _lines[i];
						unusedLine.RemoveControls(Controls);
						_lines.RemoveAt(i);
					}
				} finally {
					// In finally, so a thrown error, such as a nested group, still clears the flag
					// and resumes layout.
					UpdateEditXPos ();
					// Cleared before OnTasksUpdated so overrides run with layout enabled; the
					// pending layout then runs, so the line heights match the new lines before
					// they are painted.
					_updatingTasks = false;
					OnTasksUpdated ();
					ResumeLayout (true);
				}
				
				Invalidate ();
		}
		#endregion
		#region GroupReference

		/// <summary>
		/// Mutable holder of a group's header line, shared by the header and its children during
		/// one update.
		/// </summary>
		class GroupReference
		{
			#region Constructors

			public GroupReference (GroupTaskItemLine groupLine)
			{
				this.GroupLine = groupLine;
			}

			#endregion
			#region Fields

			public GroupTaskItemLine GroupLine;

			#endregion
		}
		#endregion GroupReference
		#region TaskItemLineInfo

		/// <summary>
		/// Pairs a line with the task list and item it shows; separator lines carry null for both.
		/// </summary>
		class TaskItemLineInfo
		{
			#region Fields
			public TaskItemLine Line;
			public TaskItem TaskItem;
			public TaskList TaskList;

			#endregion
			#region Constructors

			public TaskItemLineInfo (TaskList taskList, TaskItem taskItem, TaskItemLine line)
			{
				this.Line = line;
				this.TaskItem = taskItem;
				this.TaskList = taskList;
			}

			#endregion
		}
		#endregion
	}
}
