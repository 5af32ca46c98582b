#region Using Directives

using System;
using System.ComponentModel.Design;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using solroVo.ScriptSharp.Web.Design.UI;
using solroVo.ScriptSharp.Web.UI;

#endregion

namespace solroVo.ScriptSharp.Web.Design {

    /// <summary>
    /// The designer of the Scriptlet control. Its "Edit Code..." verb is what a designer host calls
    /// to open the Scriptlet editor. It derives from ComponentDesigner because Mono's System.Design
    /// leaves the Web ControlDesigner unimplemented.
    /// </summary>
    public class ScriptletDesigner : ComponentDesigner {
        private DesignerVerbCollection _verbs;

        public override DesignerVerbCollection Verbs {
            get {
                if (_verbs == null) {
                    _verbs = new DesignerVerbCollection();
                    _verbs.Add(new DesignerVerb("Edit Code...", OnEditCodeVerb));
                }
                return _verbs;
            }
        }

        private void OnEditCodeVerb(object sender, EventArgs e) {
            Scriptlet scriptlet = (Scriptlet)Component;

            // Each edit works in a project of its own, a new folder under the temp path generated
            // from the scriptlet's code, arguments and references.
            string projectDirectory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(projectDirectory);
            ScriptletProjectGenerator.GenerateScriptletFile(projectDirectory, scriptlet.Code);
            ScriptletProjectGenerator.GenerateArgumentsFile(projectDirectory, scriptlet.Arguments);
            ScriptletProjectGenerator.GenerateProjectFile(scriptlet, projectDirectory, Guid.NewGuid(), Path.Combine(projectDirectory, "bin"), scriptlet.References);
            ScriptletProject project = new ScriptletProject(projectDirectory);

            using (ScriptletEditorForm form = new ScriptletEditorForm(scriptlet, project)) {
                IUIService uiService = (IUIService)GetService(typeof(IUIService));
                DialogResult result = (uiService != null) ? uiService.ShowDialog(form) : form.ShowDialog();
                if (result == DialogResult.OK) {
                    // The code, arguments or references changed, so the host is told the
                    // scriptlet did.
                    RaiseComponentChanged(null, null, null);
                }
            }
        }
    }
}
