using System.Windows.Forms;

namespace solroVo.WebDevHelper.UserInterface
{
    internal class BHOChildForm : Form
    {
        private BHOUserInterface _owner;

        /// <summary>
        /// Registers with the owner on construction, so the owner tracks every child until it
        /// closes.
        /// </summary>
        public BHOChildForm(BHOUserInterface owner) : base()
        {
            _owner = owner;
            _owner.AddChildForm(this);
        }

        protected BHOUserInterface BHOUserInterface
        {
            get { return _owner; }
        }

        protected virtual internal void UpdateUserInterface(bool documentAvailable)
        {
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing (e);
            // Unregister after base handling, unless a handler cancelled the close; the owner
            // reference is then cleared, so the property returns null afterwards.
            if (!e.Cancel)
            {
                _owner.RemoveChildForm(this);
                _owner = null;
            }
        }
    }
}
