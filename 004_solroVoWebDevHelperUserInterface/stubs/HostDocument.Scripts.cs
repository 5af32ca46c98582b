// The stand-in host's document: the page's script objects (see HostDocument.cs). Where Internet
// Explorer gives the page's script window as an IDispatch object, this gives the globals the
// page's scripts defined in Jint as a managed object whose properties TypeDescriptor reads.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using HtmlAgilityPack;
using Jint.Native;
using Jint.Native.Object;

namespace solroVo.WebDevHelper.Host
{
    internal sealed partial class HostDocument
    {
        /// <summary>
        /// The page's JavaScript in document order, by name (the src URL, or the page URL and the
        /// block's number for inline script) with its text; a src script's text is taken from
        /// sources, by absolute URL.
        /// </summary>
        internal List<KeyValuePair<string, string>> GetScripts(Dictionary<string, string> sources)
        {
            List<KeyValuePair<string, string>> scripts = new List<KeyValuePair<string, string>>();
            HtmlNodeCollection nodes = _html.DocumentNode.SelectNodes("//script");
            if (nodes != null)
            {
                int inlineCount = 0;
                foreach (HtmlNode node in nodes)
                {
                    string type = node.GetAttributeValue("type", string.Empty) + node.GetAttributeValue("language", string.Empty);
                    if (type.Length != 0 && !Regex.IsMatch(type, "javascript|jscript|ecmascript", RegexOptions.IgnoreCase))
                    {
                        continue;
                    }
                    string src = node.GetAttributeValue("src", null);
                    if (src == null)
                    {
                        inlineCount++;
                        scripts.Add(new KeyValuePair<string, string>(_response.ResponseUri.AbsoluteUri + " (script " + inlineCount + ")", node.InnerHtml));
                    }
                    else
                    {
                        string url = new Uri(_response.ResponseUri, HtmlEntity.DeEntitize(src)).AbsoluteUri;
                        if (sources.ContainsKey(url))
                        {
                            scripts.Add(new KeyValuePair<string, string>(url, sources[url]));
                        }
                    }
                }
            }
            return scripts;
        }

        int Interop.IBHODocument.GetScriptableObject(out object scriptableObject)
        {
            scriptableObject = null;
            if (_host.ScriptEngine == null)
            {
                return Interop.E_FAIL;
            }
            scriptableObject = new ScriptObject(_host.ScriptEngine.Global, _host.BuiltInScriptNames);
            return Interop.S_OK;
        }

        /// <summary>
        /// A script object as TypeDescriptor sees it: one property per own property of the object
        /// (leaving out the names given), read when asked. Objects (functions and arrays too) come
        /// back as ScriptObject, other values as their CLR value; the class name is the script's
        /// class (Object, Function, Array, ...).
        /// </summary>
        private sealed class ScriptObject : CustomTypeDescriptor
        {
            private ObjectInstance _instance;
            private List<string> _hiddenNames;

            public ScriptObject(ObjectInstance instance, List<string> hiddenNames)
            {
                _instance = instance;
                _hiddenNames = hiddenNames;
            }

            public override string GetClassName()
            {
                return _instance.Class;
            }

            public override PropertyDescriptorCollection GetProperties()
            {
                List<PropertyDescriptor> properties = new List<PropertyDescriptor>();
                foreach (KeyValuePair<string, Jint.Runtime.Descriptors.PropertyDescriptor> property in _instance.GetOwnProperties())
                {
                    if (_hiddenNames == null || !_hiddenNames.Contains(property.Key))
                    {
                        properties.Add(new ScriptProperty(property.Key));
                    }
                }
                return new PropertyDescriptorCollection(properties.ToArray());
            }

            public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
            {
                return GetProperties();
            }

            private sealed class ScriptProperty : PropertyDescriptor
            {
                public ScriptProperty(string name) : base(name, null)
                {
                }

                public override Type ComponentType
                {
                    get { return typeof(ScriptObject); }
                }

                public override bool IsReadOnly
                {
                    get { return true; }
                }

                public override Type PropertyType
                {
                    get { return typeof(object); }
                }

                public override bool CanResetValue(object component)
                {
                    return false;
                }

                public override object GetValue(object component)
                {
                    JsValue value = ((ScriptObject)component)._instance.Get(Name);
                    if (value.IsObject())
                    {
                        return new ScriptObject(value.AsObject(), null);
                    }
                    return value.ToObject();
                }

                public override void ResetValue(object component)
                {
                }

                public override void SetValue(object component, object value)
                {
                    throw new NotSupportedException();
                }

                public override bool ShouldSerializeValue(object component)
                {
                    return false;
                }
            }
        }
    }
}
