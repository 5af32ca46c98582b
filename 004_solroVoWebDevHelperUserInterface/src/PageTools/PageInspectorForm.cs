namespace solroVo.WebDevHelper.UserInterface.PageTools {
    internal sealed class PageInspectorForm : BHOChildForm {
        public PageInspectorForm(BHOUserInterface owner) : base(owner) {
        }
    }
}
