/*
 * Shows the script class browser for a root object as a modal dialog over the given window, then
 * disposes the form once the dialog closes.
 */
using System.Windows.Forms;
using solroVo.WebDevHelper.Scripting;

namespace solroVo.WebDevHelper.UserInterface.ScriptTools
{
    internal sealed class ScriptTasks
    {
        private ScriptTasks()
        {
        }

        public static void ShowClassBrowser(IWin32Window parentWindow, object rootObject)
        {
            using (ScriptBrowserForm form = new ScriptBrowserForm(rootObject))
            {
                form.ShowDialog(parentWindow);
            }
        }
    }
}
