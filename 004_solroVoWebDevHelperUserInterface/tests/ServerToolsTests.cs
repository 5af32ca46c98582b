/*
 * Tests the server-side viewers: the view state token viewer, the trace viewer, the cache viewer
 * and the application restart. Inputs are built byte by byte with Bytes and handed to the viewer
 * through a TestDocument wrapped by DocInfo. Results are read back from the dialogs' private
 * fields by reflection. The cache tests answer the viewer's requests with a local HttpListener on
 * a fixed port. The restart test starts the sample site as a separate process and talks to it over
 * HTTP.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using System.Web.UI;
using System.Windows.Forms;
using solroVo.WebDevHelper.UserInterface.ServerTools;
using Xunit;

namespace solroVo.WebDevHelper.UserInterface.Tests
{
    public sealed class ServerToolsTests
    {
        /// <summary>
        /// Bytes in .NET's ObjectStateFormatter layout: each number is a byte, each string is
        /// written with its 7-bit length prefix.
        /// </summary>
        private static byte[] Bytes(params object[] parts)
        {
            // BinaryWriter writes a string as its UTF-8 bytes after a 7-bit length prefix and a
            // byte array as it stands. Anything else goes through Convert.ToByte, which throws
            // OverflowException for a value above 255.
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            foreach (object part in parts)
            {
                if (part is string)
                {
                    writer.Write((string)part);
                }
                else if (part is byte[])
                {
                    writer.Write((byte[])part);
                }
                else
                {
                    writer.Write(Convert.ToByte(part));
                }
            }
            return stream.ToArray();
        }

        private static T Field<T>(object target, string name)
        {
            // Fails with NullReferenceException when no private instance field has that name,
            // since GetField then returns null.
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        private static DocumentInformation DocInfo(string location, TestDocument document)
        {
            // The same debugging cookie is set on every document, so any cookie the caller gave
            // the document is overwritten.
            document.Cookie = ".DEVINFO=[debug][trace][./]";
            document.Location = location;
            TestSite site = new TestSite();
            site.Document = document;
            return new DocumentInformation(site, false);
        }

        private static void Pump(Func<bool> done)
        {
            // Gives up silently after ten seconds; the caller's later asserts then report the
            // condition that never came true.
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!done() && DateTime.Now < end)
            {
                // Pumps queued window messages on the test thread, so the dialog's controls can
                // change while the test waits.
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Answers each request at prefix with reply's bytes until the listener is stopped.
        /// </summary>
        private static HttpListener Serve(string prefix, Func<HttpListenerContext, byte[]> reply)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Thread server = new Thread(delegate()
            {
                try
                {
                    while (true)
                    {
                        // GetContext blocks until a request arrives and throws once Stop is
                        // called, which ends the loop through the catch below.
                        HttpListenerContext context = listener.GetContext();
                        context.Response.Close(reply(context), false);
                    }
                }
                catch (Exception)
                {
                    // The listener was stopped.
                }
            });
            // A background thread doesn't keep the test process alive if Stop is never reached.
            server.IsBackground = true;
            server.Start();
            return listener;
        }

        private static void Render(StringBuilder text, ICollection tokens, string indent)
        {
            foreach (TokenInfo token in tokens)
            {
                // Writes one line per token, depth first, with two more spaces of indent for each
                // level; this is the layout the expected strings below use.
                text.Append(indent + token.Text + "\n");
                if (token.Children != null)
                {
                    Render(text, token.Children, indent + "  ");
                }
            }
        }

        [Fact]
        public void ViewStateViewerParsesTheTokens()
        {
            byte[] state = Bytes(0xFF, 1, 0x0F,
                0x16, 5, 0x05, "abc", 0x1E, "id", 0x1F, 0, 0x19, 0x29, "My.Widget", 0x19, 0x2B, 4,
                0x14, 0x2B, 2, 2, 0x67, 0x65,
                0xAA, 0xBB);
            TestDocument document = new TestDocument().AddElement("__VIEWSTATE", "value", Convert.ToBase64String(state));
            StringBuilder tree = new StringBuilder();
            UserInterfaceTests.WithDialog(delegate { ServerTasks.ShowState(null, DocInfo("http://localhost/Default.aspx", document)); }, delegate(Form form)
            {
                Render(tree, Field<ArrayList>(form, "_tokenList"), string.Empty);
            });
            // Bytes left after the root token come out as one ViewState Hash node. The Index lines
            // show which earlier string or type each reference resolves to.
            Assert.Equal("Format Identifier: 0xFF\nVersion: 1\nPair\n  ArrayList\n    Count: 5\n"
                + "    String\n      Value: \"abc\"\n    IndexedString (Add)\n      String: \"id\"\n"
                + "    IndexedString (Reference)\n      Index: 0 -> \"id\"\n"
                + "    Type\n      Type Add\n        Name: My.Widget\n    Type\n      Type Reference\n        Index: 4 -> My.Widget\n"
                + "  Array\n    Type Reference\n      Index: 2 -> System.String\n    Count: 2\n    True\n    Empty String\n"
                + "ViewState Hash\n", tree.ToString());
        }

        [Fact]
        public void ViewStateViewerOnlyParsesBinarySerializedData()
        {
            MemoryStream payload = new MemoryStream();
            new BinaryFormatter().Serialize(payload, new Version(1, 2));
            // The length goes in as a two-byte 7-bit prefix: the low seven bits with the high bit
            // set, then the rest. For a 300-byte payload that gives 172 and 2. This assumes the
            // payload is under 16384 bytes, so the second group fits in seven bits.
            byte[] state = Bytes(0xFF, 1, 0x32, (payload.Length & 0x7F) | 0x80, payload.Length >> 7, payload.ToArray());
            TestDocument document = new TestDocument().AddElement("__VIEWSTATE", "value", Convert.ToBase64String(state));
            StringBuilder tree = new StringBuilder();
            UserInterfaceTests.WithDialog(delegate { ServerTasks.ShowState(null, DocInfo("http://localhost/Default.aspx", document)); }, delegate(Form form)
            {
                // The viewer lists the serialized blob by length only: no message is shown and
                // nothing is deserialized into _decodedObject.
                Assert.Equal(string.Empty, Field<Label>(form, "_messageLabel").Text);
                Assert.Null(Field<object>(form, "_decodedObject"));
                Render(tree, Field<ArrayList>(form, "_tokenList"), string.Empty);
            });
            Assert.Equal("Format Identifier: 0xFF\nVersion: 1\nBinary Serialized\n  Length: " + payload.Length + "\nViewState Hash\n", tree.ToString());
        }

        [Theory]
        [InlineData(typeof(ArgumentException), new object[] { 0x00, 1, 0x64 })]
        [InlineData(typeof(ArgumentException), new object[] { 0xFF, 2, 0x64 })]
        [InlineData(typeof(ArgumentException), new object[] { 0xFF, 1, 0xEE })]
        [InlineData(typeof(ArgumentOutOfRangeException), new object[] { 0xFF, 1, 0x19, 0x2B, 9 })]
        public void ViewStateParserRejectsBadData(Type exception, object[] parts)
        {
            int length;
            // Deserialize is called directly, without a dialog. The four cases change the
            // identifier, change the version, use an unknown token, and make a type reference to
            // an index that was never added.
            Assert.Throws(exception, delegate { new ObjectStateTokenDeserializer().Deserialize(Convert.ToBase64String(Bytes(parts)), out length); });
        }

        [Fact]
        public void TraceViewerShowsTheTraceText()
        {
            TestDocument document = new TestDocument().AddElement("__asptrace", "innerHTML",
                "<style>span { color:red }</style><table>\n\t<tr><th>Category</th><th>Message</th></tr>\n\t<tr><td>aspx.page</td><td>Begin&nbsp;Init &amp; Load</td></tr></table>");
            string text = null;
            UserInterfaceTests.WithDialog(delegate { ServerTasks.ShowTrace(null, DocInfo("http://localhost/Default.aspx", document)); }, delegate(Form form)
            {
                text = TestBar.Find<TextBox>(form).Text;
            });
            // The style block and the whitespace between rows are dropped. Cells are joined by
            // tabs and rows by CRLF, and entities are decoded, with &nbsp; becoming U+00A0 rather
            // than a plain space.
            Assert.Equal("Category\tMessage\r\naspx.page\tBegin\u00A0Init & Load", text);
        }

        [Theory]
        [InlineData("b|System.String|x; a||<null>", new object[] { 0xFF, 1, 0x16, 2, 0x10, 0x05, "b", 0x05, "System.String", 0x05, "x", 0x10, 0x05, "a", 0x65, 0x64 })]
        [InlineData("True", new object[] { 0xFF, 1, 0x67 })]
        [InlineData("False", new object[] { 0xFF, 1, 0x68 })]
        [InlineData("<null>", new object[] { 0xFF, 1, 0x0E, 0 })]
        [InlineData("InvalidDataException", new object[] { 0xFE, 1, 0x67 })]
        [InlineData("InvalidDataException", new object[] { 0xFF, 1, 0x16, 1, 0x0F })]
        [InlineData("InvalidDataException", new object[] { 0xFF, 1, 0x16, 1, 0x10, 0x02, 5 })]
        public void CacheViewerReadsTheModuleReply(string expected, object[] parts)
        {
            object result;
            try
            {
                // DeserializeState is private and static, so it is reached through reflection. Any
                // exception it throws comes back wrapped in TargetInvocationException and is
                // compared by the inner exception's type name.
                result = typeof(CacheForm).GetMethod("DeserializeState", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { new MemoryStream(Bytes(parts)) });
            }
            catch (TargetInvocationException ex)
            {
                result = ex.InnerException.GetType().Name;
            }
            if (result is ArrayList)
            {
                StringBuilder text = new StringBuilder();
                foreach (Triplet item in (ArrayList)result)
                {
                    // Each item is a Triplet written as First|Second|Third. The first case
                    // therefore expects a two-item list whose second item has an empty or null
                    // type and a null value.
                    text.Append((text.Length == 0 ? "" : "; ") + item.First + "|" + item.Second + "|" + (item.Third ?? "<null>"));
                }
                result = text.ToString();
            }
            // A null result, as from the null reply, is compared as "<null>".
            Assert.Equal(expected, (result ?? "<null>").ToString());
        }

        [Fact]
        public void CacheViewerListsDeletesAndRefreshes()
        {
            ArrayList requests = ArrayList.Synchronized(new ArrayList());
            HttpListener listener = Serve("http://127.0.0.1:18129/", delegate(HttpListenerContext context)
            {
                requests.Add(context.Request.Url.PathAndQuery);
                // Any request with a query string, which is how a delete names its item, gets a
                // boolean reply; every other request gets a two-entry list.
                return context.Request.Url.Query.Length != 0 ? Bytes(0xFF, 1, 0x67)
                    : Bytes(0xFF, 1, 0x16, 2, 0x10, 0x05, "Count", 0x05, "System.Int32", 0x05, "42", 0x10, 0x05, "Greeting", 0x05, "System.String", 0x05, "Hello");
            });
            try
            {
                string message = null;
                int listed = 0, afterDelete = 0, afterRefresh = 0;
                UserInterfaceTests.WithDialog(delegate { ServerTasks.ShowCache(null, DocInfo("http://127.0.0.1:18129/app/Default.aspx", new TestDocument())); }, delegate(Form form)
                {
                    // Xvfb has no window manager to activate the dialog, so the first activation, which loads the list, is raised here.
                    typeof(Form).GetMethod("OnActivated", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { EventArgs.Empty });
                    ListView list = TestBar.Find<ListView>(form);
                    Pump(delegate { return list.Items.Count != 0; });
                    listed = list.Items.Count;
                    list.Items[0].Selected = true;
                    // Deleting opens a message box, so the click runs inside a nested WithDialog
                    // that reads the box's private text field.
                    UserInterfaceTests.WithDialog(delegate { ((Button)TestBar.FindControl(form, "&Delete")).PerformClick(); }, delegate(Form box)
                    {
                        message = Field<string>(box, "msgbox_text");
                    });
                    // The deleted row is removed from the list without asking the server for the
                    // list again, so the count drops to 1 before Refresh.
                    afterDelete = list.Items.Count;
                    ((Button)TestBar.FindControl(form, "&Refresh")).PerformClick();
                    // Refresh's request is the third one. The extra DoEvents lets the list be
                    // refilled from its reply before it is counted.
                    Pump(delegate { return requests.Count == 3; });
                    Application.DoEvents();
                    afterRefresh = list.Items.Count;
                });
                // The paths keep the page's /app directory, so the handler is asked for beside the
                // page rather than at the site root.
                Assert.Equal(new object[] { "/app/DevInfo.Cache.axd", "/app/DevInfo.Cache.axd?name=Count", "/app/DevInfo.Cache.axd" }, requests.ToArray());
                Assert.Equal("The item named 'Count' was removed from cache.", message);
                Assert.Equal(new[] { 2, 1, 2 }, new[] { listed, afterDelete, afterRefresh });
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void CacheViewerReleasesRepliesItCannotRead()
        {
            // Only the listener thread touches served, and it handles one request at a time.
            int served = 0;
            // After the first list, each reply is a list of pairs, which the viewer can't read.
            HttpListener listener = Serve("http://127.0.0.1:18130/", delegate
            {
                return served++ == 0 ? Bytes(0xFF, 1, 0x16, 1, 0x10, 0x05, "Count", 0x05, "System.Int32", 0x05, "42")
                    : Bytes(0xFF, 1, 0x16, 2, 0x0F, 0x05, "a", 0x05, "b", 0x0F, 0x05, "c", 0x05, "d");
            });
            try
            {
                ArrayList messages = new ArrayList();
                UserInterfaceTests.WithDialog(delegate { ServerTasks.ShowCache(null, DocInfo("http://127.0.0.1:18130/Default.aspx", new TestDocument())); }, delegate(Form form)
                {
                    typeof(Form).GetMethod("OnActivated", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { EventArgs.Empty });
                    ListView list = TestBar.Find<ListView>(form);
                    Pump(delegate { return list.Items.Count != 0; });
                    list.Items[0].Selected = true;
                    // Every reply after the first list is a list of pairs, so each of these five
                    // clicks must end in the same message box.
                    foreach (string button in new string[] { "&Delete", "&Delete", "&Refresh", "&Refresh", "&Refresh" })
                    {
                        UserInterfaceTests.WithDialog(delegate { ((Button)TestBar.FindControl(form, button)).PerformClick(); Application.DoEvents(); }, delegate(Form box)
                        {
                            messages.Add(Field<string>(box, "msgbox_text"));
                        });
                    }
                });
                Assert.Equal(5, messages.Count);
                Assert.All(messages.ToArray(), delegate(object message) { Assert.Equal("The response contains an unexpected value.", message); });
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void RestartRestartsTheSampleSite()
        {
            // start-site.sh is found five directories above the test assembly, in the server
            // project.
            string script = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(ServerToolsTests).Assembly.Location), "../../../../../002_solroVoWebDevHelperServer/start-site.sh"));
            // setsid starts the script in its own session, so the kill below, given the negated
            // id, reaches every process the script started.
            ProcessStartInfo info = new ProcessStartInfo("setsid", "bash \"" + script + "\"");
            info.UseShellExecute = false;
            // The port matches the page URL used below.
            info.EnvironmentVariables["DEVINFO_PORT"] = "18139";
            Process site = Process.Start(info);
            try
            {
                string page = "http://127.0.0.1:18139/Default.aspx";
                WebClient client = new WebClient();
                Func<string> waitForPage = delegate
                {
                    DateTime end = DateTime.Now.AddSeconds(60);
                    while (true)
                    {
                        try
                        {
                            // The filter lets WebException through once sixty seconds have passed,
                            // so a site that never answers fails the test instead of looping
                            // forever.
                            return client.DownloadString(page);
                        }
                        catch (WebException) when (DateTime.Now < end)
                        {
                            Thread.Sleep(500);
                        }
                    }
                };
                waitForPage();
                string message = null;
                // Mono unloads the application at once, so now and then the restart's own reply is
                // lost (see the README); the restart is then asked for again.
                for (int attempt = 0; attempt < 5 && message != "The application was restarted."; attempt++)
                {
                    UserInterfaceTests.WithDialog(delegate { ServerTasks.RestartApplication(null, DocInfo(page, new TestDocument())); }, delegate(Form box)
                    {
                        message = Field<string>(box, "msgbox_text");
                    });
                    // Waits a second after each try so the site has time to come back before the
                    // next request or the final check.
                    Thread.Sleep(1000);
                }
                Assert.Equal("The application was restarted.", message);
                // A page containing __VIEWSTATE shows the site is serving its pages again after
                // the restart.
                Assert.Contains("__VIEWSTATE", waitForPage());
            }
            finally
            {
                Process.Start("kill", "-TERM -- -" + site.Id).WaitForExit();
                // Waits up to ten seconds for setsid's own process to exit after the group is
                // signalled.
                site.WaitForExit(10000);
            }
        }
    }
}
