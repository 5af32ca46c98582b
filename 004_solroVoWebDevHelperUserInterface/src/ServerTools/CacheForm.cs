#region Imports

using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Web.UI;
using System.Windows.Forms;

#endregion

namespace solroVo.WebDevHelper.UserInterface.ServerTools {
	/// <summary>
	///		Provides a way to view the contents of the current cache.
	/// </summary>
	internal sealed class CacheForm : Form {
		#region Private Types

		private sealed class ListViewItemComparer : IComparer {
			#region Fields

			private int _columnIndex;
			private SortOrder _sortOrder;

			#endregion

			#region Construction

			/// <summary>Initializes a new instance of the ListViewItemComparer class.</summary>
			/// <param name="sortOrder">The sort order.</param>
			/// <param name="columnIndex">Index of the column.</param>
			public ListViewItemComparer(SortOrder sortOrder, int columnIndex) {
				_columnIndex = columnIndex;
				_sortOrder = sortOrder;
			}

			#endregion

			#region IComparer Implementation

			/// <summary>Compares two objects and returns a value indicating whether one is less than, equal to, or greater than the other.</summary>
			/// <returns>Less than zero if x &lt; y. Zero if x = y. Greater than zero if x &gt; y.</returns>
			/// <param name="x">The first object to compare.</param>
			/// <param name="y">The second object to compare.</param>
			public int Compare(Object x, Object y) {
				ListViewItem item1 = (ListViewItem) x;
				ListViewItem item2 = (ListViewItem) y;
				string string1 = item1.SubItems[_columnIndex].Text;
				string string2 = item2.SubItems[_columnIndex].Text;
				// Descending order swaps the arguments rather than negating the result. The
				// comparison is culture-sensitive.
				if (_sortOrder == SortOrder.Ascending)
					return string.Compare(string1, string2);
				return string.Compare(string2, string1);
			}

			#endregion
		} // class ListViewItemComparer

		private class CacheFormListView : ListView {
			#region Local Types

			[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
			private class LVTILEVIEWINFO {
				#region Fields

				/// <summary>
				/// cbSize must hold the marshalled size; the class is passed by reference, so the
				/// control receives a pointer to this layout.
				/// </summary>
				public uint cbSize = (uint) Marshal.SizeOf(typeof(LVTILEVIEWINFO));
				public int dwMask;
				public int dwFlags;
				public int cx;
				public int cy;
				public int cLines;
				public int labelMarginLeft;
				public int labelMarginTop;
				public int labelMarginRight;
				public int labelMarginBottom;

				#endregion
			} // class LVTILEVIEWINFO

			[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
			private class HDITEM {
				#region Fields

				public int mask;
				public int cxy;
				public string pszText;
				public IntPtr hbm = IntPtr.Zero;
				public int cchTextMax;
				public int fmt;
				public IntPtr lParam = IntPtr.Zero;
				public int iImage;
				public int iOrder;
				public int type;
				public IntPtr pvFilter = IntPtr.Zero;

				#endregion
			} // class HDITEM

			#endregion

			#region P/Invoke

			private const int LVM_GETHEADER = 0x101F;
			private const int LVM_SETSELECTEDCOLUMN = 0x108C;
			// Establishes a column as the selected column in a list-view control. This column is highlighted when the control is in report (tile) view.
			private const int LVM_SETTILEVIEWINFO = 0x10A2;
			// Sets the viewing information associated with a list-view control in tile view.
			private const int HDM_SETITEMA = 0x1204;
			private const int HDM_SETITEMW = 0x120C;
			// Sets the attributes of the specified header item.
			private const int LVTVIM_COLUMNS = 0x2;
			private const int LVTVIF_FIXEDSIZE = 0x00000003;
			private const int HDI_FORMAT = 0x0004;
			// The fmt member contains formatting flags. The fmt indicates overall formatting information and is an optional aspect to be set. 
			private const int HDF_STRING = 0x4000;
			// The header item contains a string. The pszText member can be used, or the control sends the HDN_GETDISPINFO notification code to the parent window, requesting the text to be displayed. 
			private const int HDF_SORTUP = 0x0400;
			// The header item has been sorted in ascending order. This flag generates an up arrow for the header item. 
			private const int HDF_SORTDOWN = 0x0200;
			// The header item has been sorted in descending order. This flag generates a down arrow for the header item. 
			private const string User32 = "user32.dll";
			private static readonly int HDM_SETITEM;

			[DllImport(User32, CharSet = CharSet.Auto, SetLastError = false)]
			private static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, int lParam); // for ShowSortColumn

			[DllImport(User32, CharSet = CharSet.Auto, SetLastError = false)]
			private static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, HDITEM lParam); // for ShowSortColumn

