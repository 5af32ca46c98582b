/*
 * Connects the script console to the page's script debugging. Its enable switch starts and stops
 * debugging through Site, and its single task runs the edit box's text in the page. Its text
 * mirrors what ScriptDebugger has collected: while the console is active it copies
 * ScriptDebugger.Text and appends each later piece through OutputWritten, and OnDeactivate
 * detaches that handler.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Tasks = solroVo.WebDevHelper.UserInterface.Tasks;

namespace solroVo.WebDevHelper.UserInterface.ScriptTools
{
    /// <summary>
    /// Implements the script console.
    /// </summary>
    internal sealed class ScriptConsole : BHOConsole
    {
        /// <summary>
        /// Built once in the constructor and returned by Tasks.
        /// </summary>
        private Tasks.TaskList _tasks;

        public ScriptConsole() :
            base("Script", "Script Console", BHOResources.ScriptConsole, BHOConsoleMode.Text, OptionsGroup.ScriptTools)
        {
            _tasks = new ScriptTaskList(this);
        }

        public override bool Enabled
        {
            get
            {
                int debugging;
                // Debugging counts as on for any value other than FALSE from the site.
                Site.IsDebugging(out debugging);
                return debugging != Interop.FALSE;
            }
            set
            {
                if (value)
                {
                    Site.StartDebugging();
                }
                else
                {
                    Site.StopDebugging();
                }
            }
        }

        public override string EnabledText
        {
            get { return "Enable Debugging"; }
        }

        public override bool SupportsEditing
        {
            get { return true; }
        }

        public override bool SupportsEnable
        {
            get
            {
                int debuggable;
                // The switch is offered only when the site reports that the page can be debugged.
                Site.CanDebug(out debuggable);
                return debuggable != Interop.FALSE;
            }
        }

        public override Tasks.TaskList Tasks
        {
            get { return _tasks; }
        }

        public override void Clear()
        {
            // The collected text is cleared too; otherwise the next activation would bring it
            // back.
            ScriptDebugger.Clear();
            Console.Text = string.Empty;
        }

        /// <summary>
        /// Runs the edit box's text in the page.
        /// </summary>
        private void Execute()
        {
            string script = EditableTextBox.Text;
            // Blank text is not run; any other text is sent as typed, without trimming.
            if (script.Trim().Length != 0)
            {
                Site.ExecuteScript(script);
            }
        }

        protected override void OnActivate()
        {
            // The text written while the console was not shown is kept by ScriptDebugger.
            Console.Text = ScriptDebugger.Text;
            ScriptDebugger.OutputWritten += new EventHandler(OnOutputWritten);
        }

        protected override void OnDeactivate()
        {
            // Removing a new delegate works because delegates for the same method and instance
            // compare equal.
            ScriptDebugger.OutputWritten -= new EventHandler(OnOutputWritten);
        }

        private void OnOutputWritten(object sender, EventArgs e)
        {
            ((RichTextBox)Console).AppendText((string)sender);
            OnUpdated();
        }

        private sealed class ScriptTaskList : Tasks.TaskList
        {
            private ScriptConsole _owner;

            public ScriptTaskList(ScriptConsole owner)
            {
                _owner = owner;
            }

            /// <summary>
            /// The public Execute forwards to the console's private method of the same name.
            /// </summary>
            public void Execute()
            {
                _owner.Execute();
            }

            public override ICollection GetTaskItems()
            {
                Tasks.MethodTaskItem executeTask = new Tasks.MethodTaskItem(
                    "Execute",
                    "Execute",
                    "Script",
                    "Runs the script in the edit box in the page.");
                executeTask.CausesNavigation = false;
                // The list always holds this one task.
                return new object[] { executeTask };
            }
        }
    }
}
