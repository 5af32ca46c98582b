/*
 * Drives the Scriptlet designer's code editor end to end on a DesignSurface whose root is a Form,
 * covering load and save, the clipboard and undo buttons, find, compile with error navigation,
 * references, arguments and error parsing. The constructor builds a fresh surface and scriptlet
 * for each test. Edit invokes the designer's first verb, and while its modal dialogs run, timers
 * on the UI thread find each dialog by caption and run the test's steps on it. Private members of
 * the editor form are reached through reflection, and Dispose deletes the temporary project
 * directory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using solroVo.ScriptSharp.Web.Design.UI;
using solroVo.ScriptSharp.Web.UI;
using Xunit;

namespace solroVo.ScriptSharp.Web.Design.Tests {
    public sealed class ScriptletEditorTests : IDisposable {

        private const string Code = "public static class Greeting {\n    public static string Text() {\n        return \"Hello\";\n    }\n}\n";

        private DesignSurface _surface;
        private Scriptlet _scriptlet;
        private UIService _uiService = new UIService();
        /// <summary>
        /// Counts the ComponentChanged events raised by the host's change service. Editing that
        /// closes without saving must leave it at 0; a save, or an OK in the references or
        /// arguments dialog, makes it 1.
        /// </summary>
        private int _changes;
        /// <summary>
        /// Set whenever a step runs on the editor form, or by a test that builds a project itself,
        /// so that Dispose can delete the directory.
        /// </summary>
        private string _projectDirectory;

        public ScriptletEditorTests() {
            ServiceContainer services = new ServiceContainer();
            services.AddService(typeof(IUIService), _uiService);
            _surface = new DesignSurface(services);
            _surface.BeginLoad(typeof(Form));
            IDesignerHost host = (IDesignerHost)_surface.GetService(typeof(IDesignerHost));
            ((IComponentChangeService)host.GetService(typeof(IComponentChangeService))).ComponentChanged += delegate { _changes++; };
            _scriptlet = (Scriptlet)host.CreateComponent(typeof(Scriptlet), "Scriptlet1");
            _scriptlet.Code = Code;
        }

        public void Dispose() {
            _surface.Dispose();
            if (_projectDirectory != null) {
                // Deleted recursively because the generated project holds several files, such as
                // Scriptlet.cs, Scriptlet.csproj and Arguments.cs.
                Directory.Delete(_projectDirectory, true);
            }
        }

        // Opens the editor through the designer's "Edit Code..." verb. Each step runs on the top
        // form once its caption starts with the step's; a step that opens a dialog waits there
        // while the next steps run on that dialog. After a failure, or when a form does not come,
        // the open dialogs are cancelled.
        private void Edit(params KeyValuePair<string, Action<Form>>[] steps) {
            Queue<KeyValuePair<string, Action<Form>>> queue = new Queue<KeyValuePair<string, Action<Form>>>(steps);
            Exception failure = null;
            // One minute for all steps together; after that the watchdog cancels the dialogs, so
            // the test fails instead of hanging.
            DateTime deadline = DateTime.Now.AddSeconds(60);

            Action schedule = null;
            // Each step gets its own Windows Forms timer, whose ticks run on the UI thread inside
            // the message loop of whichever modal dialog is open.
            schedule = delegate {
                Timer timer = new Timer();
                timer.Interval = 50;
                timer.Tick += delegate {
                    Form form = TopForm();
                    // A form whose caption does not match yet, for example while a dialog is still
                    // opening, is tried again 50 ms later.
                    if ((failure == null) && (form != null) && form.Text.StartsWith(queue.Peek().Key)) {
                        timer.Dispose();
                        Action<Form> step = queue.Dequeue().Value;
                        // The next timer starts before the step runs, because a step that opens a
                        // dialog does not return until that dialog closes.
                        if (queue.Count != 0) {
                            schedule();
                        }
                        try {
                            if (form is ScriptletEditorForm) {
                                // Recorded before the step runs, so a step that throws still
                                // leaves the directory for Dispose to delete.
                                _projectDirectory = Project(form).ProjectDirectory;
                            }
                            step(form);
                        }
                        catch (Exception e) {
                            // Only the first exception is kept, and no later step runs because
                            // each tick checks failure first.
                            failure = failure ?? e;
                        }
                    }
                };
                timer.Start();
            };
            schedule();

            Timer watchdog = new Timer();
            watchdog.Interval = 100;
            watchdog.Tick += delegate {
                if ((failure == null) && (DateTime.Now > deadline)) {
                    failure = new TimeoutException("The steps did not finish in time.");
                }
                Form form = TopForm();
                // Setting DialogResult on a modal form closes it, so each 100 ms tick cancels one
                // more dialog until none is left.
                if ((failure != null) && (form != null)) {
                    form.DialogResult = DialogResult.Cancel;
                }
            };
            watchdog.Start();

            // The verb shows the editor modally, so this call returns only after the editor form
            // has closed, whether by a step or by the watchdog.
            try {
                ((IDesignerHost)_surface.GetService(typeof(IDesignerHost))).GetDesigner(_scriptlet).Verbs[0].Invoke();
            }
            finally {
                // Disposed in finally so that a leftover watchdog cannot cancel dialogs shown by a
                // later test.
                watchdog.Dispose();
            }
            if (failure != null) {
                // The step's exception is kept as the inner exception, so its own stack trace
                // stays visible.
                throw new Exception("A step failed.", failure);
            }
            // If the editor closes before every step has run, no exception is recorded, and this
            // assertion is what fails.
            Assert.Empty(queue);
        }

        private static KeyValuePair<string, Action<Form>> On(string caption, Action<Form> step) {
            return new KeyValuePair<string, Action<Form>>(caption, step);
        }

        /// <summary>
        /// Application.OpenForms lists forms in the order they opened, so the last visible one is
        /// taken as the dialog currently on top.
        /// </summary>
        private static Form TopForm() {
            Form top = null;
            foreach (Form form in Application.OpenForms) {
                if (form.Visible) {
                    top = form;
                }
            }
            return top;
        }

        /// <summary>
        /// Searches depth first: a control is tested before its children, and its children before
        /// its later siblings. A control of type T that fails the match is still searched inside,
        /// and null is returned when nothing matches.
        /// </summary>
        private static T Find<T>(Control parent, Predicate<T> match) where T : Control {
            foreach (Control control in parent.Controls) {
                T found = ((control is T) && match((T)control)) ? (T)control : Find<T>(control, match);
                if (found != null) {
                    return found;
                }
            }
            return null;
        }

        private static CodeEditor Editor(Form form) {
            return Find<CodeEditor>(form, c => true);
        }

        private static ListView Errors(Form form) {
            return Find<ListView>(form, c => true);
        }

        /// <summary>
        /// Items[name] looks the item up by its Name, so callers pass field names such as
        /// _saveCloseButton.
        /// </summary>
        private static ToolStripItem Item(Form form, string name) {
            return Find<ToolStrip>(form, c => true).Items[name];
        }

        private static void Click(Form form, string name) {
            Item(form, name).PerformClick();
        }

        private static void Press(Form form, string text) {
            Find<Button>(form, b => b.Text == text).PerformClick();
        }

        /// <summary>
        /// The On... methods are protected, so they are found by reflection using the exact
        /// argument type, e.GetType(). The caller keeps the same EventArgs object and can read
        /// Handled from it afterwards.
        /// </summary>
        private static void Raise(object target, string method, EventArgs e) {
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new Type[] { e.GetType() }, null).Invoke(target, new object[] { e });
        }

        /// <summary>
        /// Reads the form's private _project field, which the tests use to find the generated
        /// project directory.
        /// </summary>
        private static ScriptletProject Project(Form form) {
            return (ScriptletProject)typeof(ScriptletEditorForm).GetField("_project", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        private static string ProjectFile(Form form, string name) {
            return File.ReadAllText(Path.Combine(Project(form).ProjectDirectory, name));
        }

        [Fact]
        public void LoadsAndSavesTheCode() {
            // Before any step runs, the editor must already show the scriptlet's code and must
            // have written it to Scriptlet.cs.
            Edit(On("Scriptlet Editor", form => {
                Assert.Equal(Code, Editor(form).Text);
                Assert.Equal(Code, ProjectFile(form, "Scriptlet.cs"));
                Editor(form).AppendText("// Edited\n");
                Click(form, "_saveCloseButton");
            }));

            // Save and close writes the editor text back to the component and raises exactly one
            // ComponentChanged.
            Assert.Equal(Code + "// Edited\n", _scriptlet.Code);
            Assert.Equal(1, _changes);
        }

        [Fact]
        public void CutCopyPasteUndoAndRedoActOnTheEditor() {
            Edit(On("Scriptlet Editor", form => {
                CodeEditor editor = Editor(form);
                // Selects the first six characters, "public", so the cut leaves the text starting
                // with the space before "static".
                editor.Select(0, 6);
                Click(form, "_cutButton");
                Assert.Equal(Code.Substring(6), editor.Text);
                Click(form, "_undoButton");
                Assert.Equal(Code, editor.Text);
                Click(form, "_redoButton");
                Assert.Equal(Code.Substring(6), editor.Text);
                editor.Select(editor.TextLength, 0);
                Click(form, "_pasteButton");
                // The paste inserts the cut "public" at the end, so the clipboard still holds it
                // after the undo and redo.
                Assert.Equal(Code.Substring(6) + "public", editor.Text);
                // In the shortened text, index 0 is the space, so characters 1 to 6 are "static".
                editor.Select(1, 6);
                Click(form, "_copyButton");
                Assert.Equal("static", Clipboard.GetText());
                form.Close();
            }));

            // Closed without saving: the code stays and the host hears of no change.
            Assert.Equal(Code, _scriptlet.Code);
            Assert.Equal(0, _changes);
        }

        [Fact]
        public void EnterInTheFindBoxSelectsTheNextOccurrence() {
            Edit(On("Scriptlet Editor", form => {
                CodeEditor editor = Editor(form);
                ToolStripComboBox findBox = (ToolStripComboBox)Item(form, "_findComboBox");
                // Written in upper case, yet SelectedText must be "static", so the find ignores
                // case.
                findBox.Text = "STATIC";
                int first = Code.IndexOf("static");
                // The code holds "static" twice, so the third Enter wraps back to the first
                // occurrence.
                foreach (int expected in new int[] { first, Code.IndexOf("static", first + 1), first }) {
                    KeyPressEventArgs enter = new KeyPressEventArgs('\r');
                    // Enter is sent as a '\r' KeyPressEventArgs and must come back marked handled.
                    Raise(findBox, "OnKeyPress", enter);
                    Assert.True(enter.Handled);
                    Assert.Equal(expected, editor.SelectionStart);
                    Assert.Equal("static", editor.SelectedText);
                }
                form.Close();
            }));
        }

        [Fact]
        public void CompileReportsSuccessOrListsErrorsThatNavigate() {
            Edit(On("Scriptlet Editor", form => {
                CodeEditor editor = Editor(form);
                Click(form, "_compileButton");
                // A successful compile reports through IUIService.ShowMessage, which the test
                // UIService records instead of showing.
                Assert.Equal(new string[] { "The code compiled successfully." }, _uiService.Messages);
                Assert.Empty(Errors(form).Items);

                // Turning the string literal into the unknown name hello gives exactly one CS0103
                // error.
                editor.Text = Code.Replace("\"Hello\"", "hello");
                Click(form, "_compileButton");
                // Compile saves the editor text to Scriptlet.cs before compiling.
                Assert.Equal(editor.Text, ProjectFile(form, "Scriptlet.cs"));
                // No second message appears, because a failed compile only fills the error list.
                Assert.Single(_uiService.Messages);
                ListViewItem item = Assert.Single(Errors(form).Items.Cast<ListViewItem>());
                Assert.StartsWith("CS0103: The name `hello' does not exist", item.Text);
                // The location is one-based: eight spaces and "return " take columns 1 to 15, so
                // hello starts at column 16.
                Assert.Equal("3,16", item.SubItems[1].Text);

                item.Selected = true;
                Raise(Errors(form), "OnDoubleClick", EventArgs.Empty);
                // Double-clicking a navigable error puts the caret at that error's line and
                // column.
                Assert.Equal(editor.Text.IndexOf("hello"), editor.SelectionStart);

                // A line that no longer exists puts the caret at the end of the text.
                editor.Text = "}";
                Raise(Errors(form), "OnDoubleClick", EventArgs.Empty);
                Assert.Equal(1, editor.SelectionStart);

                // mcs reports some errors at column 0, before the line's start.
                editor.Text = "int x;";
                Click(form, "_compileButton");
                item = Errors(form).Items[0];
                Assert.Equal("1,0", item.SubItems[1].Text);
                item.Selected = true;
                Raise(Errors(form), "OnDoubleClick", EventArgs.Empty);
                // Column 0 puts the caret at the line's start, index 0, and the form stays open.
                Assert.Equal(0, editor.SelectionStart);
                Assert.True(form.Visible);
                form.Close();
            }));
        }

        [Fact]
        public void ReferencesRegenerateTheProjectForTheNextCompile() {
            Edit(
                On("Scriptlet Editor", form => {
                    // XmlDocument lives in System.Xml, which the project does not reference yet,
                    // so the compile reports CS0234.
                    Editor(form).Text = Code.Replace("\"Hello\"", "new System.Xml.XmlDocument().Name");
                    Click(form, "_compileButton");
                    Assert.StartsWith("CS0234:", Errors(form).Items[0].Text);

                    // Opens the References dialog modally. The second step runs on that dialog
                    // while this click waits, and after the click the project file holds the new
                    // reference.
                    Click(form, "_referencesButton");
                    Assert.Contains("<Reference Include=\"System.Xml\" />", ProjectFile(form, "Scriptlet.csproj"));
                    Click(form, "_compileButton");
                    // The success message is the only one, since the first compile failed.
                    Assert.Equal(new string[] { "The code compiled successfully." }, _uiService.Messages);
                    form.Close();
                }),
                On("References", form => {
                    Find<TextBox>(form, t => true).Text = "System.Xml";
                    Press(form, "Add");
                    Press(form, "OK");
                }));

            // OK commits the references to the component and counts as a change, even though the
            // editor itself closed without saving.
            Assert.Equal(new string[] { "System.Xml" }, _scriptlet.References.Cast<string>());
            Assert.Equal(1, _changes);
        }

        [Fact]
        public void ArgumentsRegenerateTheArgumentsFile() {
            Edit(
                On("Scriptlet Editor", form => {
                    // Opens the collection editor for Arguments, which the second step finds by
                    // the caption prefix ScriptletArgument.
                    Click(form, "_argumentsButton");
                    // The value is written as a verbatim string, with each quote doubled.
                    Assert.Contains("public const string Greeting = @\"Hi \"\"there\"\"\";", ProjectFile(form, "Arguments.cs"));
                    Editor(form).Text = Code.Replace("\"Hello\"", "Arguments.Greeting");
                    Click(form, "_compileButton");
                    Assert.Equal(new string[] { "The code compiled successfully." }, _uiService.Messages);
                    form.Close();
                }),
                On("ScriptletArgument", form => {
                    Press(form, "Add");
                    // After Add, the property grid's SelectedObject is the new argument, so
                    // setting its properties edits the new item.
                    ScriptletArgument argument = (ScriptletArgument)Find<PropertyGrid>(form, g => true).SelectedObject;
                    argument.Name = "Greeting";
                    argument.Value = "Hi \"there\"";
                    Press(form, "OK");
                }));

            Assert.Equal("Greeting", Assert.Single(_scriptlet.Arguments).Name);
            Assert.Equal(1, _changes);
        }

        [Theory]
        [InlineData("Warning:CS0219: The variable `x' is assigned but its value is never used (4,13)", "CS0219: The variable `x' is assigned but its value is never used ", "4,13", 3, 12)]
        [InlineData("Arguments.cs(3,26): CS1525: Unexpected symbol `Name'", "Arguments.cs(3,26): CS1525: Unexpected symbol `Name'", null, -1, 0)]
        [InlineData("CS0001: A message (Scriptlet.cs)", "CS0001: A message ", "Scriptlet.cs", -1, 0)]
        public void ErrorListParsesDescriptionAndLocation(string error, string description, string location, int line, int column) {
            // ErrorListViewItem is a private nested type, so the test finds it and builds it
            // through reflection from the raw compiler line.
            Type itemType = typeof(ScriptletEditorForm).GetNestedType("ErrorListViewItem", BindingFlags.NonPublic);
            ListViewItem item = (ListViewItem)Activator.CreateInstance(itemType, error);

            Assert.Equal(description, item.Text);
            Assert.Equal(location, (item.SubItems.Count > 1) ? item.SubItems[1].Text : null);
            // CanNavigate is true exactly when Line is not negative.
            Assert.Equal(line >= 0, itemType.GetProperty("CanNavigate").GetValue(item));
            Assert.Equal(line, itemType.GetProperty("Line").GetValue(item));
            Assert.Equal(column, itemType.GetProperty("Column").GetValue(item));
        }

        [Fact]
        public void CompileLocatesOnlyMessagesAboutTheScriptletFile() {
            // Builds a project by hand so that Compile can be checked without the form; storing
            // the directory lets Dispose delete it.
            _projectDirectory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(_projectDirectory);
            _scriptlet.Arguments.Add(new ScriptletArgument());
            // A name containing a space produces invalid code in Arguments.cs.
            _scriptlet.Arguments[0].Name = "Bad Name";
            ScriptletProjectGenerator.GenerateScriptletFile(_projectDirectory, Code.Replace("return", "int x = 1; return"));
            ScriptletProjectGenerator.GenerateArgumentsFile(_projectDirectory, _scriptlet.Arguments);
            ScriptletProjectGenerator.GenerateProjectFile(_scriptlet, _projectDirectory, Guid.NewGuid(), Path.Combine(_projectDirectory, "bin"), _scriptlet.References);

            ScriptletProject project = new ScriptletProject(_projectDirectory);
            List<string> errors = new List<string>();
            Assert.False(project.Compile(errors));
            // Only one message comes back: the Arguments.cs error, which keeps its file prefix, so
            // the error list can't navigate to it.
            Assert.StartsWith("Arguments.cs(3,", Assert.Single(errors));

            _scriptlet.Arguments[0].Name = "Name";
            ScriptletProjectGenerator.GenerateArgumentsFile(_projectDirectory, _scriptlet.Arguments);
            errors.Clear();
            // Compile returns true despite the warning, and it still reports the warning.
            Assert.True(project.Compile(errors));
            // x sits after eight spaces and "int ", hence column 13. The message has the
            // "Warning:" prefix and ends with its location, the form the error list can navigate.
            Assert.Equal("Warning:CS0219: The variable `x' is assigned but its value is never used (3,13)", Assert.Single(errors));
        }

        /// <summary>
        /// Records the text passed to the two-argument ShowMessage so the tests can assert on it.
        /// ShowDialog really shows the form, so the step timers can act on it, and every other
        /// member throws.
        /// </summary>
        private sealed class UIService : IUIService {
            public List<string> Messages = new List<string>();

            public IDictionary Styles => new Hashtable();
            public DialogResult ShowDialog(Form form) => form.ShowDialog();
            public void ShowMessage(string message, string caption) => Messages.Add(message);

            public bool CanShowComponentEditor(object component) => throw new NotSupportedException();
            public IWin32Window GetDialogOwnerWindow() => throw new NotSupportedException();
            public void SetUIDirty() => throw new NotSupportedException();
            public bool ShowComponentEditor(object component, IWin32Window parent) => throw new NotSupportedException();
            public void ShowError(string message) => throw new NotSupportedException();
            public void ShowError(Exception ex) => throw new NotSupportedException();
            public void ShowError(Exception ex, string message) => throw new NotSupportedException();
            public void ShowMessage(string message) => throw new NotSupportedException();
            public DialogResult ShowMessage(string message, string caption, MessageBoxButtons buttons) => throw new NotSupportedException();
            public bool ShowToolWindow(Guid toolWindow) => throw new NotSupportedException();
        }
    }
}