			[DllImport(User32, CharSet = CharSet.Auto, SetLastError = false)]
			private static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, LVTILEVIEWINFO lParam);

			static CacheFormListView() {
				// Chooses the ANSI or Unicode message to match how CharSet.Auto marshals
				// HDITEM.pszText on this system.
				HDM_SETITEM = (Marshal.SystemDefaultCharSize == 1 ? HDM_SETITEMA : HDM_SETITEMW);
			} // static constructor

			#endregion

			private ColumnHeader _sortColumn;

			#region Overridden Properties

			/// <summary>Gets or sets the view mode of the control.</summary>
			/// <returns>The view mode of the control.</returns>
			public new View View {
				get {
					return base.View;
				}
				set {
					base.View = value;
					// Tile view is limited to one fixed-size line of column text beneath each
					// item.
					if (value == View.Tile) {
						LVTILEVIEWINFO viewInfo = new LVTILEVIEWINFO();
						viewInfo.dwMask = LVTVIM_COLUMNS;
						viewInfo.dwFlags = LVTVIF_FIXEDSIZE;
						viewInfo.cLines = 1;
						SendMessage(Handle, LVM_SETTILEVIEWINFO, 0, viewInfo);
					} // if
				}
			}

			#endregion

			internal void ShowSortColumn(ColumnHeader column, SortOrder sortOrder) {
				// Passing -1 clears the highlighted column before a new one is chosen.
				SendMessage(Handle, LVM_SETSELECTEDCOLUMN, -1, 0);
				IntPtr handle = SendMessage(Handle, LVM_GETHEADER, 0, 0);
				// The previous column's arrow is cleared first. If the same column is clicked
				// again, the new format set below then replaces it.
				if (_sortColumn != null) {
					// Remove sort mode
					HDITEM item = new HDITEM();
					// Only HDI_FORMAT is in the mask, so the header keeps its text and width and
					// only the arrow flags change.
					item.mask = HDI_FORMAT;
					item.fmt = HDF_STRING;
					SendMessage(handle, HDM_SETITEM, Columns.IndexOf(_sortColumn), item);
				} // if

				_sortColumn = column;
				if (_sortColumn != null) {
					int columnIndex = Columns.IndexOf(_sortColumn);
					SendMessage(Handle, LVM_SETSELECTEDCOLUMN, columnIndex, 0);
					HDITEM item = new HDITEM();
					item.mask = HDI_FORMAT;
					item.fmt = HDF_STRING | (sortOrder == SortOrder.Ascending ? HDF_SORTUP : HDF_SORTDOWN);
					SendMessage(handle, HDM_SETITEM, columnIndex, item);
				} // if
			} // method ShowSortColumn
		} // class CacheFormListView

		#endregion

		#region Fields

		private Uri _actionUri;
		private bool _firstActivate;
		private ColumnHeader _sortColumn;
		private SortOrder _sortOrder;
		private IContainer components;
		private Label _cacheLabel;
		private CacheFormListView _cacheListView;
		private ColumnHeader _nameColumnHeader;
		private ColumnHeader _valueColumnHeader;
		private ColumnHeader _typeColumnHeader;
		private Button _deleteButton;
		private Button _closeButton;
		private Button _refreshButton;

		#endregion

		#region Constructors

		/// <summary>Initializes a new instance of the CacheForm class.</summary>
		public CacheForm(DocumentInformation docInfo) {
			InitializeComponent();
			_actionUri = docInfo.GetDevInfoUri("DevInfo.Cache.axd");
			_firstActivate = true;
			_sortOrder = SortOrder.Ascending;
			// Must follow InitializeComponent, which creates the columns. The list starts sorted
			// by Name, ascending.
			_sortColumn = _cacheListView.Columns[0];
		} // constructor

		#endregion

		#region Implementation

		// Markers and tokens of the ObjectStateFormatter wire format used by the diagnostic endpoint.
		private const byte StateMarkerFormat = 0xFF;
		private const byte StateMarkerVersion1 = 0x01;
		private const byte StateTokenString = 5;
		private const byte StateTokenTriplet = 16;
		private const byte StateTokenArrayList = 22;
		private const byte StateTokenNull = 100;
		private const byte StateTokenEmptyString = 101;
		private const byte StateTokenTrue = 103;
		private const byte StateTokenFalse = 104;

