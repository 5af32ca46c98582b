/*
 * Runs the bar under test without the native side. TestSite answers the site interface from plain
 * fields (Document, Closed, HttpLogging). TestDocument keeps element attributes and inline styles
 * in dictionaries keyed by element id. TestBar creates a shown form, initialises the bar against
 * the site and the form's handle, docks it and pushes a first Update. Tests then change
 * Site.Document and call Update again so the bar reads the document anew. Private bar parts are
 * reached by field name through reflection, and controls are found by text or type by walking the
 * control tree.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using solroVo.WebDevHelper.UserInterface;
using Xunit;

// The bar and the HTTP log keep static state (preferences, the log), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace solroVo.WebDevHelper.UserInterface.Tests
{
    /// <summary>
    /// The tests' own host site for the bar, playing the native helper object.
    /// </summary>
    internal sealed partial class TestSite : Interop.IBHOUserInterfaceSite
    {
        /// <summary>
        /// The literal is above int.MaxValue, so unchecked is needed for the cast to wrap it to the
        /// negative HRESULT value.
        /// </summary>
        public const int E_NOTIMPL = unchecked((int)0x80004001);

        /// <summary>
        /// When this is null, GetDocument fails and TestBar.Update passes 0 to the bar.
        /// </summary>
        public TestDocument Document;
        public bool Closed;
        public bool HttpLogging;

        int Interop.IBHOUserInterfaceSite.CloseUI()
        {
            Closed = true;
            return Interop.S_OK;
        }

        int Interop.IBHOUserInterfaceSite.UpdateFocusUI(int fFocus)
        {
            // Focus and modeless requests are ignored; both always succeed.
            return Interop.S_OK;
        }

        int Interop.IBHOUserInterfaceSite.EnableModelessUI(int fEnable)
        {
            return Interop.S_OK;
        }

        int Interop.IBHOUserInterfaceSite.GetDocument(out Interop.IBHODocument ppDocument)
        {
            ppDocument = Document;
            // The out value is assigned even on failure, so a null document comes back together
            // with E_FAIL.
            return (Document != null) ? Interop.S_OK : Interop.E_FAIL;
        }

        int Interop.IBHOUserInterfaceSite.GetHttpLogging(out int fEnabled)
        {
            fEnabled = HttpLogging ? 1 : 0;
            return Interop.S_OK;
        }

        int Interop.IBHOUserInterfaceSite.SetHttpLogging(int fEnable)
        {
            // Any non-zero value counts as enabled.
            HttpLogging = (fEnable != 0);
            return Interop.S_OK;
        }
    }

    /// <summary>
    /// The tests' own document: elements by id with their attributes ("innerHTML" for content)
    /// and inline style.
    /// </summary>
    internal sealed partial class TestDocument : Interop.IBHODocument
    {
        public string Title = string.Empty;
        public string Cookie = string.Empty;
        /// <summary>
        /// GetDomain takes the host from this, so the default gives "localhost". A relative value
        /// would make the Uri constructor throw.
        /// </summary>
        public string Location = "http://localhost/app/Default.aspx";
        /// <summary>
        /// Elements and Styles use the same ids. AddElement creates both entries together, so style
        /// calls on an added element find it.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> Elements = new Dictionary<string, Dictionary<string, string>>();
        public Dictionary<string, Dictionary<string, string>> Styles = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// Adds a new element or overwrites one attribute of an existing one. It returns this so
        /// calls can be chained, as in the tests' static document.
        /// </summary>
        public TestDocument AddElement(string id, string name, string value)
        {
            if (!Elements.ContainsKey(id))
            {
                Elements[id] = new Dictionary<string, string>();
                Styles[id] = new Dictionary<string, string>();
            }
            Elements[id][name] = value;
            return this;
        }

        int Interop.IBHODocument.GetTitle(out string title)
        {
            title = Title;
            return Interop.S_OK;
        }

        int Interop.IBHODocument.GetCookie(out string cookie)
        {
            cookie = Cookie;
            return Interop.S_OK;
        }

        int Interop.IBHODocument.GetLocation(out string location)
        {
            location = Location;
            return Interop.S_OK;
        }

        int Interop.IBHODocument.GetDomain(out string domain)
        {
            domain = new Uri(Location).Host;
            return Interop.S_OK;
        }

        int Interop.IBHODocument.GetAttribute(string bstrID, string bstrName, out string bstrValue)
        {
            bstrValue = null;
            if (!Elements.ContainsKey(bstrID))
            {
                return Interop.E_FAIL;
            }
            // There are three outcomes. An unknown id gives E_FAIL. A known id without that
            // attribute gives S_FALSE with a null value. Otherwise the call gives S_OK.
            return Elements[bstrID].TryGetValue(bstrName, out bstrValue) ? Interop.S_OK : Interop.S_FALSE;
        }

        int Interop.IBHODocument.SetAttribute(string bstrID, string bstrName, string bstrValue)
        {
            if (!Elements.ContainsKey(bstrID))
            {
                return Interop.E_FAIL;
            }
            // Only elements added beforehand can be written; new attribute names are created on
            // the fly.
            Elements[bstrID][bstrName] = bstrValue;
            return Interop.S_OK;
        }

        int Interop.IBHODocument.GetStyleAttribute(string bstrID, string bstrName, out string bstrValue)
        {
            bstrValue = null;
            if (!Styles.ContainsKey(bstrID))
            {
                return Interop.E_FAIL;
            }
            // Follows the same rules as GetAttribute, but reads the inline style entries that
            // SetStyleAttribute fills.
            return Styles[bstrID].TryGetValue(bstrName, out bstrValue) ? Interop.S_OK : Interop.S_FALSE;
        }

        int Interop.IBHODocument.SetStyleAttribute(string bstrID, string bstrName, string bstrValue)
        {
            if (!Styles.ContainsKey(bstrID))
            {
                return Interop.E_FAIL;
            }
            Styles[bstrID][bstrName] = bstrValue;
            return Interop.S_OK;
        }
    }

    /// <summary>
    /// Creates the bar in a form as the native side does, and finds its parts by name.
    /// </summary>
    internal sealed class TestBar : IDisposable
    {
        public readonly TestSite Site;
        public readonly BHOUserInterface Bar;
        public readonly Form Form;

        /// <summary>
        /// The test fails at once unless Initialize answers S_OK. The bar is docked and added to
        /// the form only after it is initialised.
        /// </summary>
        public TestBar(TestDocument document)
        {
            Site = new TestSite();
            Site.Document = document;
            Form = new Form();
            Form.Show();
            Bar = new BHOUserInterface();
            IntPtr hwnd;
            Assert.Equal(Interop.S_OK, ((Interop.IBHOUserInterface)Bar).Initialize(Site, Form.Handle, out hwnd));
            Bar.Dock = DockStyle.Fill;
            Form.Controls.Add(Bar);
            // The first Update makes the bar reflect the starting document before any assertion
            // runs.
            Update();
        }

        /// <summary>
        /// Passes 1 when the site has a document and 0 otherwise. DoEvents then processes pending
        /// window messages so UI changes are in place before the caller asserts.
        /// </summary>
        public void Update()
        {
            ((Interop.IBHOUserInterface)Bar).Update(Site.Document != null ? 1 : 0);
            Application.DoEvents();
        }

        public T Get<T>(string fieldName)
        {
            // Reads a private instance field of the bar by name. A misspelt name gives a null
            // FieldInfo and a NullReferenceException, and a wrong T fails the cast.
            return (T)typeof(BHOUserInterface).GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Bar);
        }

        /// <summary>
        /// Clicks the task panel's link or button with this text.
        /// </summary>
        public void ClickTask(string text)
        {
            // Only enabled controls match, so a disabled task with the same text is skipped.
            Control task = FindControl(Get<Control>("_taskPanel"), text);
            if (task is LinkLabel)
            {
                // LinkLabel has no public click method, so the protected OnLinkClicked is invoked
                // with the label's first link to raise LinkClicked.
                typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(task, new object[] { new LinkLabelLinkClickedEventArgs(((LinkLabel)task).Links[0]) });
            }
            else
            {
                ((Button)task).PerformClick();
            }
        }

        /// <summary>
        /// Searches depth first in child order and returns the first enabled control whose Text
        /// matches exactly, or null. The children of a disabled match are still searched. The
        /// parent itself is never tested.
        /// </summary>
        public static Control FindControl(Control parent, string text)
        {
            foreach (Control control in parent.Controls)
            {
                if (control.Text == text && control.Enabled)
                {
                    return control;
                }
                Control found = FindControl(control, text);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first descendant assignable to T, depth first, or null. A match found at one
        /// level is returned before its children are searched.
        /// </summary>
        public static T Find<T>(Control parent) where T : Control
        {
            foreach (Control control in parent.Controls)
            {
                T found = (control as T) ?? Find<T>(control);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// The bar is closed through its interface before the form that holds it is disposed.
        /// </summary>
        public void Dispose()
        {
            ((Interop.IBHOUserInterface)Bar).Close();
            Form.Dispose();
        }
    }
}
