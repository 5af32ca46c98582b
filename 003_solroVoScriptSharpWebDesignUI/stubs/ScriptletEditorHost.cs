// A stand-in for the Visual Studio Web Forms designer, which can't be had: a DesignSurface plays the
// designer host, with an IUIService of its own, sites a Scriptlet with a little code and calls its
// designer's "Edit Code..." verb, as the designer's menu would. Mono's DesignSurface has root
// designers for Windows Forms only, so a Form stands in for the page. Afterwards it prints the
// scriptlet's code.

#region Using Directives

using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using solroVo.ScriptSharp.Web.UI;

#endregion

namespace solroVo.ScriptSharp.Web.Design.Host {

    internal static class ScriptletEditorHost {

        [STAThread]
        public static void Main() {
            ServiceContainer services = new ServiceContainer();
            services.AddService(typeof(IUIService), new UIService());

            using (DesignSurface surface = new DesignSurface(services)) {
                surface.BeginLoad(typeof(Form));

                IDesignerHost designerHost = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
                Scriptlet scriptlet = (Scriptlet)designerHost.CreateComponent(typeof(Scriptlet), "Scriptlet1");
                scriptlet.Code =
                    "public static class Greeting {\n" +
                    "    public static string Text() {\n" +
                    "        return \"Hello\";\n" +
                    "    }\n" +
                    "}\n";

                designerHost.GetDesigner(scriptlet).Verbs[0].Invoke();

                Console.Write(scriptlet.Code);
            }
        }

        /// <summary>
        /// The host's UI service: dialogs and messages as a plain Windows Forms application shows them.
        /// </summary>
        private sealed class UIService : IUIService {
            private Hashtable _styles = new Hashtable();

            public IDictionary Styles {
                get {
                    return _styles;
                }
            }

            public DialogResult ShowDialog(Form form) {
                return form.ShowDialog();
            }

            public void ShowMessage(string message, string caption) {
                MessageBox.Show(message, caption);
            }

            public bool CanShowComponentEditor(object component) {
                throw new NotSupportedException();
            }

            public IWin32Window GetDialogOwnerWindow() {
                throw new NotSupportedException();
            }

            public void SetUIDirty() {
                throw new NotSupportedException();
            }

            public bool ShowComponentEditor(object component, IWin32Window parent) {
                throw new NotSupportedException();
            }

            public void ShowError(string message) {
                throw new NotSupportedException();
            }

            public void ShowError(Exception ex) {
                throw new NotSupportedException();
            }

            public void ShowError(Exception ex, string message) {
                throw new NotSupportedException();
            }

            public void ShowMessage(string message) {
                throw new NotSupportedException();
            }

            public DialogResult ShowMessage(string message, string caption, MessageBoxButtons buttons) {
                throw new NotSupportedException();
            }

            public bool ShowToolWindow(Guid toolWindow) {
                throw new NotSupportedException();
            }
        }
    }
}
