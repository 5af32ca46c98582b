/*
 * Turns a block of header text into a list of name/value headers, with one header for each
 * non-empty line, and returns an empty list for null or empty text.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace solroVo.WebDevHelper.UserInterface.HttpTools
{
    // HttpHeaderCollection needs an static method that can parse headers into collection.
    // Subclass needed for that.
    internal sealed class HttpHeaderCollection : List<HttpHeader>
    {
        public static HttpHeaderCollection GetHeaders(string headerText)
        {
            HttpHeaderCollection headers = new HttpHeaderCollection();

            if (!string.IsNullOrEmpty(headerText))
            {
                StringReader input = new StringReader(headerText);
                string nextHeaderLine = null;

                do
                {
                    nextHeaderLine = input.ReadLine();

                    if (!string.IsNullOrEmpty(nextHeaderLine))
                    {
                        string value = nextHeaderLine;
                        string name = string.Empty;

                        int delimiterIndex = value.IndexOf(':');
                        // Only the first colon splits the line, so "Link: a:b" gives name "Link"
                        // and value "a:b". A line with no colon, or with a colon at index 0, gets
                        // an empty name and keeps the whole untrimmed line as its value.
                        if (delimiterIndex > 0)
                        {
                            name = nextHeaderLine.Substring(0, delimiterIndex).Trim();
                            value = nextHeaderLine.Substring(delimiterIndex + 1).Trim();
                        }

                        headers.Add(new HttpHeader(name, value));
                    }
                }
                while (nextHeaderLine != null);
            }

            return headers;
        }
    }
}
