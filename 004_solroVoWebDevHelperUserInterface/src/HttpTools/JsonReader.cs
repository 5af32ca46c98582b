using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace solroVo.WebDevHelper.UserInterface.HttpTools
{
    /// <summary>
    /// Reads JSON values one at a time from text, with Json.NET, into plain .NET values: an object
    /// becomes a Dictionary&lt;string, object&gt; (members in text order), an array an ArrayList, a
    /// string a string, a number a long or double, true and false a bool, and null null. Malformed
    /// text throws a FormatException.
    /// </summary>
    internal sealed class JsonReader
    {
        private JsonTextReader _reader;

        public JsonReader(TextReader reader)
        {
            _reader = new JsonTextReader(reader);
            _reader.DateParseHandling = DateParseHandling.None;
            _reader.SupportMultipleContent = true;
        }

        private static object GetValue(JToken token)
        {
            JObject jsonObject = token as JObject;
            if (jsonObject != null)
            {
                Dictionary<string, object> members = new Dictionary<string, object>();
                foreach (JProperty member in jsonObject.Properties())
                {
                    members[member.Name] = GetValue(member.Value);
                }
                return members;
            }

            JArray jsonArray = token as JArray;
            if (jsonArray != null)
            {
                ArrayList array = new ArrayList();
                foreach (JToken item in jsonArray)
                {
                    array.Add(GetValue(item));
                }
                return array;
            }
            return ((JValue)token).Value;
        }

        /// <summary>
        /// Reads the next value; text after it is left unread.
        /// </summary>
        public object ReadValue()
        {
            try
            {
                if (!_reader.Read())
                {
                    throw new FormatException("Expected a value but found the end of the text.");
                }
                return GetValue(JToken.Load(_reader));
            }
            catch (JsonException ex)
            {
                throw new FormatException(ex.Message, ex);
            }
        }
    }
}