		/// <summary>Reads a response of the diagnostic endpoint: either a boolean or a list of triplets of strings.</summary>
		private static Object DeserializeState(Stream stream) {
			BinaryReader reader = new BinaryReader(stream);
			if (reader.ReadByte() != StateMarkerFormat || reader.ReadByte() != StateMarkerVersion1)
				throw new InvalidDataException("The response is not in the expected state format.");
			switch (reader.ReadByte()) {
				case StateTokenTrue:
					return true;
				case StateTokenFalse:
					return false;
				case StateTokenArrayList:
					// A count that decodes as negative makes the loop run zero times and yields an
					// empty list.
					int count = ReadStateEncodedInt32(reader);
					ArrayList list = new ArrayList();
					for (int i = 0; i < count; i++) {
						if (reader.ReadByte() != StateTokenTriplet)
							throw new InvalidDataException("The response contains an unexpected value.");
						string first = ReadStateString(reader);
						string second = ReadStateString(reader);
						string third = ReadStateString(reader);
						list.Add(new Triplet(first, second, third));
					} // for
					return list;
				default:
					return null;
			} // switch
		} // method DeserializeState

		/// <summary>
		/// Each string is preceded by its own token; any other token throws, so a malformed entry
		/// fails the whole list.
		/// </summary>
		private static string ReadStateString(BinaryReader reader) {
			switch (reader.ReadByte()) {
				case StateTokenString:
					// BinaryReader.ReadString expects a 7-bit length prefix followed by UTF-8
					// bytes.
					return reader.ReadString();
				case StateTokenEmptyString:
					return string.Empty;
				case StateTokenNull:
					return null;
				default:
					throw new InvalidDataException("The response contains an unexpected value.");
			} // switch
		} // method ReadStateString

		/// <summary>
		/// Decodes a 7-bit variable-length integer, low group first; a set high bit means another
		/// byte follows. Example: bytes 0x96 0x01 give 0x16 + (0x01 &lt;&lt; 7) = 22 + 128 = 150.
		/// At most five bytes are read; a fifth byte with its high bit set throws.
		/// </summary>
		private static int ReadStateEncodedInt32(BinaryReader reader) {
			int value = 0;
			for (int shift = 0; shift < 35; shift += 7) {
				byte b = reader.ReadByte();
				value |= (b & 0x7F) << shift;
				if ((b & 0x80) == 0)
					return value;
			} // for
			throw new InvalidDataException("The response contains an invalid length.");
		} // method ReadStateEncodedInt32

		private void GenerateItemList() {
			_cacheListView.BeginUpdate();
			Cursor = Cursors.WaitCursor;
			try {
				// Cleared before the request, so a failed fetch leaves an empty list rather than
				// stale entries.
				_cacheListView.Items.Clear();
				HttpWebRequest request = (HttpWebRequest) WebRequest.Create(_actionUri);
				request.UseDefaultCredentials = true;
				string message = null;
				// Stays true unless an array list is parsed, so a null or boolean response also
				// reports the generic error.
				bool forceError = true;
				HttpWebResponse response = null;
				try {
					response = (HttpWebResponse) request.GetResponse();
					// GetResponse usually throws for error statuses. This check covers responses
					// that arrive without throwing but are not OK.
					if (response.StatusCode != HttpStatusCode.OK) {
						message = "The returned HTTP status was " + response.StatusDescription + ".";
					} else {
						Object o = DeserializeState(response.GetResponseStream());
						if (o is ArrayList) {
							ArrayList cacheItemList = (ArrayList) o;
							foreach (Triplet item in cacheItemList) {
								ListViewItem listItem = new ListViewItem((string) item.First);
								listItem.SubItems.Add(new ListViewItem.ListViewSubItem(listItem, (string) item.Second));
								listItem.SubItems.Add(new ListViewItem.ListViewSubItem(listItem, (string) item.Third));
								_cacheListView.Items.Add(listItem);
							} // foreach
							forceError = false;
						} // if
					} // if
				} catch (Exception ex) {
					message = ex.Message;
				} finally {
					// Closed also when the reply can't be read, which frees its pooled connection.
					if (response != null)
						response.Close();
				} // try
				if (forceError) {
					if (message == null)
						message = "There was an unknown error retrieving the list of items in cache.";
					MessageBox.Show(this, message, BHOResources.Title, MessageBoxButtons.OK, MessageBoxIcon.Stop);
				} // if
				// The sorter and header arrow are reapplied after every fill, so a refresh keeps
				// the column and order the user chose.
				_cacheListView.ListViewItemSorter = new ListViewItemComparer(_sortOrder, _cacheListView.Columns.IndexOf(_sortColumn));
				_cacheListView.ShowSortColumn(_sortColumn, _sortOrder);
				_cacheListView.Sort();
			} finally {
				Cursor = Cursors.Default;
				_cacheListView.EndUpdate();
			} // try
		} // method GenerateItemList

