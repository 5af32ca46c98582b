/*
 * A WinForms control that a host site drives through the IBHOUserInterface methods. Initialize
 * stores the site and the parent window before creating the handle. Each Update refreshes document
 * information, and the first one also builds the console menu. Close disposes the control. Two
 * consoles, HTTP log and script, share one list view and one rich text view: selecting a console
 * deactivates the old one, activates the new one against the view its Mode names, and calls
 * UpdateCommands to rebuild the task panel and sync menu states. Modal dialogs are wrapped in
 * EnableModelessUI FALSE/TRUE with the restore in a finally block, and child forms registered
 * through AddChildForm receive every Update.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Interop = solroVo.WebDevHelper.Interop;
using HttpTools = solroVo.WebDevHelper.UserInterface.HttpTools;
using PageTools = solroVo.WebDevHelper.UserInterface.PageTools;
using ScriptTools = solroVo.WebDevHelper.UserInterface.ScriptTools;
using ServerTools = solroVo.WebDevHelper.UserInterface.ServerTools;
using Tasks = solroVo.WebDevHelper.UserInterface.Tasks;

namespace solroVo.WebDevHelper.UserInterface
{
	/// <summary>
	/// Represents the user interface associated with the Web Development Helper.
	/// </summary>
	[ClassInterface( ClassInterfaceType.None )]
	public sealed class BHOUserInterface : UserControl, Interop.IBHOUserInterface
	{
		/// <summary>
		/// These index both _consoles and the console drop-down items; they agree because
		/// UpdateUserInterface adds one menu item per console in array order, HTTP log at 0 and
		/// script at 1.
		/// </summary>
		private const int HttpLogConsoleIndex = 0;
		private const int ScriptConsoleIndex = 1;

		/// <summary>
		/// The site hosting this user interface.
		/// </summary>
		private Interop.IBHOUserInterfaceSite _site;

		/// <summary>
		/// Handle to the parent window.
		/// </summary>
		private IntPtr _hwndParent;

		/// <summary>
		/// Indicates whether UI has been updated for the first time.
		/// </summary>
		private bool _firstUpdate;

		/// <summary>
		/// True when the UI is updating commands.
		/// </summary>
		private bool _updatingCommands;

		/// <summary>
		/// The service container.
		/// </summary>
		private ServiceContainer _serviceContainer;

		/// <summary>
		/// The task panel.
		/// </summary>
		private Tasks.TaskPanel _taskPanel;

		/// <summary>
		/// The enable console checkbox.
		/// </summary>
		private CheckBox _enableConsoleCheckBox;

		/// <summary>
		/// Hosts the enable console checkbox in the tool strip.
		/// </summary>
		private ToolStripControlHost _enableConsoleCheckBoxHost;

		/// <summary>
		/// The available consoles.
		/// </summary>
		private BHOConsole[] _consoles = new BHOConsole[]
			{
				new HttpTools.HttpLogConsole(),
				new ScriptTools.ScriptConsole()
			};

		/// <summary>
		/// The currently selected console.
		/// </summary>
		private BHOConsole _selectedConsole;

		/// <summary>
		/// The child forms.
		/// </summary>
		private ArrayList _childForms;

		/// <summary>
		/// The page inspector form.
		/// </summary>
		private BHOChildForm _pageInspectorForm;

		/// <summary>
		/// Gathers information about the current document.
		/// </summary>
		private DocumentInformation _docInfo;

		/// <summary>
		/// Controls created, laid out and wired to handlers in InitializeComponent.
		/// </summary>
		private ToolStrip _toolStrip;
		private ToolStripDropDownButton _toolsDropDownButton;
		private ToolStripMenuItem _aboutMenuItem;
		private ToolStripMenuItem _optionsMenuItem;
		private ToolStripSeparator _toolStripSeparator1;
		private ToolStripDropDownButton _consoleDropDownButton;
		private ToolStripDropDownButton _aspnetDropDownButton;
		private ToolStripDropDownButton _httpDropDownButton;
		private ToolStripSeparator _toolStripSeparator2;
		private ToolStripDropDownButton _scriptDropDownButton;
		private SplitContainer _splitContainer;
		private ToolStripMenuItem _onlineAboutMenuItem;
		private ToolStripMenuItem _enableHttpLoggingMenuItem;
		private ToolStripMenuItem _showHttpLogMenuItem;
		private ToolStripMenuItem _enableScriptDebuggingMenuItem;
		private ToolStripMenuItem _scriptConsoleMenuItem;
		private ToolStripMenuItem _viewStateMenuItem;
		private ToolStripMenuItem _traceMenuItem;
		private ToolStripSeparator _toolStripSeparator3;
		private ToolStripMenuItem _serverCacheMenuItem;
		private ToolStripSeparator _toolStripSeparator4;
		private ToolStripMenuItem _serverRestartMenuItem;
		private ToolStripDropDownButton _alertsDropDownButton;
		private Panel _consoleTextPanel;
		private RichTextBox _consoleTextView;
		private ListView _consoleListView;
		private ToolStripButton _updateButton;
		private BHOCaption _caption;
		private ToolStripMenuItem _updateMenuItem;
		private ToolStripSeparator _toolStripSeparator5;
		private ToolStripDropDownButton _pageDropDownButton;
		private ToolStripMenuItem _pageInspectorMenuItem;
		private ToolStripLabel _consoleLabel;
		private SplitContainer _innerSplitContainer;
		private TextBox _editableTextBox;
		private ToolStripMenuItem _captureScreenshotMenuItem;
		private ToolStripMenuItem _pageInfoMenuItem;
		private ToolStripSeparator _toolStripSeparator6;
		private ToolStripButton _consoleOptionsButton;
		private ToolStripSeparator _toolStripSeparator7;
		private ToolStripMenuItem _scriptClassBrowserMenuItem;

		/// <summary>
		/// Initializes a new instance of the <see cref="BHOUserInterface"/> class.
		/// </summary>
		public BHOUserInterface()
		{
			// The checkbox and its host are built before InitializeComponent, because the designer
			// code adds _enableConsoleCheckBoxHost to the tool strip and needs it to exist.
			_enableConsoleCheckBox = new CheckBox();
			_enableConsoleCheckBox.UseCompatibleTextRendering = false;
			_enableConsoleCheckBox.Text = "Enabled";
			_enableConsoleCheckBox.Padding = new Padding( 2, 2, 0, 0 );
			_enableConsoleCheckBox.CheckedChanged += new EventHandler(OnCommandEnableConsole);
			_enableConsoleCheckBoxHost = new ToolStripControlHost( _enableConsoleCheckBox );
			InitializeComponent();

			// Console initialization and the console menu are deferred to the first Update call,
			// when the host site is known.
			_firstUpdate = true;
			_serviceContainer = new ServiceContainer();

			// The task panel fills the right pane of the outer split container; UpdateCommands
			// refills it.
			_taskPanel = new Tasks.TaskPanel( _serviceContainer );
			_taskPanel.Dock = DockStyle.Fill;
			_splitContainer.Panel2.Controls.Add( _taskPanel );
		}

		/// <summary>
		/// Gets the site hosting this user interface.
		/// </summary>
		internal Interop.IBHOUserInterfaceSite BarSite
		{
			// Null before Initialize and after Dispose, so handlers that use it assume the host
			// has initialized this control.
			get { return _site; }
		}

		/// <summary>
		/// Gets the required creation parameters when the control handle is created.
		/// Uses the parent window supplied to <see cref="Interop.IBHOUserInterface.Initialize"/>.
		/// </summary>
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams p = base.CreateParams;
				// Creating the native window as a child of the host's window is what embeds the
				// control; Initialize therefore sets _hwndParent before it reads Handle.
				p.Parent = _hwndParent;
				return p;
			}
		}

		/// <summary>
		/// Adds a child form.
		/// </summary>
		/// <param name="childForm">The child form to add.</param>
		internal void AddChildForm( BHOChildForm childForm )
		{
			// Created lazily, so both null and an empty list mean there are no child forms.
			if ( _childForms == null )
			{
				_childForms = new ArrayList();
			}

			_childForms.Add( childForm );
		}

		/// <summary>
		/// Releases the unmanaged resources used by the control and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected override void Dispose( bool disposing )
		{
			if ( _childForms != null && _childForms.Count != 0 )
			{
				// The field is cleared before the forms are closed, so a RemoveChildForm call made
				// while one closes finds null and leaves the list being enumerated untouched.
				ArrayList childForms = _childForms;
				_childForms = null;
				foreach ( Form childForm in childForms )
				{
					childForm.Close();
				}
			}

			// The active console is deactivated before every console is disposed below.
			if ( _selectedConsole != null )
			{
				_selectedConsole.Deactivate();
				_selectedConsole = null;
			}

			foreach ( BHOConsole console in _consoles )
			{
				console.Dispose();
			}
			_consoles = null;

			// Preferences are saved on each dispose, including the one from Close.
			BHO.Preferences.Save();

			_site = null;
			base.Dispose( disposing );
		}

		private void OnCommandAbout( object sender, EventArgs e )
		{
			try
			{
				// The host's modeless UI stays off while the dialog is open, and the finally block
				// restores it even when the dialog throws; the other dialog handlers follow the
				// same pattern.
				BarSite.EnableModelessUI( Interop.FALSE );
				AboutForm form = new AboutForm();
				form.ShowDialog( this );
			}
			finally
			{
				BarSite.EnableModelessUI( Interop.TRUE );
			}
		}

		private void OnCommandAlertInfo( object sender, EventArgs e )
		{
			// The alert text is the string UpdateAlerts stored in the clicked item's Tag.
			ToolStripMenuItem item = (ToolStripMenuItem) sender;
			try
			{
				BarSite.EnableModelessUI( Interop.FALSE );
				MessageBox.Show( this,
					(string) item.Tag,
					BHOResources.Title,
					MessageBoxButtons.OK,
					MessageBoxIcon.Asterisk );
			}
			finally
			{
				BarSite.EnableModelessUI( Interop.TRUE );
			}
		}

		private void OnCommandAlertWarning( object sender, EventArgs e )
		{
			ToolStripMenuItem item = (ToolStripMenuItem) sender;
			try
			{
				BarSite.EnableModelessUI( Interop.FALSE );
				MessageBox.Show( this,
					(string) item.Tag,
					BHOResources.Title,
					MessageBoxButtons.OK,
					MessageBoxIcon.Exclamation );
			}
			finally
			{
				BarSite.EnableModelessUI( Interop.TRUE );
			}
		}

		private void OnCommandClose( object sender, EventArgs e )
		{
			BarSite.CloseUI();
		}

		private void OnCommandConfigureConsole( object sender, EventArgs e )
		{
			try
			{
				BarSite.EnableModelessUI( Interop.FALSE );
				// Opens the options at the group tied to the selected console, so a console must
				// already be selected by the first Update.
				OptionsForm optionsForm = new OptionsForm( _selectedConsole.AssociatedOptions );
				optionsForm.ShowDialog( this );
			}
			finally
			{
				BarSite.EnableModelessUI( Interop.TRUE );
			}
		}

		private void OnCommandEnableConsole( object sender, EventArgs e )
		{
			// While UpdateCommands or this handler sets Checked, CheckedChanged fires again;
			// without this guard the console would be toggled a second time.
			if ( _updatingCommands )
			{
				return;
			}

			// The console's state is toggled and then written back to the checkbox, so the
			// checkbox shows whatever Enabled now reports.
			_selectedConsole.Enabled = !_selectedConsole.Enabled;
			_updatingCommands = true;
			_enableConsoleCheckBox.Checked = _selectedConsole.Enabled;
			_updatingCommands = false;
			UpdateCommands();
		}

		private void OnCommandEnableHttpLogging( object sender, EventArgs e )
		{
			// Toggles the HTTP log console whether or not it is selected; UpdateCommands later
			// syncs this check mark again.
			BHOConsole console = _consoles[HttpLogConsoleIndex];
			bool enable = !console.Enabled;
			console.Enabled = enable;
			_enableHttpLoggingMenuItem.Checked = enable;
		}

		private void OnCommandEnableScriptDebugging( object sender, EventArgs e )
		{
			BHOConsole console = _consoles[ScriptConsoleIndex];
			bool enable = !console.Enabled;
			console.Enabled = enable;
			_enableScriptDebuggingMenuItem.Checked = enable;
		}

		private void OnCommandPageCaptureScreenshot( object sender, EventArgs e )
		{
			PageTools.PageTasks.CapturePage( this, BarSite );
		}

		private void OnCommandPageInformation( object sender, EventArgs e )
		{
			PageTools.PageTasks.ShowPageInformation( this, BarSite );
		}

		private void OnCommandPageInspector( object sender, EventArgs e )
		{
			// Keeps one inspector at a time; RemoveChildForm clears the field when that form is
			// removed, so the next click creates a new one.
			if ( _pageInspectorForm == null )
			{
				_pageInspectorForm = new PageTools.PageInspectorForm( this );
				_pageInspectorForm.Show( this );
			}
			else
			{
				_pageInspectorForm.BringToFront();
			}
		}

		private void OnCommandOnlineAbout( object sender, EventArgs e )
		{
			Process.Start( BHO.ProjectUrl );
		}

		private void OnCommandOptions( object sender, EventArgs e )
		{
			try
			{
				BarSite.EnableModelessUI( Interop.FALSE );
				OptionsForm optionsForm = new OptionsForm( OptionsGroup.None );
				optionsForm.ShowDialog( this );
			}
			finally
			{
				BarSite.EnableModelessUI( Interop.TRUE );
			}
		}

		private void OnCommandScriptClassBrowser( object sender, EventArgs e )
		{
			object objectModel = null;

			Interop.IBHODocument document;
			// Does nothing when the host has no document or no scriptable object comes back; only
			// a null objectModel is tested, not the second hr.
			int hr = BarSite.GetDocument( out document );
			if ( hr == Interop.S_OK )
			{
				hr = document.GetScriptableObject( out objectModel );
			}

			if ( objectModel != null )
			{
				try
				{
					BarSite.EnableModelessUI( Interop.FALSE );
					ScriptTools.ScriptTasks.ShowClassBrowser( this, objectModel );
				}
				finally
				{
					BarSite.EnableModelessUI( Interop.TRUE );
				}
			}
		}

		private void OnCommandSelectConsole( object sender, EventArgs e )
		{
			UpdateConsole( (ToolStripMenuItem) sender );
		}

		private void OnCommandServerCache( object sender, EventArgs e )
		{
			try
			{
				BarSite.EnableModelessUI( Interop.FALSE );
				ServerTools.ServerTasks.ShowCache( this, _docInfo );
			}
			finally
			{
				BarSite.EnableModelessUI( Interop.TRUE );
			}
		}

		private void OnCommandServerRestart( object sender, EventArgs e )
		{
			try
			{
				BarSite.EnableModelessUI( Interop.FALSE );
				ServerTools.ServerTasks.RestartApplication( this, _docInfo );
			}
			finally
			{
				BarSite.EnableModelessUI( Interop.TRUE );
			}
		}

		private void OnCommandShowHttpLogs( object sender, EventArgs e )
		{
			// Selects the console through its drop-down item, which relies on that drop-down
			// holding only console items in _consoles order.
			UpdateConsole( (ToolStripMenuItem) _consoleDropDownButton.DropDownItems[HttpLogConsoleIndex] );
		}

		private void OnCommandShowScriptConsole( object sender, EventArgs e )
		{
			UpdateConsole( (ToolStripMenuItem) _consoleDropDownButton.DropDownItems[ScriptConsoleIndex] );
		}

		private void OnCommandShowTrace( object sender, EventArgs e )
		{
			try
			{
				BarSite.EnableModelessUI( Interop.FALSE );
				ServerTools.ServerTasks.ShowTrace( this, _docInfo );
			}
			finally
			{
				BarSite.EnableModelessUI( Interop.TRUE );
			}
		}

		private void OnCommandShowUpdates( object sender, EventArgs e )
		{
			try
			{
				BarSite.EnableModelessUI( Interop.FALSE );
				// The update check date is flagged for saving before the user answers, so it is
				// recorded for either answer.
				BHO.Preferences.SaveUpdateCheckDate = true;

				string message =
					"There is a new version of the Web Development Helper available.\r\n"
					+ "Whats New?\r\n"
					+ BHO.Preferences.UpdateInformation
					+ "\r\nDo you want to view additional information and download the new version?";
				DialogResult result = MessageBox.Show( this, message, BHOResources.Title, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk );
				if ( result == DialogResult.Yes )
				{
					Process.Start( BHO.ProjectUrl );
				}
			}
			finally
			{
				BarSite.EnableModelessUI( Interop.TRUE );
			}
		}

		private void OnCommandShowViewState( object sender, EventArgs e )
		{
			try
			{
				BarSite.EnableModelessUI( Interop.FALSE );
				ServerTools.ServerTasks.ShowState( this, _docInfo );
			}
			finally
			{
				BarSite.EnableModelessUI( Interop.TRUE );
			}
		}

		/// <summary>
		/// Handles the GotFocus event.
		/// </summary>
		/// <param name="e">Contains the details about the event.</param>
		protected override void OnGotFocus( EventArgs e )
		{
			if ( _site != null )
			{
				_site.UpdateFocusUI( Interop.TRUE );
			}
		}

		private void OnListViewDoubleClick( object sender, EventArgs e )
		{
			// Details need a console that supports them and a selected row; the tasks are then
			// refreshed to match.
			if ( _selectedConsole.SupportsDetails && _consoleListView.SelectedIndices.Count != 0 )
			{
				_selectedConsole.ShowDetails();
				UpdateCommands();
			}
		}

		private void OnListViewSelectedIndexChanged( object sender, EventArgs e )
		{
			// Refreshes tasks only when the event comes from the view the current console uses.
			if ( _selectedConsole != null && _selectedConsole.Mode == BHOConsoleMode.List )
			{
				UpdateCommands();
			}
		}

		private void OnTextViewSelectionChanged( object sender, EventArgs e )
		{
			if ( _selectedConsole != null && _selectedConsole.Mode == BHOConsoleMode.Text )
			{
				UpdateCommands();
			}
		}

		/// <summary>
		/// Handles the LostFocus event.
		/// </summary>
		/// <param name="e">Contains the details about the event.</param>
		protected override void OnLostFocus( EventArgs e )
		{
			if ( _site != null )
			{
				_site.UpdateFocusUI( Interop.FALSE );
			}
		}

		/// <summary>
		/// Removes a child form.
		/// </summary>
		/// <param name="childForm">The child form to remove.</param>
		internal void RemoveChildForm( BHOChildForm childForm )
		{
			if ( _childForms != null )
			{
				_childForms.Remove( childForm );
			}

			if ( childForm == _pageInspectorForm )
			{
				_pageInspectorForm = null;
			}
		}

		/// <summary>
		/// The alert menu is rebuilt from scratch. The checks run in order: no document, then no
		/// ASP.NET information, then debug and trace only when DetectDebugTrace is on. Example:
		/// with information present, the preference on, and both debug and trace enabled, two
		/// warning items are added and alertType ends at 2.
		/// </summary>
		private void UpdateAlerts()
		{
			_alertsDropDownButton.DropDownItems.Clear();
			int alertType = 0;

			if ( _docInfo == null )
			{
				ToolStripMenuItem item = new ToolStripMenuItem( "Load a Web page to start using this tool.", BHOResources.InfoAlert );
				_alertsDropDownButton.DropDownItems.Add( item );
				alertType = 1;
			}
			else if ( !_docInfo.HasInformation )
			{
				ToolStripMenuItem item = new ToolStripMenuItem( "No ASP.NET development information available.", BHOResources.InfoAlert );
				item.Tag = "ASP.NET Development Information is provided by registering the\r\n"
					+ "associated server module. It is available for http://localhost requests only.\r\n"
					+ "See the Readme for instructions.";
				item.Click += new EventHandler( OnCommandAlertInfo );
				_alertsDropDownButton.DropDownItems.Add( item );
				alertType = 1;
			}
			else if ( BHO.Preferences.DetectDebugTrace )
			{
				if ( _docInfo.DebugEnabled )
				{
					ToolStripMenuItem item = new ToolStripMenuItem( "Debugging is turned on.", BHOResources.WarningAlert );
					item.Tag = "Make sure you turn off debugging by setting debug to \"false\"\r\n"
						+ "in the page directive or in configuration before deploying your application.";
					item.Click += new EventHandler( OnCommandAlertWarning );
					_alertsDropDownButton.DropDownItems.Add( item );
					alertType = 2;
				}

				if ( _docInfo.TraceEnabled )
				{
					ToolStripMenuItem item = new ToolStripMenuItem( "Trace is turned on.", BHOResources.WarningAlert );
					item.Tag = "Make sure you turn off trace by setting trace to \"false\"\r\n"
						+ "in the page directive or in configuration before deploying your application.";
					item.Click += new EventHandler( OnCommandAlertWarning );
					_alertsDropDownButton.DropDownItems.Add( item );
					alertType = 2;
				}
			}

			// With no alert items the button is hidden; otherwise its image shows the level
			// reached.
			switch ( alertType )
			{
				case 0:
					_alertsDropDownButton.Visible = false;
					break;
				case 1:
					_alertsDropDownButton.Visible = true;
					_alertsDropDownButton.Image = BHOResources.InfoAlert;
					break;
				case 2:
					_alertsDropDownButton.Visible = true;
					_alertsDropDownButton.Image = BHOResources.WarningAlert;
					break;
				case 3:
					_alertsDropDownButton.Visible = true;
					_alertsDropDownButton.Image = BHOResources.ErrorAlert;
					break;
			}
		}

		/// <summary>
		/// This overload leaves alerts untouched; only UpdateUserInterface asks for them to be
		/// rebuilt.
		/// </summary>
		internal void UpdateCommands()
		{
			UpdateCommands( false );
		}

		private void UpdateCommands( bool updateAlerts )
		{
			// Held for the whole method so that setting _enableConsoleCheckBox.Checked below does
			// not re-enter OnCommandEnableConsole.
			_updatingCommands = true;
			// Task lists are added in a fixed order: the view-specific console actions, the
			// console's own tasks if any, then the general actions.
			Tasks.TaskListCollection taskLists = new Tasks.TaskListCollection();
			if ( _selectedConsole.Mode == BHOConsoleMode.List )
			{
				taskLists.Add( new ListConsoleTaskList( this, _selectedConsole ) );
			}
			else
			{
				taskLists.Add( new TextConsoleTaskList( this, _selectedConsole ) );
			}
			Tasks.TaskList consoleTaskList = _selectedConsole.Tasks;
			if ( consoleTaskList != null )
			{
				taskLists.Add( consoleTaskList );
			}
			taskLists.Add( new BHOTaskList( this ) );
			try
			{
				// Layout is suspended while the panel is refilled and resumed in finally even if
				// UpdateTasks throws.
				_taskPanel.SuspendLayout();
				_taskPanel.UpdateTasks( taskLists );
			}
			finally
			{
				_taskPanel.ResumeLayout( true );
			}

			if ( _docInfo != null )
			{
				// Without document information every ASP.NET command is disabled. With it, view
				// state needs non-empty StateData and trace needs trace enabled.
				_serverCacheMenuItem.Enabled = _docInfo.HasUriInformation;
				_serverRestartMenuItem.Enabled = _docInfo.HasUriInformation;
				_viewStateMenuItem.Enabled = ( _docInfo.StateData.Length != 0 );
				_traceMenuItem.Enabled = _docInfo.TraceEnabled;
			}
			else
			{
				_serverCacheMenuItem.Enabled = false;
				_serverRestartMenuItem.Enabled = false;
				_viewStateMenuItem.Enabled = false;
				_traceMenuItem.Enabled = false;
			}

			_enableHttpLoggingMenuItem.Checked = _consoles[HttpLogConsoleIndex].Enabled;
			_enableScriptDebuggingMenuItem.Checked = _consoles[ScriptConsoleIndex].Enabled;
			// The update button and menu item appear only when the preferences hold update
			// information.
			_updateButton.Visible = ( BHO.Preferences.UpdateInformation != null );
			_updateMenuItem.Visible = ( BHO.Preferences.UpdateInformation != null );
			// For consoles without enable support the checkbox host is hidden, and its Checked and
			// Text are left as they were.
			_enableConsoleCheckBoxHost.Visible = _selectedConsole.SupportsEnable;
			if ( _selectedConsole.SupportsEnable )
			{
				_enableConsoleCheckBox.Checked = _selectedConsole.Enabled;
				_enableConsoleCheckBox.Text = _selectedConsole.EnabledText;
			}

			if ( updateAlerts )
			{
				UpdateAlerts();
			}

			_updatingCommands = false;
		}

		private void UpdateConsole( ToolStripMenuItem selectedMenuItem )
		{
			// Picking the console that is already checked is a no-op, so it is not deactivated and
			// reactivated.
			if ( selectedMenuItem.Checked )
			{
				return;
			}

			// On the first call there is no previous console, so nothing is deactivated or
			// unchecked. The loop casts every drop-down item, which holds because the drop-down
			// contains only console items.
			if ( _selectedConsole != null )
			{
				_selectedConsole.Deactivate();
				foreach ( ToolStripMenuItem menuItem in _consoleDropDownButton.DropDownItems )
				{
					if ( menuItem != selectedMenuItem )
					{
						menuItem.Checked = false;
					}
				}
			}

			// The Tag holds the console that UpdateUserInterface attached to this item.
			_selectedConsole = (BHOConsole) selectedMenuItem.Tag;
			try
			{
				selectedMenuItem.Checked = true;
				_consoleDropDownButton.Image = selectedMenuItem.Image;
				_consoleDropDownButton.Text = selectedMenuItem.Text;

				TextBox editableTextBox = null;
				// The editable text box is passed only to consoles that support editing; for the
				// others its pane is collapsed below.
				if ( _selectedConsole.SupportsEditing )
				{
					editableTextBox = _editableTextBox;
				}

				if ( _selectedConsole.Mode == BHOConsoleMode.List )
				{
					// BeginUpdate is called only for list consoles, and the finally block tests
					// the same console's Mode so that EndUpdate is paired with it.
					_consoleListView.BeginUpdate();
					_consoleListView.Visible = true;
					_consoleTextPanel.Visible = false;
					_selectedConsole.Activate( _consoleListView, editableTextBox );
				}
				else
				{
					_consoleListView.Visible = false;
					_consoleTextPanel.Visible = true;
					_selectedConsole.Activate( _consoleTextView, editableTextBox );
				}
				_innerSplitContainer.Panel2Collapsed = !_selectedConsole.SupportsEditing;

			}
			finally
			{
				if ( _selectedConsole.Mode == BHOConsoleMode.List )
				{
					_consoleListView.EndUpdate();
				}
			}

			UpdateCommands();
		}

		private void UpdateUserInterface( bool documentAvailable )
		{
			// The first call initializes each console with this control, adds one menu item per
			// console and selects the first one, the HTTP log.
			if ( _firstUpdate )
			{
				_firstUpdate = false;

				ToolStripMenuItem firstMenuItem = null;

				foreach ( BHOConsole console in _consoles )
				{
					console.Initialize( this );

					ToolStripMenuItem menuItem = new ToolStripMenuItem();
					menuItem.Text = console.Text;
					menuItem.Image = console.Image;
					menuItem.Tag = console;
					menuItem.Click += new EventHandler( OnCommandSelectConsole );
					_consoleDropDownButton.DropDownItems.Add( menuItem );

					if ( firstMenuItem == null )
					{
						firstMenuItem = menuItem;
					}
				}

				UpdateConsole( firstMenuItem );
			}

			// Document information is discarded on each update and rebuilt only when the host
			// reports a document. Null drives the "Load a Web page" alert and disables the ASP.NET
			// commands.
			_docInfo = null;
			if ( documentAvailable )
			{
				_docInfo = new DocumentInformation( BarSite, BHO.Preferences.HideTrace );
			}
			// Alerts are rebuilt here, and after that every registered child form receives the
			// same document flag.
			UpdateCommands( true );

			if ( _childForms != null && _childForms.Count != 0 )
			{
				foreach ( BHOChildForm childForm in _childForms )
				{
					childForm.UpdateUserInterface( documentAvailable );
				}
			}
		}

		/// <summary>
		/// Manipulates the display when the display changes or other developments occur.
		/// </summary>
		/// <param name="m">The message to process.</param>
		protected override void WndProc( ref Message m )
		{
			// Base processing runs first. A parent notification from a child control is then
			// reported to the host as focus, which covers clicks inside child controls.
			base.WndProc( ref m );

			// WM_PARENTNOTIFY
			if ( m.Msg == 0x0210 && _site != null )
			{
				_site.UpdateFocusUI( Interop.TRUE );
			}
		}

		int Interop.IBHOUserInterface.Initialize( Interop.IBHOUserInterfaceSite pSite, IntPtr hwndParent, out IntPtr hwnd )
		{
			// Stays zero on failure, and the host then gets E_FAIL.
			hwnd = IntPtr.Zero;

			// The site and parent must be stored before Handle is read, since handle creation
			// reads _hwndParent through CreateParams.
			_site = pSite;
			_hwndParent = hwndParent;

			// Creating the handle might throw
			try
			{
				// Any exception from visual-style setup or handle creation is swallowed; success
				// is judged only by a non-zero handle.
				Application.EnableVisualStyles();

				hwnd = this.Handle;

			}
			catch ( Exception )
			{
			}

			if ( hwnd == IntPtr.Zero )
			{
				return Interop.E_FAIL;
			}
			else
			{
				return Interop.S_OK;
			}
		}

		int Interop.IBHOUserInterface.Close()
		{
			// Runs Dispose(true) above: child forms are closed, consoles disposed, preferences
			// saved and the site cleared.
			base.Dispose();

			return Interop.S_OK;
		}

		int Interop.IBHOUserInterface.Update( int fDocumentAvailable )
		{
			// Any non-zero value counts as a document being available.
			UpdateUserInterface( fDocumentAvailable != 0 );

			return Interop.S_OK;
		}

		#region InitializeComponent
		/// <summary>
		/// Layout: caption at the top and tool strip below it. The outer split holds the console
		/// views on the left (list view and text panel stacked, one visible at a time) and the task
		/// panel added by the constructor on the right. An inner split holds the editable text box.
		/// </summary>
		private void InitializeComponent()
		{
			this._toolStrip = new System.Windows.Forms.ToolStrip();
			this._toolsDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
			this._optionsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._updateMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this._onlineAboutMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._aboutMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this._pageDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
			this._pageInfoMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._pageInspectorMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
			this._captureScreenshotMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._scriptDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
			this._enableScriptDebuggingMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._scriptConsoleMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._httpDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
			this._enableHttpLoggingMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._showHttpLogMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._aspnetDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
			this._viewStateMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._traceMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this._serverCacheMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this._serverRestartMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this._consoleLabel = new System.Windows.Forms.ToolStripLabel();
			this._consoleDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
			this._consoleOptionsButton = new System.Windows.Forms.ToolStripButton();
			this._updateButton = new System.Windows.Forms.ToolStripButton();
			this._alertsDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
			this._splitContainer = new System.Windows.Forms.SplitContainer();
			this._innerSplitContainer = new System.Windows.Forms.SplitContainer();
			this._consoleListView = new System.Windows.Forms.ListView();
			this._consoleTextPanel = new System.Windows.Forms.Panel();
			this._consoleTextView = new System.Windows.Forms.RichTextBox();
			this._editableTextBox = new System.Windows.Forms.TextBox();
			this._caption = new BHOCaption();
			this._toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
			this._scriptClassBrowserMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._toolStrip.SuspendLayout();
			this._splitContainer.Panel1.SuspendLayout();
			this._splitContainer.SuspendLayout();
			this._innerSplitContainer.Panel1.SuspendLayout();
			this._innerSplitContainer.Panel2.SuspendLayout();
			this._innerSplitContainer.SuspendLayout();
			this._consoleTextPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// _toolStrip
			// 
			this._toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this._toolStrip.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
            this._toolsDropDownButton,
            this._toolStripSeparator1,
            this._pageDropDownButton,
            this._scriptDropDownButton,
            this._httpDropDownButton,
            this._aspnetDropDownButton,
            this._toolStripSeparator5,
            this._consoleLabel,
            this._consoleDropDownButton,
            this._enableConsoleCheckBoxHost,
            this._consoleOptionsButton,
            this._updateButton,
            this._alertsDropDownButton} );
			this._toolStrip.Location = new System.Drawing.Point( 1, 18 );
			this._toolStrip.Name = "_toolStrip";
			this._toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this._toolStrip.Size = new System.Drawing.Size( 790, 25 );
			this._toolStrip.TabIndex = 0;
			// 
			// _toolsDropDownButton
			// 
			this._toolsDropDownButton.DropDownItems.AddRange( new System.Windows.Forms.ToolStripItem[] {
            this._optionsMenuItem,
            this._updateMenuItem,
            this._toolStripSeparator2,
            this._onlineAboutMenuItem,
            this._aboutMenuItem} );
			this._toolsDropDownButton.Image = global::solroVo.WebDevHelper.UserInterface.BHOResources.BHOSmall;
			this._toolsDropDownButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this._toolsDropDownButton.Name = "_toolsDropDownButton";
			this._toolsDropDownButton.Size = new System.Drawing.Size( 65, 22 );
			this._toolsDropDownButton.Text = "Tools";
			// 
			// _optionsMenuItem
			// 
			this._optionsMenuItem.Image = global::solroVo.WebDevHelper.UserInterface.BHOResources.Options;
			this._optionsMenuItem.Name = "_optionsMenuItem";
			this._optionsMenuItem.Size = new System.Drawing.Size( 259, 22 );
			this._optionsMenuItem.Text = "Options...";
			this._optionsMenuItem.Click += new System.EventHandler( this.OnCommandOptions );
			// 
			// _updateMenuItem
			// 
			this._updateMenuItem.Image = global::solroVo.WebDevHelper.UserInterface.BHOResources.Update;
			this._updateMenuItem.Name = "_updateMenuItem";
			this._updateMenuItem.Size = new System.Drawing.Size( 259, 22 );
			this._updateMenuItem.Text = "Updates Available...";
			this._updateMenuItem.Click += new System.EventHandler( this.OnCommandShowUpdates );
			// 
			// _toolStripSeparator2
			// 
			this._toolStripSeparator2.Name = "_toolStripSeparator2";
			this._toolStripSeparator2.Size = new System.Drawing.Size( 256, 6 );
			// 
			// _onlineAboutMenuItem
			// 
			this._onlineAboutMenuItem.Name = "_onlineAboutMenuItem";
			this._onlineAboutMenuItem.Size = new System.Drawing.Size( 259, 22 );
			this._onlineAboutMenuItem.Text = "Web Development Helper Web Site";
			this._onlineAboutMenuItem.Click += new System.EventHandler( this.OnCommandOnlineAbout );
			// 
			// _aboutMenuItem
			// 
			this._aboutMenuItem.Image = global::solroVo.WebDevHelper.UserInterface.BHOResources.Help;
			this._aboutMenuItem.Name = "_aboutMenuItem";
			this._aboutMenuItem.Size = new System.Drawing.Size( 259, 22 );
			this._aboutMenuItem.Text = "About Web Development Helper...";
			this._aboutMenuItem.Click += new System.EventHandler( this.OnCommandAbout );
			// 
			// _toolStripSeparator1
			// 
			this._toolStripSeparator1.Name = "_toolStripSeparator1";
			this._toolStripSeparator1.Size = new System.Drawing.Size( 6, 25 );
			// 
			// _pageDropDownButton
			// 
			this._pageDropDownButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this._pageDropDownButton.DropDownItems.AddRange( new System.Windows.Forms.ToolStripItem[] {
            this._pageInfoMenuItem,
            this._pageInspectorMenuItem,
            this._toolStripSeparator6,
            this._captureScreenshotMenuItem} );
			this._pageDropDownButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this._pageDropDownButton.Name = "_pageDropDownButton";
			this._pageDropDownButton.Size = new System.Drawing.Size( 46, 22 );
			this._pageDropDownButton.Text = "Page";
			// 
			// _pageInfoMenuItem
			// 
			this._pageInfoMenuItem.Image = global::solroVo.WebDevHelper.UserInterface.BHOResources.InfoAlert;
			this._pageInfoMenuItem.Name = "_pageInfoMenuItem";
			this._pageInfoMenuItem.Size = new System.Drawing.Size( 186, 22 );
			this._pageInfoMenuItem.Text = "Page Information...";
			this._pageInfoMenuItem.Click += new System.EventHandler( this.OnCommandPageInformation );
			// 
			// _pageInspectorMenuItem
			// 
			this._pageInspectorMenuItem.Image = global::solroVo.WebDevHelper.UserInterface.BHOResources.ViewPage;
			this._pageInspectorMenuItem.Name = "_pageInspectorMenuItem";
			this._pageInspectorMenuItem.Size = new System.Drawing.Size( 186, 22 );
			this._pageInspectorMenuItem.Text = "DOM Inspector...";
			this._pageInspectorMenuItem.Click += new System.EventHandler( this.OnCommandPageInspector );
			// 
			// _toolStripSeparator6
			// 
			this._toolStripSeparator6.Name = "_toolStripSeparator6";
			this._toolStripSeparator6.Size = new System.Drawing.Size( 183, 6 );
			// 
			// _captureScreenshotMenuItem
			// 
			this._captureScreenshotMenuItem.Name = "_captureScreenshotMenuItem";
			this._captureScreenshotMenuItem.Size = new System.Drawing.Size( 186, 22 );
			this._captureScreenshotMenuItem.Text = "Capture Screenshot...";
			this._captureScreenshotMenuItem.Click += new System.EventHandler( this.OnCommandPageCaptureScreenshot );
			// 
			// _scriptDropDownButton
			// 
			this._scriptDropDownButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this._scriptDropDownButton.DropDownItems.AddRange( new System.Windows.Forms.ToolStripItem[] {
            this._enableScriptDebuggingMenuItem,
            this._scriptConsoleMenuItem,
            this._toolStripSeparator7,
            this._scriptClassBrowserMenuItem} );
			this._scriptDropDownButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this._scriptDropDownButton.Name = "_scriptDropDownButton";
			this._scriptDropDownButton.Size = new System.Drawing.Size( 50, 22 );
			this._scriptDropDownButton.Text = "Script";
			// 
			// _enableScriptDebuggingMenuItem
			// 
			this._enableScriptDebuggingMenuItem.Name = "_enableScriptDebuggingMenuItem";
			this._enableScriptDebuggingMenuItem.Size = new System.Drawing.Size( 204, 22 );
			this._enableScriptDebuggingMenuItem.Text = "Enable Script Debugging";
			this._enableScriptDebuggingMenuItem.Click += new System.EventHandler( this.OnCommandEnableScriptDebugging );
			// 
			// _scriptConsoleMenuItem
			// 
			this._scriptConsoleMenuItem.Image = global::solroVo.WebDevHelper.UserInterface.BHOResources.ScriptConsole;
			this._scriptConsoleMenuItem.Name = "_scriptConsoleMenuItem";
			this._scriptConsoleMenuItem.Size = new System.Drawing.Size( 204, 22 );
			this._scriptConsoleMenuItem.Text = "Show Script Console";
			this._scriptConsoleMenuItem.Click += new System.EventHandler( this.OnCommandShowScriptConsole );
			// 
			// _httpDropDownButton
			// 
			this._httpDropDownButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this._httpDropDownButton.DropDownItems.AddRange( new System.Windows.Forms.ToolStripItem[] {
            this._enableHttpLoggingMenuItem,
            this._showHttpLogMenuItem} );
			this._httpDropDownButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this._httpDropDownButton.Name = "_httpDropDownButton";
			this._httpDropDownButton.Size = new System.Drawing.Size( 50, 22 );
			this._httpDropDownButton.Text = "HTTP";
			// 
			// _enableHttpLoggingMenuItem
			// 
			this._enableHttpLoggingMenuItem.Name = "_enableHttpLoggingMenuItem";
			this._enableHttpLoggingMenuItem.Size = new System.Drawing.Size( 189, 22 );
			this._enableHttpLoggingMenuItem.Text = "Enable HTTP Logging";
			this._enableHttpLoggingMenuItem.Click += new System.EventHandler( this.OnCommandEnableHttpLogging );
			// 
			// _showHttpLogMenuItem
			// 
			this._showHttpLogMenuItem.Image = global::solroVo.WebDevHelper.UserInterface.BHOResources.HttpLog;
			this._showHttpLogMenuItem.Name = "_showHttpLogMenuItem";
			this._showHttpLogMenuItem.Size = new System.Drawing.Size( 189, 22 );
			this._showHttpLogMenuItem.Text = "Show HTTP Logs";
			this._showHttpLogMenuItem.Click += new System.EventHandler( this.OnCommandShowHttpLogs );
			// 
			// _aspnetDropDownButton
			// 
			this._aspnetDropDownButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this._aspnetDropDownButton.DropDownItems.AddRange( new System.Windows.Forms.ToolStripItem[] {
            this._viewStateMenuItem,
            this._traceMenuItem,
            this._toolStripSeparator3,
            this._serverCacheMenuItem,
            this._toolStripSeparator4,
            this._serverRestartMenuItem} );
			this._aspnetDropDownButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this._aspnetDropDownButton.Name = "_aspnetDropDownButton";
			this._aspnetDropDownButton.Size = new System.Drawing.Size( 66, 22 );
			this._aspnetDropDownButton.Text = "ASP.NET";
			// 
			// _viewStateMenuItem
			// 
			this._viewStateMenuItem.Name = "_viewStateMenuItem";
			this._viewStateMenuItem.Size = new System.Drawing.Size( 213, 22 );
			this._viewStateMenuItem.Text = "Show View State...";
			this._viewStateMenuItem.Click += new System.EventHandler( this.OnCommandShowViewState );
			// 
			// _traceMenuItem
			// 
			this._traceMenuItem.Name = "_traceMenuItem";
			this._traceMenuItem.Size = new System.Drawing.Size( 213, 22 );
			this._traceMenuItem.Text = "Show Trace Information...";
			this._traceMenuItem.Click += new System.EventHandler( this.OnCommandShowTrace );
			// 
			// _toolStripSeparator3
			// 
			this._toolStripSeparator3.Name = "_toolStripSeparator3";
			this._toolStripSeparator3.Size = new System.Drawing.Size( 210, 6 );
			// 
			// _serverCacheMenuItem
			// 
			this._serverCacheMenuItem.Name = "_serverCacheMenuItem";
			this._serverCacheMenuItem.Size = new System.Drawing.Size( 213, 22 );
			this._serverCacheMenuItem.Text = "View and Manage Cache...";
			this._serverCacheMenuItem.Click += new System.EventHandler( this.OnCommandServerCache );
			// 
			// _toolStripSeparator4
			// 
			this._toolStripSeparator4.Name = "_toolStripSeparator4";
			this._toolStripSeparator4.Size = new System.Drawing.Size( 210, 6 );
			// 
			// _serverRestartMenuItem
			// 
			this._serverRestartMenuItem.Name = "_serverRestartMenuItem";
			this._serverRestartMenuItem.Size = new System.Drawing.Size( 213, 22 );
			this._serverRestartMenuItem.Text = "Restart Application";
			this._serverRestartMenuItem.Click += new System.EventHandler( this.OnCommandServerRestart );
			// 
			// _toolStripSeparator5
			// 
			this._toolStripSeparator5.Name = "_toolStripSeparator5";
			this._toolStripSeparator5.Size = new System.Drawing.Size( 6, 25 );
			// 
			// _consoleLabel
			// 
			this._consoleLabel.Name = "_consoleLabel";
			this._consoleLabel.Size = new System.Drawing.Size( 53, 22 );
			this._consoleLabel.Text = "Console:";
			// 
			// _consoleDropDownButton
			// 
			this._consoleDropDownButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this._consoleDropDownButton.Name = "_consoleDropDownButton";
			this._consoleDropDownButton.Size = new System.Drawing.Size( 71, 22 );
			this._consoleDropDownButton.Text = "(Console)";
			this._consoleDropDownButton.ToolTipText = "Select a Console";
			// 
			// _consoleOptionsButton
			// 
			this._consoleOptionsButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this._consoleOptionsButton.Image = global::solroVo.WebDevHelper.UserInterface.BHOResources.Options;
			this._consoleOptionsButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this._consoleOptionsButton.Name = "_consoleOptionsButton";
			this._consoleOptionsButton.Size = new System.Drawing.Size( 23, 22 );
			this._consoleOptionsButton.Text = "Console Options";
			this._consoleOptionsButton.Click += new System.EventHandler( this.OnCommandConfigureConsole );
			// 
			// _updateButton
			// 
			this._updateButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this._updateButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this._updateButton.Image = global::solroVo.WebDevHelper.UserInterface.BHOResources.Update;
			this._updateButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this._updateButton.Name = "_updateButton";
			this._updateButton.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
			this._updateButton.Size = new System.Drawing.Size( 23, 22 );
			this._updateButton.Text = "Updates Available";
			this._updateButton.Click += new System.EventHandler( this.OnCommandShowUpdates );
			// 
			// _alertsDropDownButton
			// 
			this._alertsDropDownButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this._alertsDropDownButton.Image = global::solroVo.WebDevHelper.UserInterface.BHOResources.Magic;
			this._alertsDropDownButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this._alertsDropDownButton.Name = "_alertsDropDownButton";
			this._alertsDropDownButton.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
			this._alertsDropDownButton.Size = new System.Drawing.Size( 66, 22 );
			this._alertsDropDownButton.Text = "Alerts";
			// 
			// _splitContainer
			// 
			this._splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this._splitContainer.Location = new System.Drawing.Point( 1, 43 );
			this._splitContainer.Name = "_splitContainer";
			// 
			// _splitContainer.Panel1
			// 
			this._splitContainer.Panel1.Controls.Add( this._innerSplitContainer );
			// 
			// _splitContainer.Panel2
			// 
			this._splitContainer.Panel2.BackColor = System.Drawing.SystemColors.ControlDark;
			this._splitContainer.Panel2.Padding = new System.Windows.Forms.Padding( 1 );
			this._splitContainer.Panel2MinSize = 100;
			this._splitContainer.Size = new System.Drawing.Size( 790, 129 );
			this._splitContainer.SplitterDistance = 651;
			this._splitContainer.SplitterWidth = 3;
			this._splitContainer.TabIndex = 1;
			this._splitContainer.Text = "splitContainer1";
			// 
			// _innerSplitContainer
			// 
			this._innerSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this._innerSplitContainer.Location = new System.Drawing.Point( 0, 0 );
			this._innerSplitContainer.Name = "_innerSplitContainer";
			// 
			// _innerSplitContainer.Panel1
			// 
			this._innerSplitContainer.Panel1.Controls.Add( this._consoleListView );
			this._innerSplitContainer.Panel1.Controls.Add( this._consoleTextPanel );
			// 
			// _innerSplitContainer.Panel2
			// 
			this._innerSplitContainer.Panel2.Controls.Add( this._editableTextBox );
			this._innerSplitContainer.Size = new System.Drawing.Size( 651, 129 );
			this._innerSplitContainer.SplitterDistance = 404;
			this._innerSplitContainer.SplitterWidth = 3;
			this._innerSplitContainer.TabIndex = 2;
			this._innerSplitContainer.Text = "splitContainer1";
			// 
			// _consoleListView
			// 
			this._consoleListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this._consoleListView.FullRowSelect = true;
			this._consoleListView.HideSelection = false;
			this._consoleListView.LabelWrap = false;
			this._consoleListView.Location = new System.Drawing.Point( 0, 0 );
			this._consoleListView.MultiSelect = false;
			this._consoleListView.Name = "_consoleListView";
			this._consoleListView.ShowGroups = false;
			this._consoleListView.ShowItemToolTips = true;
			this._consoleListView.Size = new System.Drawing.Size( 404, 129 );
			this._consoleListView.TabIndex = 1;
			this._consoleListView.UseCompatibleStateImageBehavior = false;
			this._consoleListView.View = System.Windows.Forms.View.Details;
			this._consoleListView.Visible = false;
			this._consoleListView.DoubleClick += new System.EventHandler( this.OnListViewDoubleClick );
			this._consoleListView.SelectedIndexChanged += new System.EventHandler( this.OnListViewSelectedIndexChanged );
			// 
			// _consoleTextPanel
			// 
			this._consoleTextPanel.BackColor = System.Drawing.SystemColors.Highlight;
			this._consoleTextPanel.Controls.Add( this._consoleTextView );
			this._consoleTextPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this._consoleTextPanel.Location = new System.Drawing.Point( 0, 0 );
			this._consoleTextPanel.Name = "_consoleTextPanel";
			this._consoleTextPanel.Padding = new System.Windows.Forms.Padding( 1 );
			this._consoleTextPanel.Size = new System.Drawing.Size( 404, 129 );
			this._consoleTextPanel.TabIndex = 0;
			this._consoleTextPanel.Visible = false;
			// 
			// _consoleTextView
			// 
			this._consoleTextView.BackColor = System.Drawing.SystemColors.Window;
			this._consoleTextView.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this._consoleTextView.DetectUrls = false;
			this._consoleTextView.Dock = System.Windows.Forms.DockStyle.Fill;
			this._consoleTextView.Font = new System.Drawing.Font( "Lucida Console", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte) ( 0 ) ) );
			this._consoleTextView.HideSelection = false;
			this._consoleTextView.Location = new System.Drawing.Point( 1, 1 );
			this._consoleTextView.Name = "_consoleTextView";
			this._consoleTextView.ReadOnly = true;
			this._consoleTextView.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.ForcedVertical;
			this._consoleTextView.ShowSelectionMargin = true;
			this._consoleTextView.Size = new System.Drawing.Size( 402, 127 );
			this._consoleTextView.TabIndex = 0;
			this._consoleTextView.Text = "";
			this._consoleTextView.WordWrap = false;
			this._consoleTextView.SelectionChanged += new System.EventHandler( this.OnTextViewSelectionChanged );
			// 
			// _editableTextBox
			// 
			this._editableTextBox.AcceptsReturn = true;
			this._editableTextBox.AcceptsTab = true;
			this._editableTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this._editableTextBox.Font = new System.Drawing.Font( "Lucida Console", 8.25F );
			this._editableTextBox.HideSelection = false;
			this._editableTextBox.Location = new System.Drawing.Point( 0, 0 );
			this._editableTextBox.Multiline = true;
			this._editableTextBox.Name = "_editableTextBox";
			this._editableTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this._editableTextBox.Size = new System.Drawing.Size( 244, 129 );
			this._editableTextBox.TabIndex = 0;
			// 
			// _caption
			// 
			this._caption.Dock = System.Windows.Forms.DockStyle.Top;
			this._caption.Location = new System.Drawing.Point( 1, 0 );
			this._caption.Name = "_caption";
			this._caption.Size = new System.Drawing.Size( 790, 18 );
			this._caption.TabIndex = 2;
			this._caption.Text = "Sam\'s Web Development Helper";
			this._caption.Close += new System.EventHandler( this.OnCommandClose );
			// 
			// _toolStripSeparator7
			// 
			this._toolStripSeparator7.Name = "_toolStripSeparator7";
			this._toolStripSeparator7.Size = new System.Drawing.Size( 201, 6 );
			// 
			// _scriptClassBrowserMenuItem
			// 
			this._scriptClassBrowserMenuItem.Name = "_scriptClassBrowserMenuItem";
			this._scriptClassBrowserMenuItem.Size = new System.Drawing.Size( 204, 22 );
			this._scriptClassBrowserMenuItem.Text = "Script Class Browser...";
			this._scriptClassBrowserMenuItem.Click += new System.EventHandler( this.OnCommandScriptClassBrowser );
			// 
			// BHOUserInterface
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add( this._splitContainer );
			this.Controls.Add( this._toolStrip );
			this.Controls.Add( this._caption );
			this.Font = new System.Drawing.Font( "Tahoma", 8.25F );
			this.Name = "BHOUserInterface";
			this.Padding = new System.Windows.Forms.Padding( 1, 0, 1, 1 );
			this.Size = new System.Drawing.Size( 792, 173 );
			this._toolStrip.ResumeLayout( false );
			this._toolStrip.PerformLayout();
			this._splitContainer.Panel1.ResumeLayout( false );
			this._splitContainer.ResumeLayout( false );
			this._innerSplitContainer.Panel1.ResumeLayout( false );
			this._innerSplitContainer.Panel2.ResumeLayout( false );
			this._innerSplitContainer.Panel2.PerformLayout();
			this._innerSplitContainer.ResumeLayout( false );
			this._consoleTextPanel.ResumeLayout( false );
			this.ResumeLayout( false );
			this.PerformLayout();

		}
		#endregion

		// Task List Container for General Actions
		private sealed class BHOTaskList : Tasks.TaskList
		{
			private BHOUserInterface _owner;

			public BHOTaskList( BHOUserInterface owner )
			{
				_owner = owner;
			}

			public override ICollection GetTaskItems()
			{
				ArrayList items = new ArrayList();
				// The first argument matches the name of this class's public ShowWebSite method,
				// so keep the two in sync.
				Tasks.MethodTaskItem taskItem = new Tasks.MethodTaskItem(
					"ShowWebSite",
					BHO.WebSiteUrl,
					"About", "Visit my Web site.", BHOResources.Browse );
				items.Add( taskItem );
				return items;
			}

			public void ShowWebSite()
			{
				Process.Start( BHO.WebSiteUrl );
			}
		}

		// Task List Container for List Consoles
		private sealed class ListConsoleTaskList : Tasks.TaskList
		{
			private BHOUserInterface _owner;
			private BHOConsole _console;

			public ListConsoleTaskList( BHOUserInterface owner, BHOConsole console )
			{
				_owner = owner;
				_console = console;
			}

			public void Clear()
			{
				// The console clear runs inside BeginUpdate and EndUpdate on the list view, and
				// the tasks are then refreshed so that Clear, Delete and Copy are disabled on the
				// empty list.
				try
				{
					_owner._consoleListView.BeginUpdate();
					_console.Clear();
				}
				finally
				{
					_owner._consoleListView.EndUpdate();
				}

				_owner.UpdateCommands();
			}

			public void Copy()
			{
				// Takes the first selected item; the Copy task is disabled when nothing is
				// selected, and the list view allows one selection at most. Only the item's own
				// text is copied, and empty text is skipped.
				ListViewItem item = _owner._consoleListView.SelectedItems[0];

				string text = item.Text;
				if ( !string.IsNullOrEmpty( text ) )
				{
					Clipboard.SetText( text );
				}
			}

			public void Delete()
			{
				try
				{
					_owner._consoleListView.BeginUpdate();
					_console.Delete();
				}
				finally
				{
					_owner._consoleListView.EndUpdate();
				}

				_owner.UpdateCommands();
			}

			/// <summary>
			/// Refreshes the tasks afterwards, as the double-click path does.
			/// </summary>
			public void Details()
			{
				_console.ShowDetails();
				_owner.UpdateCommands();
			}

			/// <summary>
			/// Details is disabled only when the list is empty, while Delete and Copy need a
			/// selection. Example: with three items and none selected, Details and Clear are
			/// enabled, Delete and Copy disabled.
			/// </summary>
			public override ICollection GetTaskItems()
			{
				ArrayList items = new ArrayList();

				if ( _console.SupportsDetails )
				{
					Tasks.MethodTaskItem detailsTask = new Tasks.MethodTaskItem(
						"Details",
						"Show Details...",
						"Console",
						"Shows detailed information about the selected item in the console." );
					items.Add( detailsTask );
					if ( _owner._consoleListView.Items.Count == 0 )
					{
						detailsTask.Enabled = false;
					}
				}

				Tasks.MethodTaskItem deleteTask = new Tasks.MethodTaskItem( "Delete", "Delete", "Console", "Deletes the selected item in the console.", BHOResources.Delete );
				items.Add( deleteTask );

				Tasks.MethodTaskItem clearTask = new Tasks.MethodTaskItem( "Clear", "Clear", "Console", "Clears out the items in the console.", BHOResources.Clear );
				items.Add( clearTask );


				Tasks.MethodTaskItem copyTask = new Tasks.MethodTaskItem(
					"Copy",
					"Copy",
					"Console",
					"Copies the selected item in the console to the clipboard.",
					BHOResources.Copy );
				items.Add( copyTask );

				if ( _owner._consoleListView.SelectedItems.Count == 0 )
				{
					deleteTask.Enabled = false;
					copyTask.Enabled = false;
				}

				if ( _owner._consoleListView.Items.Count == 0 )
				{
					clearTask.Enabled = false;
				}

				return items;
			}
		}

		// Task List Container for Text Consoles
		private sealed class TextConsoleTaskList : Tasks.TaskList
		{
			private BHOUserInterface _owner;
			private BHOConsole _console;

			public TextConsoleTaskList( BHOUserInterface owner, BHOConsole console )
			{
				_owner = owner;
				_console = console;
			}

			public void Clear()
			{
				// Clearing is followed by a task refresh so that Clear and Copy become disabled on
				// empty text.
				_console.Clear();
				_owner.UpdateCommands();
			}

			public void Copy()
			{
				// Copies only the selected text; an empty selection leaves the clipboard as it
				// was.
				string text = _owner._consoleTextView.SelectedText;
				if ( !string.IsNullOrEmpty( text ) )
				{
					Clipboard.SetText( text );
				}
			}

			public override ICollection GetTaskItems()
			{
				ArrayList items = new ArrayList();
				Tasks.MethodTaskItem clearTask = new Tasks.MethodTaskItem( "Clear", "Clear", "Console", "Clears out the content in the console.", BHOResources.Clear );
				items.Add( clearTask );

				Tasks.MethodTaskItem copyTask = new Tasks.MethodTaskItem(
					"Copy",
					"Copy",
					"Console",
					"Copies the selected content in the console to the clipboard.",
					BHOResources.Copy );
				items.Add( copyTask );

				// Copy needs a non-empty selection and Clear needs any text in the view.
				if ( _owner._consoleTextView.SelectionLength == 0 )
				{
					copyTask.Enabled = false;
				}
				if ( _owner._consoleTextView.TextLength == 0 )
				{
					clearTask.Enabled = false;
				}

				return items;
			}
		}
	}
}
