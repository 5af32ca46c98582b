// The framework's C# compiler, run through CSharpCodeProvider (mcs under Mono), stands in here for
// the project's own script compiler, which these files lack.

#region Using Directives

using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Microsoft.CSharp;

#endregion

namespace solroVo.ScriptSharp.Web.Design.UI {

    /// <summary>
    /// A scriptlet's project on disk, as its project file describes it: the files to compile, the
    /// referenced assemblies and where the output goes.
    /// </summary>
    internal sealed class ScriptletProject {
        private string _projectDirectory;
        private Guid _projectGuid;
        private string _assemblyName;
        private string _binPath;
        private List<string> _files;
        private List<string> _references;

        public ScriptletProject(string projectDirectory) {
            _projectDirectory = projectDirectory;
            Refresh();
        }

        public string BinPath {
            get {
                return _binPath;
            }
        }

        public string ProjectDirectory {
            get {
                return _projectDirectory;
            }
        }

        public Guid ProjectGuid {
            get {
                return _projectGuid;
            }
        }

        /// <summary>
        /// Compiles the project into its bin path. Each compiler message is added to errors as the
        /// editor's error list reads it: warnings start with "Warning:", and a message about the
        /// scriptlet file, the one the editor shows, ends with its "(line,column)".
        /// </summary>
        public bool Compile(List<string> errors) {
            Directory.CreateDirectory(_binPath);
            CompilerParameters parameters = new CompilerParameters(_references.ToArray(), Path.Combine(_binPath, _assemblyName + ".dll"));

            CompilerResults results;
            using (CSharpCodeProvider provider = new CSharpCodeProvider()) {
                results = provider.CompileAssemblyFromFile(parameters, _files.ToArray());
            }

            foreach (CompilerError error in results.Errors) {
                string message = error.ErrorNumber + ": " + error.ErrorText;
                string fileName = Path.GetFileName(error.FileName);
                if (String.Equals(fileName, ScriptletProjectGenerator.ScriptletFileName, StringComparison.OrdinalIgnoreCase)) {
                    message = message + " (" + error.Line + "," + error.Column + ")";
                }
                else if (!String.IsNullOrEmpty(fileName)) {
                    message = fileName + "(" + error.Line + "," + error.Column + "): " + message;
                }

                if (error.IsWarning) {
                    message = "Warning:" + message;
                }
                errors.Add(message);
            }

            return !results.Errors.HasErrors;
        }

        /// <summary>
        /// Reads the project file again, after it was regenerated.
        /// </summary>
        public void Refresh() {
            XElement project = XElement.Load(Path.Combine(_projectDirectory, ScriptletProjectGenerator.ProjectFileName));

            XElement properties = project.Element("PropertyGroup");
            _projectGuid = new Guid(properties.Element("ProjectGuid").Value);
            _assemblyName = properties.Element("AssemblyName").Value;
            _binPath = properties.Element("OutputPath").Value;

            _files = new List<string>();
            foreach (XElement item in project.Descendants("Compile")) {
                _files.Add(Path.Combine(_projectDirectory, item.Attribute("Include").Value));
            }

            _references = new List<string>();
            foreach (XElement item in project.Descendants("Reference")) {
                _references.Add(item.Attribute("Include").Value);
            }
        }
    }
}