		protected override void OnActivated(EventArgs e) {
			base.OnActivated(e);
			if (_firstActivate) {
				_firstActivate = false;
				// Fetches only on the first activation. BeginInvoke defers the request until
				// activation has finished, so the wait cursor and any message box appear over a
				// visible form.
				BeginInvoke(new MethodInvoker(GenerateItemList));
			} // if
		} // method OnActivated

		/// <summary>Cleans up any resources being used.</summary>
		protected override void Dispose(bool disposing) {
			if (disposing)
				if (components != null)
					components.Dispose();
			base.Dispose(disposing);
		} // method Dispose

		private void InitializeComponent() {
			_cacheLabel = new Label();
			_nameColumnHeader = new ColumnHeader();
			_typeColumnHeader = new ColumnHeader();
			_valueColumnHeader = new ColumnHeader();
			_deleteButton = new Button();
			_closeButton = new Button();
			_refreshButton = new Button();
			_cacheListView = new CacheFormListView();
			SuspendLayout();
			_cacheLabel.AutoSize = true;
			_cacheLabel.Location = new Point(13, 13);
			_cacheLabel.Name = "_cacheLabel";
			_cacheLabel.Size = new Size(88, 13);
			_cacheLabel.TabIndex = 0;
			_cacheLabel.Text = "&Cache Contents:";
			_nameColumnHeader.Text = "Name";
			_nameColumnHeader.Width = 120;
			_typeColumnHeader.Text = "Type";
			_typeColumnHeader.Width = 120;
			_valueColumnHeader.Text = "Value";
			_valueColumnHeader.Width = 120;
			_deleteButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			_deleteButton.Enabled = false;
			_deleteButton.Location = new Point(95, 194);
			_deleteButton.Name = "_deleteButton";
			_deleteButton.Size = new Size(75, 23);
			_deleteButton.TabIndex = 3;
			_deleteButton.Text = "&Delete";
			_deleteButton.Click += OnDeleteButtonClick;
			_closeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			_closeButton.DialogResult = DialogResult.Cancel;
			_closeButton.Location = new Point(329, 194);
			_closeButton.Name = "_closeButton";
			_closeButton.Size = new Size(75, 23);
			_closeButton.TabIndex = 4;
			_closeButton.Text = "Close";
			_refreshButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			_refreshButton.Location = new Point(14, 194);
			_refreshButton.Name = "_refreshButton";
			_refreshButton.Size = new Size(75, 23);
			_refreshButton.TabIndex = 2;
			_refreshButton.Text = "&Refresh";
			_refreshButton.Click += OnRefreshButtonClick;
			_cacheListView.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom;
			_cacheListView.Columns.AddRange(new [] {
				_nameColumnHeader,
				_typeColumnHeader,
				_valueColumnHeader}
			);
			_cacheListView.FullRowSelect = true;
			_cacheListView.HideSelection = false;
			_cacheListView.LabelWrap = false;
			_cacheListView.Location = new Point(14, 30);
			_cacheListView.MultiSelect = false;
			_cacheListView.Name = "_cacheListView";
			_cacheListView.ShowItemToolTips = true;
			_cacheListView.Size = new Size(390, 158);
			_cacheListView.Sorting = SortOrder.Ascending;
			_cacheListView.TabIndex = 1;
			_cacheListView.UseCompatibleStateImageBehavior = false;
			_cacheListView.View = View.Details;
			_cacheListView.SelectedIndexChanged += OnCacheListViewSelectedIndexChanged;
			_cacheListView.ColumnClick += OnCacheListViewColumnClick;
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = _closeButton;
			ClientSize = new Size(416, 225);
			Controls.Add(_refreshButton);
			Controls.Add(_closeButton);
			Controls.Add(_deleteButton);
			Controls.Add(_cacheListView);
			Controls.Add(_cacheLabel);
			Font = new Font("Tahoma", 8.25F);
			MaximizeBox = false;
			MinimizeBox = false;
			MinimumSize = new Size(320, 240);
			Name = "CacheForm";
			ShowIcon = false;
			ShowInTaskbar = false;
			SizeGripStyle = SizeGripStyle.Show;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Cache Viewer";
			ResumeLayout(false);
			PerformLayout();
		} // method InitializeComponent

