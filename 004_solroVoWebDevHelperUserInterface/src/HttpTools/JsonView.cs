using System.Windows.Forms;

namespace solroVo.WebDevHelper.UserInterface.HttpTools
{
    internal sealed class JsonView : UserControl
    {
        public void SetResponse(object response)
        {
        }
    }
}
