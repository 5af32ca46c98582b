using System.Windows.Forms;

namespace solroVo.WebDevHelper.Scripting
{
    internal sealed class ScriptBrowserForm : Form
    {
        public ScriptBrowserForm(object rootObject)
        {
        }
    }
}
