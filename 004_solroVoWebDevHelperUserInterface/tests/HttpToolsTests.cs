/*
 * Drives the HTTP logging tools from the native side inward. Log feeds each request through
 * IBHOHttpLog and IBHOHttpLogItem in the native helper's call order, and the tests then read the
 * console list, the details form's viewers, the parsed request data and the binary check. Two
 * tests call the JSON reader and the partial rendering parser directly. Logged items collect in
 * the static HttpLog.Logs, so every test that logs clears it in a finally block and the next test
 * starts with an empty log.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using solroVo.WebDevHelper.UserInterface.HttpTools;
using Xunit;

namespace solroVo.WebDevHelper.UserInterface.Tests
{
    public sealed class HttpToolsTests
    {
        /// <summary>
        /// Encodes a 1 by 1 bitmap as PNG. This gives the image cases real binary bytes, whose
        /// first byte, 0x89, is outside the text range.
        /// </summary>
        private static byte[] PngBytes()
        {
            using (Bitmap bitmap = new Bitmap(1, 1))
            {
                MemoryStream stream = new MemoryStream();
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Logs one request through IBHOHttpLog / IBHOHttpLogItem as the native helper does, the
        /// request data and each response chunk handed over in unmanaged memory.
        /// </summary>
        private static HttpLogItem Log(string url, string requestHeaders, string responseHeaders, string requestData, params byte[][] chunks)
        {
            object created;
            // CreateLog hands back the item as an object. It is used here as IBHOHttpLogItem and
            // returned at the end as the HttpLogItem the tests inspect.
            Assert.Equal(Interop.S_OK, ((Interop.IBHOHttpLog)new HttpLog()).CreateLog(url, out created));
            Interop.IBHOHttpLogItem item = (Interop.IBHOHttpLogItem)created;
            item.Start();
            item.Connect();
            item.AddMetadata(requestHeaders, 200, responseHeaders);
            // A null requestData skips AddRequestData altogether, so GET-style cases log no
            // request body.
            if (requestData != null)
            {
                Pass(item.AddRequestData, Encoding.ASCII.GetBytes(requestData));
            }
            foreach (byte[] chunk in chunks)
            {
                Pass(item.AddResponseData, chunk);
            }
            item.Complete();
            return (HttpLogItem)created;
        }

        /// <summary>
        /// Copies the bytes into unmanaged memory, hands add the pointer and length, and frees the
        /// memory in finally as soon as add returns. The log item therefore has to take its own
        /// copy during the call.
        /// </summary>
        private static void Pass(Func<IntPtr, int, int> add, byte[] data)
        {
            IntPtr buffer = Marshal.AllocHGlobal(data.Length);
            try
            {
                Marshal.Copy(data, 0, buffer, data.Length);
                add(buffer, data.Length);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// Reads a non-public instance field by name through reflection. A wrong name makes
        /// GetField return null, and the read then fails.
        /// </summary>
        private static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        /// <summary>
        /// Joins the texts of the details form's viewer combo box items with commas. No viewers
        /// give an empty string, as in the image/png case with a parameter.
        /// </summary>
        private static string ViewerNames(HttpLogForm form)
        {
            List<string> names = new List<string>();
            foreach (object viewer in Field<ComboBox>(form, "_viewerComboBox").Items)
            {
                names.Add(viewer.ToString());
            }
            return string.Join(",", names.ToArray());
        }

        [Fact]
        public void LoggedRequestsAppearInTheConsoleAndOpenInDetails()
        {
            using (TestBar bar = new TestBar(new TestDocument()))
            {
                try
                {
                    bar.Get<CheckBox>("_enableConsoleCheckBox").Checked = true;
                    Assert.True(bar.Site.HttpLogging);

                    Log("http://localhost/app/Default.aspx", "GET /app/Default.aspx HTTP/1.1\r\n", "HTTP/1.1 200 OK\r\nContent-Type: text/html\r\n\r\n", null, Encoding.ASCII.GetBytes("<html></html>"));
                    Log("http://localhost/app/data.json", "GET /app/data.json HTTP/1.1\r\n", "HTTP/1.1 200 OK\r\nContent-Type: application/json\r\n\r\n", null, Encoding.ASCII.GetBytes("{\"a\":"), Encoding.ASCII.GetBytes("[1,2]}"));

                    ListView listView = bar.Get<ListView>("_consoleListView");
                    // The console list is not required to hold both items right after logging, so
                    // the test pumps messages with DoEvents for up to 5 seconds until both show.
                    DateTime end = DateTime.Now.AddSeconds(5);
                    while (listView.Items.Count < 2 && DateTime.Now < end)
                    {
                        Application.DoEvents();
                    }
                    Assert.Equal(2, listView.Items.Count);
                    Assert.Equal("http://localhost/app/data.json", listView.Items[1].Text);
                    Assert.Equal("200", listView.Items[1].SubItems[1].Text);
                    // Column 3 is expected to hold the response size summed over both chunks: 5
                    // bytes of {"a": plus 6 of [1,2]} gives 11.
                    Assert.Equal("11", listView.Items[1].SubItems[3].Text);

                    listView.Items[1].Selected = true;
                    // Show Details opens on the selected second request. Its JSON content type
                    // adds the JSON viewer and makes it the starting view, and Previous then moves
                    // to the first request, which offers only Text.
                    UserInterfaceTests.WithDialog(delegate { bar.ClickTask("Show Details..."); }, delegate(Form form)
                    {
                        Assert.Equal("Text,JSON", ViewerNames((HttpLogForm)form));
                        Assert.IsType<JsonView>(Field<Control>(form, "_currentView"));
                        Field<Button>(form, "_previousButton").PerformClick();
                        Assert.Equal("http://localhost/app/Default.aspx", Field<TextBox>(form, "_urlTextBox").Text);
                        Assert.Equal("Text", ViewerNames((HttpLogForm)form));
                        Assert.Equal("<html></html>", Field<Control>(form, "_currentView").Text);
                    });
                    Assert.True(listView.Items[0].Selected);

                    // Delete removes the selected first request from both the list view and the
                    // static HttpLog.Logs.
                    bar.ClickTask("Delete");
                    Assert.Equal("http://localhost/app/data.json", listView.Items[0].Text);
                    Assert.Equal(1, HttpLog.Logs.Count);
                }
                finally
                {
                    HttpLog.Clear();
                }
            }
        }

        [Fact]
        public void JsonReaderReadsOneValueIntoPlainValues()
        {
            // One reader holds two values in a row. Each ReadValue reads one value and leaves the
            // rest, and a third call at the end of the input throws FormatException.
            JsonReader reader = new JsonReader(new StringReader(" {\"a\": [1, -2.5e1, true, false, null], \"b\": {\"c\": \"q\\u0041\"}} [2]"));
            Dictionary<string, object> value = Assert.IsType<Dictionary<string, object>>(reader.ReadValue());

            Assert.Equal(new object[] { 1L, -25.0, true, false, null }, ((ArrayList)value["a"]).ToArray());
            Assert.Equal("qA", ((Dictionary<string, object>)value["b"])["c"]);
            Assert.Equal(new object[] { 2L }, ((ArrayList)reader.ReadValue()).ToArray());
            Assert.Throws<FormatException>(delegate { reader.ReadValue(); });
            Assert.Throws<FormatException>(delegate { new JsonReader(new StringReader("[1 2]")).ReadValue(); });
        }

        [Fact]
        public void PartialRenderingResponseSplitsIntoItsParts()
        {
            // Each part is length|type|id|content|, and the length counts the content's
            // characters. So 5 takes a|b|c with its bars, and 0 gives an empty content.
            List<PartialRenderingItem> items = PartialRenderingView.ParseResponse("5|updatePanel|UP1|a|b|c|0|hiddenField|__EVENTTARGET||");

            Assert.Equal(2, items.Count);
            Assert.Equal("updatePanel", items[0].Type);
            Assert.Equal("UP1", items[0].ID);
            Assert.Equal("a|b|c", items[0].Content);
            Assert.Equal("__EVENTTARGET", items[1].ID);
            Assert.Equal(string.Empty, items[1].Content);
        }

        /// <summary>
        /// Counting from 0, the last case's text starting at character 2, updatePanel, has no '|'
        /// after it.
        /// </summary>
        [Theory]
        [InlineData("x|updatePanel|UP1|a|", "'x' is not a valid length.")]
        [InlineData("9|updatePanel|UP1|abc|", "The content of 'UP1' is not 9 characters long followed by '|'.")]
        [InlineData("3|updatePanel", "Missing '|' after the text at character 2.")]
        public void PartialRenderingRejectsOtherText(string response, string message)
        {
            Assert.Equal(message, Assert.Throws<FormatException>(delegate { PartialRenderingView.ParseResponse(response); }).Message);
        }

        /// <summary>
        /// Text is offered for any non-binary response, and JSON is added for application/json or
        /// text/json, even with a charset. A binary image/png gets Image alone, and the request
        /// header x-microsoftajax: Delta=true adds Partial Rendering. Header names count only in
        /// the exact case used in these cases, and image/png with a parameter gets no viewer.
        /// </summary>
        [Theory]
        [InlineData("", "Content-Type: text/html", false, "Text")]
        [InlineData("", "Content-Type: application/json; charset=utf-8", false, "Text,JSON")]
        [InlineData("", "Content-Type: text/json", false, "Text,JSON")]
        [InlineData("", "content-type: application/json", false, "Text")]
        [InlineData("", "Content-Type: image/png", true, "Image")]
        [InlineData("", "Content-Type: image/png; name=a.png", true, "")]
        [InlineData("x-microsoftajax: Delta=true", "Content-Type: text/plain", false, "Text,Partial Rendering")]
        [InlineData("X-MicrosoftAjax: Delta=true", "Content-Type: text/plain", false, "Text")]
        public void ViewersChooseByContentTypeAndRequestHeader(string requestHeader, string contentType, bool binary, string viewers)
        {
            try
            {
                // The body 1|x|y|z| is itself a well-formed partial rendering part, so only the
                // request header decides that viewer.
                HttpLogItem item = Log("http://localhost/a", "POST /a HTTP/1.1\r\n" + requestHeader + "\r\n", "HTTP/1.1 200 OK\r\n" + contentType + "\r\n", null, binary ? PngBytes() : Encoding.ASCII.GetBytes("1|x|y|z|"));
                ListView listView = new ListView();
                listView.Items.Add(new ListViewItem("http://localhost/a")).Tag = item;
                using (HttpLogForm form = new HttpLogForm(listView))
                {
                    Assert.Equal(viewers, ViewerNames(form));
                }
            }
            finally
            {
                HttpLog.Clear();
            }
        }

        /// <summary>
        /// Request data is split on &amp; and =, with both %20 and + unescaped to a space. A
        /// __VIEWSTATE value is shown only by its length after unescaping; %2F counts as 1
        /// character, for 6 in all. A pair without exactly one = leaves no items at all.
        /// </summary>
        [Theory]
        [InlineData("a=1&b=x%20y+z", "a,1,b,x y z")]
        [InlineData("__VIEWSTATE=%2FwEPDw&c=", "__VIEWSTATE,... (6 characters),c,")]
        [InlineData("a=1&b", "")]
        [InlineData("a=1=2", "")]
        public void RequestDataParsesIntoNamesAndValues(string data, string items)
        {
            try
            {
                HttpLogItem item = Log("http://localhost/a", "POST /a HTTP/1.1\r\n", "HTTP/1.1 200 OK\r\n", data);
                Assert.Equal(data, item.RequestData);
                Assert.Equal(items, string.Join(",", new ArrayList(item.RequestDataItems).ToArray()));
            }
            finally
            {
                HttpLog.Clear();
            }
        }

        /// <summary>
        /// Only the first 16 bytes of the first chunk decide; tab, CR, LF and 32 to 127 are text.
        /// </summary>
        [Theory]
        [InlineData("48 65 6C 6C 6F 09 0D 0A 7F", "", false)]
        [InlineData("89 50 4E 47", "", true)]
        [InlineData("41 00", "", true)]
        [InlineData("41 41 41 41 41 41 41 41 41 41 41 41 41 41 41 41 00", "", false)]
        [InlineData("41 41", "00 80", false)]
        public void ResponseIsBinaryWhenItsFirstBytesAreNotText(string first, string second, bool binary)
        {
            try
            {
                string[] hexChunks = (second.Length == 0) ? new string[] { first } : new string[] { first, second };
                byte[][] chunks = Array.ConvertAll(hexChunks, delegate(string chunk)
                {
                    return Array.ConvertAll(chunk.Split(' '), delegate(string hex) { return Convert.ToByte(hex, 16); });
                });
                // The Content-Length of 4 does not limit what is kept. The check below expects
                // every byte of every chunk, 9 in the first case.
                HttpLogItem item = Log("http://localhost/a", "GET /a HTTP/1.1\r\n", "HTTP/1.1 200 OK\r\nContent-Length: 4\r\n\r\n", null, chunks);
                Assert.Equal(binary, item.IsBinaryResponse);
                Assert.Equal((first + " " + second).Trim().Split(' ').Length, item.ResponseBytes.Length);
            }
            finally
            {
                HttpLog.Clear();
            }
        }
    }
}
