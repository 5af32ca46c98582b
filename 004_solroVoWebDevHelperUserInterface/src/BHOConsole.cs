using System;
using System.Drawing;
using System.Windows.Forms;

using Interop = solroVo.WebDevHelper.Interop;
using Tasks = solroVo.WebDevHelper.UserInterface.Tasks;

namespace solroVo.WebDevHelper.UserInterface
{
    /// <summary>
    /// Base of the consoles that the bar lists in its console drop-down. The bar activates the
    /// selected console on its list view or its text view, and on the edit box when the console
    /// supports editing.
    /// </summary>
    internal abstract class BHOConsole : IDisposable
    {
        private string _name;
        private string _text;
        private Image _image;
        private BHOConsoleMode _mode;
        private OptionsGroup _associatedOptions;
        private BHOUserInterface _bar;
        private Control _console;
        private TextBox _editableTextBox;

        protected BHOConsole(string name, string text, Image image, BHOConsoleMode mode, OptionsGroup associatedOptions)
        {
            _name = name;
            _text = text;
            _image = image;
            _mode = mode;
            _associatedOptions = associatedOptions;
        }

        public OptionsGroup AssociatedOptions
        {
            get { return _associatedOptions; }
        }

        protected BHOUserInterface Bar
        {
            get { return _bar; }
        }

        /// <summary>
        /// The list view or text view the console is shown in; null while it is not active.
        /// </summary>
        protected Control Console
        {
            get { return _console; }
        }

        /// <summary>
        /// The bar's edit box while the console is active and supports editing; else null.
        /// </summary>
        protected TextBox EditableTextBox
        {
            get { return _editableTextBox; }
        }

        public abstract bool Enabled
        {
            get;
            set;
        }

        public virtual string EnabledText
        {
            get { return "Enabled"; }
        }

        public Image Image
        {
            get { return _image; }
        }

        public BHOConsoleMode Mode
        {
            get { return _mode; }
        }

        public string Name
        {
            get { return _name; }
        }

        protected Interop.IBHOUserInterfaceSite Site
        {
            get { return _bar.BarSite; }
        }

        public virtual bool SupportsDetails
        {
            get { return false; }
        }

        public virtual bool SupportsEditing
        {
            get { return false; }
        }

        public virtual bool SupportsEnable
        {
            get { return false; }
        }

        /// <summary>
        /// The console's own task list, shown after the bar's console tasks; null for none.
        /// </summary>
        public virtual Tasks.TaskList Tasks
        {
            get { return null; }
        }

        public string Text
        {
            get { return _text; }
        }

        public void Activate(Control console, TextBox editableTextBox)
        {
            _console = console;
            _editableTextBox = editableTextBox;
            OnActivate();
        }

        public abstract void Clear();

        public void Deactivate()
        {
            OnDeactivate();
            _console = null;
            _editableTextBox = null;
        }

        public virtual void Delete()
        {
        }

        public virtual void Dispose()
        {
        }

        public virtual void Initialize(BHOUserInterface bar)
        {
            _bar = bar;
        }

        protected virtual void OnActivate()
        {
        }

        protected virtual void OnDeactivate()
        {
        }

        /// <summary>
        /// Called when the console's content changed, so the bar refreshes the tasks that depend
        /// on it (Clear, Copy, Details).
        /// </summary>
        protected void OnUpdated()
        {
            if (_console != null)
            {
                _bar.UpdateCommands();
            }
        }

        public virtual void ShowDetails()
        {
        }
    }
}
