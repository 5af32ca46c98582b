using System.Windows.Forms;

namespace solroVo.WebDevHelper.UserInterface.HttpTools
{
    internal sealed class HttpLogForm : Form
    {
        public HttpLogForm(ListView listView)
        {
        }
    }
}
