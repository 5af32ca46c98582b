using System.Windows.Forms;

namespace solroVo.WebDevHelper.UserInterface.PageTools {
    internal sealed class PageInformationForm : Form {
        public PageInformationForm(Interop.IBHODocument document) {
        }
    }
}
