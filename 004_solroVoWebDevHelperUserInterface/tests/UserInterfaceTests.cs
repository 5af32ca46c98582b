/*
 * Tests the bar end to end through the test host. They cover alerts driven by the document cookie
 * and preferences, closing through the caption, console switching and HTTP log clearing, masking
 * of protected task values, saving of options, the update button driven by the registry, and the
 * HTTP log filter. Preferences, the HTTP log and the cached preferences object are shared by the
 * whole process, so tests that change them put them back in finally blocks. Modal dialogs are
 * handled by WithDialog, whose WinForms timer ticks inside the dialog's message loop so it can act
 * before ShowDialog returns.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using solroVo.WebDevHelper.UserInterface.HttpTools;
using solroVo.WebDevHelper.UserInterface.Tasks;
using Xunit;

namespace solroVo.WebDevHelper.UserInterface.Tests
{
    public sealed class UserInterfaceTests
    {
        /// <summary>
        /// Shared by several tests. Its __asptrace element gives the document trace content.
        /// </summary>
        private static readonly TestDocument AspNetDocument = new TestDocument()
            .AddElement("__asptrace", "innerHTML", "<table>trace</table>");

        static UserInterfaceTests()
        {
            // A .DEVINFO cookie with both flags set; with detection on, the first test expects
            // both the debugging and the trace alert.
            AspNetDocument.Cookie = "a=b; .DEVINFO=[debug][trace][./]";
        }

        /// <summary>
        /// Runs show, which opens a modal dialog, and hands that dialog (the newest open form) to act once it is up;
        /// the dialog is closed afterwards if act left it open.
        /// </summary>
        internal static void WithDialog(Action show, Action<Form> act)
        {
            // This is a System.Windows.Forms timer, so Tick runs on the UI thread, including
            // inside the message loop of a modal dialog.
            using (Timer timer = new Timer())
            {
                timer.Interval = 100;
                timer.Tick += delegate
                {
                    // Polls every 100 ms until the newest open form is a visible modal dialog;
                    // earlier ticks do nothing.
                    Form form = Application.OpenForms[Application.OpenForms.Count - 1];
                    if (form.Modal && form.Visible)
                    {
                        // The timer stops before act runs, so a nested WithDialog inside act is
                        // not answered again by this handler.
                        timer.Stop();
                        act(form);
                        // Closing a dialog that act left open lets show return, so the test does
                        // not hang.
                        if (form.Visible)
                        {
                            form.Close();
                        }
                    }
                };
                timer.Start();
                // show blocks until the dialog closes; the using block then disposes the timer.
                show();
            }
        }

        /// <summary>
        /// Returns whatever Items holds, so a test can swap items and call UpdateTasks again.
        /// </summary>
        private sealed class TestTaskList : TaskList
        {
            public TaskItem[] Items;

            public string Secret
            {
                // This is the value behind the protected "Secret" task. The task panel test
                // asserts that this text never appears.
                get { return "abc"; }
            }

            public override ICollection GetTaskItems()
            {
                return Items;
            }
        }

        /// <summary>
        /// Returns the alert drop-down item texts in order, or an empty array when the button is
        /// hidden. Tests can then compare the no-alert case too.
        /// </summary>
        private static string[] AlertTexts(TestBar bar)
        {
            ToolStripDropDownButton alerts = bar.Get<ToolStripDropDownButton>("_alertsDropDownButton");
            if (!alerts.Visible)
            {
                return new string[0];
            }
            string[] texts = new string[alerts.DropDownItems.Count];
            for (int i = 0; i < texts.Length; i++)
            {
                texts[i] = alerts.DropDownItems[i].Text;
            }
            return texts;
        }

        [Fact]
        public void BarShowsAlertsAndClosesThroughSite()
        {
            // Detection must be on for the cookie flags to produce alerts.
            BHO.Preferences.DetectDebugTrace = true;
            using (TestBar bar = new TestBar(null))
            {
                // With no document the bar shows a single prompt.
                Assert.Equal(new string[] { "Load a Web page to start using this tool." }, AlertTexts(bar));

                bar.Site.Document = AspNetDocument;
                bar.Update();
                Assert.Equal(new string[] { "Debugging is turned on.", "Trace is turned on." }, AlertTexts(bar));
                Assert.True(bar.Get<ToolStripMenuItem>("_traceMenuItem").Enabled);

                Control caption = bar.Get<Control>("_caption");
                // A left click 8 pixels from the caption's right edge is expected to close the bar
                // through the site's CloseUI.
                typeof(Control).GetMethod("OnMouseClick", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(caption, new object[] { new MouseEventArgs(MouseButtons.Left, 1, caption.Width - 8, 5, 0) });
                Assert.True(bar.Site.Closed);
            }
        }

        [Theory]
        [InlineData("", true, false, "No ASP.NET development information available.")]
        [InlineData(".DEVINFO=[][./]", true, false, "")]
        [InlineData(".DEVINFO=[debug][trace][./]", false, true, "")]
        public void AlertsFollowDocumentAndPreferences(string cookie, bool detectDebugTrace, bool hideTrace, string expected)
        {
            // The starting values are saved so the finally block can restore and save them for
            // later tests.
            BHOPreferences preferences = BHO.Preferences;
            bool savedDetect = preferences.DetectDebugTrace;
            bool savedHide = preferences.HideTrace;
            preferences.DetectDebugTrace = detectDebugTrace;
            preferences.HideTrace = hideTrace;
            // Each case makes its own document, so the style check only sees what this bar set.
            TestDocument document = new TestDocument().AddElement("__asptrace", "innerHTML", "trace");
            document.Cookie = cookie;
            try
            {
                using (TestBar bar = new TestBar(document))
                {
                    // Case by case: an empty cookie gives the single "no information" alert. Empty
                    // flags give no alert. Both flags set with detection off give no alert, and
                    // with HideTrace the trace element is hidden.
                    Assert.Equal(expected, string.Join("|", AlertTexts(bar)));
                    // Expects display "none" on the trace element when HideTrace is set, and no
                    // display entry at all otherwise.
                    Assert.Equal(hideTrace ? "none" : null, document.Styles["__asptrace"].ContainsKey("display") ? document.Styles["__asptrace"]["display"] : null);
                }
            }
            finally
            {
                preferences.DetectDebugTrace = savedDetect;
                preferences.HideTrace = savedHide;
                preferences.Save();
            }
        }

        [Fact]
        public void ConsolesSwitchAndActOnTheSelectedOne()
        {
            using (TestBar bar = new TestBar(AspNetDocument))
            {
                ToolStripDropDownButton consoles = bar.Get<ToolStripDropDownButton>("_consoleDropDownButton");
                Assert.Equal("HTTP Logging", consoles.Text);
                Assert.True(bar.Get<ListView>("_consoleListView").Visible);

                CheckBox enabled = bar.Get<CheckBox>("_enableConsoleCheckBox");
                // Ticking the box is expected to reach the site's SetHttpLogging.
                enabled.Checked = true;
                Assert.True(bar.Site.HttpLogging);

                object logItem;
                // The log item is created through the static-backed HttpLog, outside the bar.
                Assert.Equal(Interop.S_OK, ((Interop.IBHOHttpLog)new HttpLog()).CreateLog("http://localhost/a.js", out logItem));
                ((Interop.IBHOHttpLogItem)logItem).AddMetadata("GET /a.js HTTP/1.1", 200, "HTTP/1.1 200 OK");
                ((Interop.IBHOHttpLogItem)logItem).Complete();
                // Messages are pumped until the entry shows in the list view or five seconds pass.
                DateTime end = DateTime.Now.AddSeconds(5);
                while (bar.Get<ListView>("_consoleListView").Items.Count == 0 && DateTime.Now < end)
                {
                    Application.DoEvents();
                }
                Assert.Equal(1, bar.Get<ListView>("_consoleListView").Items.Count);
                // The Clear task empties both the list view and the shared HttpLog.Logs.
                bar.ClickTask("Clear");
                Assert.Empty(bar.Get<ListView>("_consoleListView").Items);
                Assert.Empty(HttpLog.Logs);

                // The options button of the HTTP console opens a dialog with only the HTTP tab.
                WithDialog(delegate { bar.Get<ToolStripButton>("_consoleOptionsButton").PerformClick(); }, delegate(Form form)
                {
                    TabControl tabs = TestBar.Find<TabControl>(form);
                    Assert.Equal("HTTP", tabs.TabPages[0].Text);
                    Assert.Equal(1, tabs.TabPages.Count);
                });

                // The second drop-down item switches to the script console and swaps which panel
                // is visible.
                consoles.DropDownItems[1].PerformClick();
                Assert.Equal("Script Console", consoles.Text);
                Assert.True(bar.Get<Panel>("_consoleTextPanel").Visible);
                Assert.False(bar.Get<ListView>("_consoleListView").Visible);
            }
        }

        [Fact]
        public void TaskPanelMasksProtectedValuesAndPaintsAfterLosingLines()
        {
            // A protected task is expected to show masked text instead of its value.
            PropertyTaskItem secret = new PropertyTaskItem("Secret", "Secret", "Tasks");
            secret.IsProtected = true;
            TestTaskList list = new TestTaskList();
            list.Items = new TaskItem[] { secret, new MethodTaskItem("Clear", "Clear", "Tasks", null), new MethodTaskItem("Copy", "Copy", "Tasks", null) };
            TaskListCollection lists = new TaskListCollection();
            lists.Add(list);
            using (Form form = new Form())
            using (Bitmap bitmap = new Bitmap(300, 300))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                TaskPanel panel = new TaskPanel(new ServiceContainer());
                panel.Dock = DockStyle.Fill;
                form.Controls.Add(panel);
                form.Show();
                panel.UpdateTasks(lists);
                panel.PerformLayout();
                // The property has no setter, so its value shows on the read-only label.
                Assert.NotNull(TestBar.FindControl(panel, "\u25CF\u25CF\u25CF"));
                Assert.Null(TestBar.FindControl(panel, "abc"));

                // Keeps only the Clear item, then paints onto a bitmap; the test passes if
                // painting with fewer items does not throw.
                list.Items = new TaskItem[] { list.Items[1] };
                panel.UpdateTasks(lists);
                typeof(Control).GetMethod("OnPaint", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(panel, new object[] { new PaintEventArgs(graphics, panel.ClientRectangle) });
            }
        }

        [Fact]
        public void AlertsPanelHandsEachListWithMoreAlertsToThePopUpOnce()
        {
            TestTaskList list = new TestTaskList();
            // Four warnings in one list.
            list.Items = new TaskItem[4];
            for (int i = 0; i < list.Items.Length; i++)
            {
                list.Items[i] = new MessageTaskItem(MessageTaskItemType.Warning, "Alert " + i, "Alerts", null, null, null);
            }
            TaskListCollection lists = new TaskListCollection();
            lists.Add(list);
            AlertsPanel panel = new AlertsPanel(new ServiceContainer());
            panel.UpdateTasks(lists);
            // Expects the list to appear exactly once in _excessMessages.
            Assert.Equal(new TaskList[] { list }, (TaskListCollection)typeof(AlertsPanel).GetField("_excessMessages", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(panel));
        }

        [Fact]
        public void OptionsPersistPreferencesAndRejectAnInvalidFilter()
        {
            BHOPreferences saved = BHO.Preferences;
            try
            {
                // OptionsGroup.None is expected to show all three tabs.
                WithDialog(delegate { new OptionsForm(OptionsGroup.None).ShowDialog(); }, delegate(Form form)
                {
                    TabControl tabs = TestBar.Find<TabControl>(form);
                    Assert.Equal(3, tabs.TabPages.Count);
                    ((CheckBox)TestBar.FindControl(form, "Capture the full page in screenshots")).Checked = true;
                    ((CheckBox)TestBar.FindControl(form, "Hide the trace information in the page")).Checked = true;
                    ((RadioButton)TestBar.FindControl(form, "Regular expression")).Checked = true;
                    TextBox filter = TestBar.Find<TextBox>(tabs.TabPages[1]);
                    // "(" is not a valid regular expression, so OK is expected to show a message
                    // box titled BHOResources.Title and leave the form open.
                    filter.Text = "(";
                    WithDialog(delegate { ((Button)TestBar.FindControl(form, "OK")).PerformClick(); }, delegate(Form message)
                    {
                        Assert.Equal(BHOResources.Title, message.Text);
                    });
                    Assert.True(form.Visible);
                    filter.Text = @"\.aspx$";
                    ((Button)TestBar.FindControl(form, "OK")).PerformClick();
                });

                // A new preferences object reads the values back, which proves they were saved.
                BHOPreferences loaded = new BHOPreferences();
                Assert.True(loaded.ScreenshotFullPage);
                Assert.True(loaded.HideTrace);
                Assert.True(loaded.RegexHttpLogFilter);
                Assert.Equal(@"\.aspx$", loaded.HttpLogFilter);
            }
            finally
            {
                // Resets the filter and turns the two options off again before saving, so later
                // tests start from the earlier state.
                HttpLog.SetFilter(saved.HttpLogFilter, false, false);
                saved.ScreenshotFullPage = false;
                saved.HideTrace = false;
                saved.Save();
            }
        }

        [Fact]
        public void UpdateButtonShowsWhenThePreferencesKeyHoldsUpdateInformation()
        {
            // Each step opens the key anew: under Mono a key left open writes its old values back when closed.
            const string KeyName = @"Software\solroVo\WebDevHelper";
            // Setting this static field to null drops the cached preferences, so the next bar is
            // expected to read the registry anew.
            FieldInfo preferences = typeof(BHO).GetField("_preferences", BindingFlags.Static | BindingFlags.NonPublic);
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyName))
                {
                    // Any value under UpdateInformation is expected to make the update button
                    // visible.
                    key.SetValue("UpdateInformation", "Version 2");
                }
                preferences.SetValue(null, null);
                using (TestBar bar = new TestBar(null))
                {
                    ToolStripButton update = bar.Get<ToolStripButton>("_updateButton");
                    Assert.True(update.Visible);
                    WithDialog(delegate { update.PerformClick(); }, delegate(Form message)
                    {
                        Assert.Equal(BHOResources.Title, message.Text);
                    });
                }
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyName))
                {
                    // Clicking update is expected to record UpdateCheckDate in the same key.
                    Assert.NotNull(key.GetValue("UpdateCheckDate"));
                    key.DeleteValue("UpdateInformation");
                }
                preferences.SetValue(null, null);
                using (TestBar bar = new TestBar(null))
                {
                    Assert.False(bar.Get<ToolStripButton>("_updateButton").Visible);
                }
            }
            finally
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyName))
                {
                    // Passing false means a value that is already gone does not throw.
                    key.DeleteValue("UpdateInformation", false);
                    key.DeleteValue("UpdateCheckDate", false);
                }
                preferences.SetValue(null, null);
            }
        }

        [Theory]
        [InlineData("js, .css", false, false, "http://localhost/a.css", Interop.S_OK)]
        [InlineData("js", false, false, "http://localhost/a.aspx", Interop.S_FALSE)]
        [InlineData("js", true, false, "http://localhost/a.js", Interop.S_FALSE)]
        [InlineData("js", true, false, "http://localhost/a", Interop.S_OK)]
        [InlineData("js", false, false, "a.js", Interop.E_INVALIDARG)]
        [InlineData(@"\.aspx$", false, true, "http://localhost/A.ASPX", Interop.S_OK)]
        [InlineData(@"\.aspx$", false, true, "http://localhost/a.js", Interop.S_FALSE)]
        [InlineData(@"\.aspx$", true, true, "http://localhost/a.aspx", Interop.S_FALSE)]
        [InlineData("(", false, true, "http://localhost/a.js", Interop.S_OK)]
        public void HttpLogFilterDecidesWhatIsLogged(string filter, bool exclude, bool regex, string url, int expected)
        {
            // SetFilter is expected to return false only for the invalid pattern "(".
            Assert.Equal(filter != "(", HttpLog.SetFilter(filter, exclude, regex));
            try
            {
                object logItem;
                // Cases: "js, .css" is a list, so a.css is logged. "js" does not match a.aspx, so
                // it is skipped. Exclude inverts the match. A relative URL gives E_INVALIDARG.
                // Regex matching ignores case (A.ASPX is logged). An invalid pattern logs
                // everything.
                Assert.Equal(expected, ((Interop.IBHOHttpLog)new HttpLog()).CreateLog(url, out logItem));
                // A log item comes back exactly when the result is S_OK.
                Assert.Equal(expected == Interop.S_OK, logItem != null);
            }
            finally
            {
                // Clears the filter and the shared log so the next case starts empty.
                HttpLog.SetFilter(null, false, false);
                HttpLog.Clear();
            }
        }
    }
}
