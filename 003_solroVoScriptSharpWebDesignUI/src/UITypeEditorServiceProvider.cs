#region Using Directives

using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;

#endregion

namespace solroVo.ScriptSharp.Web.Design.UI {

    /// <summary>
    /// Gives a type editor the IWindowsFormsEditorService it shows its dialog with, and hands
    /// every other service on to the provider it wraps (the scriptlet's site).
    /// </summary>
    internal sealed class UITypeEditorServiceProvider : IServiceProvider, IWindowsFormsEditorService {
        private IServiceProvider _serviceProvider;

        public UITypeEditorServiceProvider(IServiceProvider serviceProvider) {
            _serviceProvider = serviceProvider;
        }

        public object GetService(Type serviceType) {
            if (serviceType == typeof(IWindowsFormsEditorService)) {
                return this;
            }
            return _serviceProvider.GetService(serviceType);
        }

        // The collection editor edits in a dialog, never in a drop-down.

        void IWindowsFormsEditorService.CloseDropDown() {
            throw new NotSupportedException();
        }

        void IWindowsFormsEditorService.DropDownControl(Control control) {
            throw new NotSupportedException();
        }

        DialogResult IWindowsFormsEditorService.ShowDialog(Form dialog) {
            return dialog.ShowDialog();
        }
    }
}
