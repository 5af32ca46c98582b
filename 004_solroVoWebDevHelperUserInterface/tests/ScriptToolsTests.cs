/*
 * Drives the script console and the class browser through their real controls and checks what they
 * show. The console test writes debugger output both before and after the console opens, so it
 * relies on ScriptDebugger keeping its text in static state. It clears that state first so that
 * output from earlier tests can't show up here. The browser test builds a ScriptBrowserForm over a
 * small object whose members return fixed values or throw.
 */
using System;
using System.Windows.Forms;
using solroVo.WebDevHelper.Scripting;
using solroVo.WebDevHelper.UserInterface.ScriptTools;
using Xunit;

namespace solroVo.WebDevHelper.UserInterface.Tests
{
    public class ScriptToolsTests
    {
        // The console's Execute task hands the edit box's text to the site; debugger output
        // and an error reach the console, output written before the console was shown too.
        [Fact]
        public void ConsoleExecutesScriptAndShowsDebuggerOutput()
        {
            ScriptDebugger.Clear();
            Interop.IBHOScriptDebugger debugger = new ScriptDebugger();
            debugger.OutputDebugString("before\r\n");
            using (TestBar bar = new TestBar(new TestDocument()))
            {
                bar.Get<ToolStripMenuItem>("_scriptConsoleMenuItem").PerformClick();
                bar.Get<CheckBox>("_enableConsoleCheckBox").Checked = true;
                // Ticking the enable box must turn debugging on at the site before any script
                // runs.
                Assert.True(bar.Site.Debugging);

                bar.Get<TextBox>("_editableTextBox").Text = "Debug.writeln('hi')";
                bar.ClickTask("Execute");
                Assert.Equal(new[] { "Debug.writeln('hi')" }, bar.Site.ExecutedScripts);

                debugger.OutputDebugString("hi");
                int fContinue;
                int fDebug;
                TestScriptError error = new TestScriptError(
                    new[] { "page.js", "3", "x is not defined", "  f(x);" },
                    new[] { "Console", "1", "in caller", "g();" });
                // The error carries two frames, each given as file, line, message and source text.
                // The console prints each frame as an "at file(line): message" line with its
                // source indented beneath it.
                Assert.Equal(Interop.S_OK, debugger.RaiseError(IntPtr.Zero, "ReferenceError", "x is not defined", error, out fContinue, out fDebug));
                Assert.Equal(Interop.TRUE, fContinue);
                Assert.Equal(Interop.FALSE, fDebug);

                string text = bar.Get<RichTextBox>("_consoleTextView").Text.Replace("\r\n", "\n");
                Assert.Equal(
                    "before\nhi\nError: x is not defined\n    Source: ReferenceError\n" +
                    "    at page.js(3): x is not defined\n        f(x);\n    at Console(1): in caller\n        g();\n", text);

                bar.ClickTask("Clear");
                Assert.Equal(string.Empty, bar.Get<RichTextBox>("_consoleTextView").Text);
                // Clear empties the shared ScriptDebugger text as well as the view, so output from
                // this test isn't shown in the next console.
                Assert.Equal(string.Empty, ScriptDebugger.Text);
            }
        }

        public class Owner
        {
            public string Name { get { return "Ann"; } }
        }

        public class Settings
        {
            public int Count { get { return 3; } }
            public Owner Owner { get { return new Owner(); } }
            /// <summary>
            /// Reading this property throws, and the browser shows the exception's message as the
            /// member's value.
            /// </summary>
            public string Missing { get { throw new InvalidOperationException("not set"); } }
        }

        // The root's members show with their kinds and values; a child object's members are
        // read when it is expanded; a member that fails to read shows why.
        [Fact]
        public void ClassBrowserShowsMembersAndExpandsChildren()
        {
            using (ScriptBrowserForm form = new ScriptBrowserForm(new Settings()))
            {
                form.Show();
                TreeNode root = ((TreeView)form.Controls["_memberTreeView"]).Nodes[0];
                Assert.Equal(typeof(Settings).FullName, root.Text);
                Assert.Equal("Count [System.Int32] = 3", root.Nodes[0].Text);
                // Members are listed in name order (Count, Missing, Owner), not in declaration
                // order. A member of an object type shows no value until it is expanded.
                Assert.Equal("Missing [System.String] = not set", root.Nodes[1].Text);
                TreeNode owner = root.Nodes[2];
                Assert.Equal("Owner [" + typeof(Owner).FullName + "]", owner.Text);

                owner.Expand();
                Assert.Equal("Name [System.String] = Ann", owner.Nodes[0].Text);
                Assert.Single(owner.Nodes);
            }
        }
    }
}
