/*
 * Runs the page tools against the fake page from CreateDocument, opened through TestBar. It covers
 * the page information dialog, the DOM inspector's tree, filters and detail lists, the
 * NameValueSet that collects attributes, and the screenshot saved as PNG. Private controls are
 * reached by reflection through Field, and dialogs are driven through
 * UserInterfaceTests.WithDialog. The screenshot test changes the shared BHO.Preferences and puts
 * the old values back in finally.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using solroVo.WebDevHelper.UserInterface.PageTools;
using Xunit;

namespace solroVo.WebDevHelper.UserInterface.Tests
{
    public sealed class PageToolsTests
    {
        /// <summary>
        /// HTML > BODY > FORM#MainForm > (INPUT#Name, INPUT); the selection is INPUT#Name.
        /// </summary>
        private static TestDocument CreateDocument()
        {
            TestNode input = new TestNode("INPUT", "Name");
            TestNode form = new TestNode("FORM", "MainForm", input, new TestNode("INPUT", null));
            // Each attribute is a name, a value and a flag, "1" for specified and "0" for not. The
            // __wdhUniqueID attribute is expected not to appear in the inspector.
            form.Attributes.Add(new string[] { "id", "MainForm", "1" });
            form.Attributes.Add(new string[] { "title", "", "0" });
            form.Attributes.Add(new string[] { "__wdhUniqueID", "7", "1" });
            form.Style["color"] = "red";
            form.Markup = "<form id=\"MainForm\"></form>";
            TestDocument document = new TestDocument();
            document.Title = "Test page";
            document.Charset = "utf-8";
            // The page size of 300 x 400 and the view size of 200 x 100 set the screenshot sizes
            // checked in the last test.
            document.PageSize = new Size(300, 400);
            document.ViewSize = new Size(200, 100);
            document.Nodes.Add(new TestNode("HTML", null, new TestNode("BODY", null, form)));
            document.Selection.Add(input);
            return document;
        }

        private static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        private static string[] NodeTexts(TreeNodeCollection nodes)
        {
            List<string> texts = new List<string>();
            foreach (TreeNode node in nodes)
            {
                texts.Add(node.Text);
            }
            return texts.ToArray();
        }

        [Fact]
        public void PageInformationShowsWhatTheDocumentGives()
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            TestDocument document = CreateDocument();
            document.ViewSize = Size.Empty;
            using (TestBar bar = new TestBar(document))
            {
                UserInterfaceTests.WithDialog(() => bar.Get<ToolStripMenuItem>("_pageInfoMenuItem").PerformClick(), dialog =>
                {
                    foreach (ListViewItem item in Field<ListView>(dialog, "_infoListView").Items)
                    {
                        values[item.Text] = item.SubItems[1].Text;
                    }
                });
            }
            Assert.Equal("Test page", values["Title"]);
            Assert.Equal("localhost", values["Domain"]);
            Assert.Equal("utf-8", values["Charset"]);
            Assert.Equal("300 x 400", values["Page Size"]);
            // The document can't give these.
            Assert.Equal(string.Empty, values["Referrer"]);
            Assert.Equal(string.Empty, values["View Size"]);
        }

        [Fact]
        public void DomInspectorShowsNodesAndTheSelectedNodesDetails()
        {
            TestDocument document = CreateDocument();
            using (TestBar bar = new TestBar(document))
            {
                bar.Get<ToolStripMenuItem>("_pageInspectorMenuItem").PerformClick();
                Form inspector = bar.Get<Form>("_pageInspectorForm");
                TreeView tree = Field<TreeView>(inspector, "_nodesTreeView");
                // Only HTML shows at the top level; BODY appears under it once the node is
                // expanded.
                Assert.Equal(new string[] { "<HTML>" }, NodeTexts(tree.Nodes));
                tree.Nodes[0].Expand();
                Assert.Equal(new string[] { "<BODY>" }, NodeTexts(tree.Nodes[0].Nodes));

                // As the test uses them, filter type 1 finds nodes by tag name and lists every
                // match flat, while type 0 with MainForm finds the form by its id. A node's text
                // shows its id only when it has one.
                Field<ComboBox>(inspector, "_filterTypeComboBox").SelectedIndex = 1;
                Field<TextBox>(inspector, "_filterTextBox").Text = "INPUT";
                Field<Button>(inspector, "_findButton").PerformClick();
                Assert.Equal(new string[] { "<INPUT id=\"Name\">", "<INPUT>" }, NodeTexts(tree.Nodes));

                Field<ComboBox>(inspector, "_filterTypeComboBox").SelectedIndex = 0;
                Field<TextBox>(inspector, "_filterTextBox").Text = "MainForm";
                Field<Button>(inspector, "_findButton").PerformClick();
                tree.SelectedNode = tree.Nodes[0];
                ListView attributes = Field<ListView>(inspector, "_attributesListView");
                // Of the form's three attributes, __wdhUniqueID is left out, and only the
                // specified id is bold.
                Assert.Equal(2, attributes.Items.Count);
                Assert.True(attributes.Items[0].Text == "id" && attributes.Items[0].Font.Bold);
                Assert.True(attributes.Items[1].Text == "title" && !attributes.Items[1].Font.Bold);
                Assert.Equal("red", Field<ListView>(inspector, "_styleListView").Items[0].SubItems[1].Text);
                Assert.Equal("<form id=\"MainForm\"></form>", Field<TextBox>(inspector, "_markupTextBox").Text);
                Assert.Equal(0, Field<ListView>(inspector, "_layoutListView").Items.Count);

                Field<CheckBox>(inspector, "_highlightCheckBox").Checked = true;
                // Children[0].Children[0] is the FORM under HTML and BODY, so turning highlighting
                // on is expected to hand that node's UniqueID to the document.
                Assert.Equal(document.Nodes[0].Children[0].Children[0].UniqueID, document.Highlighted);

                // Parents lists the selected form's ancestors without the form itself; Selection
                // lists the document's selected INPUT#Name.
                Field<Button>(inspector, "_parentsButton").PerformClick();
                Assert.Equal(new string[] { "<HTML>", "<BODY>" }, NodeTexts(tree.Nodes));
                Field<Button>(inspector, "_selectionButton").PerformClick();
                Assert.Equal(new string[] { "<INPUT id=\"Name\">" }, NodeTexts(tree.Nodes));

                // A new page shows its own nodes.
                document.Nodes[0] = new TestNode("HTML", "next");
                // Update on the bar refreshes the inspector that is already open, without
                // reopening it.
                bar.Update();
                Assert.Equal(new string[] { "<HTML id=\"next\">" }, NodeTexts(tree.Nodes));

                // A close that a Closing handler cancels leaves the inspector open and known to the bar.
                CancelEventHandler cancel = delegate(object sender, CancelEventArgs e) { e.Cancel = true; };
                // The handler is removed again after one cancelled close, so the second Close
                // really closes the form.
                inspector.Closing += cancel;
                inspector.Close();
                inspector.Closing -= cancel;
                Assert.Same(inspector, bar.Get<Form>("_pageInspectorForm"));
                inspector.Close();
            }
        }

        [Theory]
        [InlineData("id=a/1", "id=a*")]
        [InlineData("title=/0", "title=")]
        [InlineData("__wdhUniqueID=7/1", "")]
        [InlineData("x__wdh=1/0", "x__wdh=1")]
        [InlineData("id=a/1;id=b/0", "id=b*")]
        [InlineData("id=a/0;id=b/1", "id=b*")]
        public void NameValueSetSkipsWdhNamesAndKeepsSpecifiedNames(string added, string expected)
        {
            NameValueSet set = new NameValueSet();
            foreach (string item in added.Split(';'))
            {
                // Each case is a ;-separated list of name=value/flag items, and AddItem returns 0
                // for each.
                string[] parts = item.Split('=', '/');
                Assert.Equal(0, ((Interop.IBHONameValueSet)set).AddItem(parts[0], parts[1], int.Parse(parts[2])));
            }
            // Only names starting with __wdh are dropped, so x__wdh stays. A repeated name keeps
            // the later value, and a name is marked specified, shown as *, if any of its adds had
            // flag 1.
            List<string> items = new List<string>();
            foreach (string name in set.Items.Keys)
            {
                items.Add(name + "=" + set.Items[name] + (set.IsSpecified(name) ? "*" : ""));
            }
            Assert.Equal(expected, string.Join(";", items));
        }

        [Theory]
        [InlineData(false, 100, 200, 100)]
        [InlineData(true, 50, 150, 200)]
        public void ScreenshotSavesThePageAsPngAtTheScale(bool fullPage, int scale, int width, int height)
        {
            // The file name carries the scale, so the two cases use different files. The old file
            // is deleted first, and File.Delete does nothing for a missing file.
            string path = Path.Combine(Path.GetTempPath(), "PageToolsTests-" + scale + ".png");
            File.Delete(path);
            // The preferences object is shared, so the current full-page and scale settings are
            // saved here and restored after the capture.
            BHOPreferences preferences = BHO.Preferences;
            bool savedFullPage = preferences.ScreenshotFullPage;
            int savedScale = preferences.ScreenshotScale;
            using (TestBar bar = new TestBar(CreateDocument()))
            {
                try
                {
                    preferences.ScreenshotFullPage = fullPage;
                    preferences.ScreenshotScale = scale;
                    UserInterfaceTests.WithDialog(() => bar.Get<ToolStripMenuItem>("_captureScreenshotMenuItem").PerformClick(), dialog =>
                    {
                        // The save dialog offers the page title as the file name.
                        TestBar.FindControl(dialog, "Test page").Text = path;
                        ((Button)TestBar.FindControl(dialog, "Save")).PerformClick();
                    });
                }
                finally
                {
                    preferences.ScreenshotFullPage = savedFullPage;
                    preferences.ScreenshotScale = savedScale;
                }
                // The site is expected to have been told 1 for a full-page capture and 0 for the
                // view, and to have finished capturing.
                Assert.Equal(fullPage ? 1 : 0, bar.Site.CaptureFullPage);
                Assert.False(bar.Site.Capturing);
            }
            using (Bitmap image = new Bitmap(path))
            {
                Assert.Equal(ImageFormat.Png, image.RawFormat);
                // The size is the captured area times the scale: the 200 x 100 view at 100% stays
                // 200 x 100, and the 300 x 400 page at 50% gives 150 x 200.
                Assert.Equal(new Size(width, height), image.Size);
                Assert.Equal(Color.Red.ToArgb(), image.GetPixel(width / 2, height / 2).ToArgb());
            }
            File.Delete(path);
        }
    }
}