		#endregion

		#region Event Handlers

		private void OnCacheListViewColumnClick(object sender, ColumnClickEventArgs e) {
			ColumnHeader newSortColumn = _cacheListView.Columns[e.Column];
			if (newSortColumn != null) {
				SortOrder newSortOrder = _sortOrder;
				// Clicking the current column toggles the order; clicking another column always
				// starts ascending.
				if (newSortColumn == _sortColumn) {
					if (_sortOrder == SortOrder.Ascending)
						newSortOrder = SortOrder.Descending;
					else
						newSortOrder = SortOrder.Ascending;
				} else
					newSortOrder = SortOrder.Ascending;
				_sortColumn = newSortColumn;
				_sortOrder = newSortOrder;
				_cacheListView.ListViewItemSorter = new ListViewItemComparer(_sortOrder, _cacheListView.Columns.IndexOf(_sortColumn));
				_cacheListView.ShowSortColumn(_sortColumn, _sortOrder);
				_cacheListView.Sort();
			} // if
		} // method OnCacheListViewColumnClick
		private void OnCacheListViewSelectedIndexChanged(object sender, EventArgs e) {
			// Delete is enabled only while an item is selected. The delete handler also checks the
			// selection count itself.
			_deleteButton.Enabled = (_cacheListView.SelectedIndices.Count != 0);

		} // method OnCacheListViewSelectedIndexChanged

		private void OnDeleteButtonClick(object sender, EventArgs e) {
			if (_cacheListView.SelectedIndices.Count == 1) {
				ListViewItem item = _cacheListView.SelectedItems[0];
				string itemName = item.Text;
				// The name is percent-escaped as a query value. A null name is sent as an empty
				// value.
				Uri deleteUri = new Uri(_actionUri + "?name=" + Uri.EscapeDataString(itemName ?? string.Empty), UriKind.Absolute);
				HttpWebRequest request = (HttpWebRequest) WebRequest.Create(deleteUri);
				request.UseDefaultCredentials = true;
				string message = null;
				bool forceError = true;
				HttpWebResponse response = null;
				try {
					response = (HttpWebResponse) request.GetResponse();
					if (response.StatusCode != HttpStatusCode.OK) {
						message = "The returned HTTP status was " + response.StatusDescription + ".";
					} else {
						Object o = DeserializeState(response.GetResponseStream());
						if (o is bool) {
							// The server's false means the item was not removed. Any non-boolean
							// reply leaves forceError true.
							forceError = !(bool) o;
						} // if
					} // if
				} catch (Exception ex) {
					message = ex.Message;
				} finally {
					// Closed also when the reply can't be read, which frees its pooled connection.
					if (response != null)
						response.Close();
				} // try
				MessageBoxIcon icon;
				if (forceError) {
					// No message here means the request itself succeeded and the server reported
					// that nothing was removed, so this is a warning rather than a stop.
					if (message == null) {
						message = "The item named '" + itemName + "' could not be removed from cache. It may no longer exist in cache.\r\nRefresh the list and try again.";
						icon = MessageBoxIcon.Warning;
					} else
						icon = MessageBoxIcon.Stop;
				} else {
					icon = MessageBoxIcon.Information;
					message = "The item named '" + itemName + "' was removed from cache.";
					// Only the local row is removed. The rest of the list is not fetched again.
					_cacheListView.Items.RemoveAt(_cacheListView.SelectedIndices[0]);
				} // if
				MessageBox.Show(this, message, BHOResources.Title, MessageBoxButtons.OK, icon);
			} // if
		} // method OnDeleteButtonClick

		private void OnRefreshButtonClick(object sender, EventArgs e) {
			// Deferred like the first load, so the click finishes before the list is rebuilt.
			BeginInvoke(new MethodInvoker(GenerateItemList));
		} // method OnRefreshButtonClick

		#endregion
	} // class CacheForm
} // namespace solroVo.WebDevHelper.UserInterface.ServerTools
