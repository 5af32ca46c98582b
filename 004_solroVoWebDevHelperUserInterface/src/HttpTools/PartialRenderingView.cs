using System.Windows.Forms;

namespace solroVo.WebDevHelper.UserInterface.HttpTools
{
    internal sealed class PartialRenderingView : UserControl
    {
        public void SetResponse(string response)
        {
        }
    }
}
