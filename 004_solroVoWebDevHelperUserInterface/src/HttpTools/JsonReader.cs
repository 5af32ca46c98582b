using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace solroVo.WebDevHelper.UserInterface.HttpTools
{
    /// <summary>
    /// Reads one JSON value from text into plain .NET values: an object becomes a
    /// Dictionary&lt;string, object&gt; (members in text order), an array an ArrayList, a string a
    /// string, a number a double, true and false a bool, and null null. Malformed text throws a
    /// FormatException that says what was expected and where.
    /// </summary>
    internal sealed class JsonReader
    {
        private static readonly Regex NumberRegex = new Regex(@"^-?(0|[1-9][0-9]*)(\.[0-9]+)?([eE][+-]?[0-9]+)?$");

        private TextReader _reader;
        private int _position;

        public JsonReader(TextReader reader)
        {
            _reader = reader;
        }

        private FormatException CreateError(string message)
        {
            return new FormatException(message + " (at character " + _position + ")");
        }

        private int Read()
        {
            int c = _reader.Read();
            if (c != -1)
            {
                _position++;
            }
            return c;
        }

        private ArrayList ReadArray()
        {
            ArrayList array = new ArrayList();

            Read();
            SkipWhitespace();
            if (_reader.Peek() == ']')
            {
                Read();
                return array;
            }

            while (true)
            {
                array.Add(ReadValue());
                SkipWhitespace();

                int c = Read();
                if (c == ']')
                {
                    return array;
                }
                if (c != ',')
                {
                    throw CreateError("Expected ',' or ']' in an array but found " + Describe(c) + ".");
                }
            }
        }

        private void ReadLiteral(string literal)
        {
            foreach (char expected in literal)
            {
                int c = Read();
                if (c != expected)
                {
                    throw CreateError("Expected '" + literal + "' but found " + Describe(c) + ".");
                }
            }
        }

        private double ReadNumber()
        {
            StringBuilder sb = new StringBuilder();
            int c = _reader.Peek();
            while ((c >= '0' && c <= '9') || c == '-' || c == '+' || c == '.' || c == 'e' || c == 'E')
            {
                sb.Append((char)Read());
                c = _reader.Peek();
            }

            string text = sb.ToString();
            if (!NumberRegex.IsMatch(text))
            {
                throw CreateError("'" + text + "' is not a valid number.");
            }
            return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private Dictionary<string, object> ReadObject()
        {
            Dictionary<string, object> members = new Dictionary<string, object>();

            Read();
            SkipWhitespace();
            if (_reader.Peek() == '}')
            {
                Read();
                return members;
            }

            while (true)
            {
                SkipWhitespace();
                if (_reader.Peek() != '"')
                {
                    throw CreateError("Expected a member name in quotes but found " + Describe(_reader.Peek()) + ".");
                }
                string name = ReadString();

                SkipWhitespace();
                int c = Read();
                if (c != ':')
                {
                    throw CreateError("Expected ':' after the member name \"" + name + "\" but found " + Describe(c) + ".");
                }

                members[name] = ReadValue();
                SkipWhitespace();

                c = Read();
                if (c == '}')
                {
                    return members;
                }
                if (c != ',')
                {
                    throw CreateError("Expected ',' or '}' in an object but found " + Describe(c) + ".");
                }
            }
        }

        private string ReadString()
        {
            StringBuilder sb = new StringBuilder();

            Read();
            while (true)
            {
                int c = Read();
                if (c == -1)
                {
                    throw CreateError("The string has no closing quote.");
                }
                if (c == '"')
                {
                    return sb.ToString();
                }
                if (c != '\\')
                {
                    sb.Append((char)c);
                    continue;
                }

                c = Read();
                switch (c)
                {
                    case '"':
                    case '\\':
                    case '/':
                        sb.Append((char)c);
                        break;
                    case 'b':
                        sb.Append('\b');
                        break;
                    case 'f':
                        sb.Append('\f');
                        break;
                    case 'n':
                        sb.Append('\n');
                        break;
                    case 'r':
                        sb.Append('\r');
                        break;
                    case 't':
                        sb.Append('\t');
                        break;
                    case 'u':
                        char[] hex = new char[4];
                        for (int i = 0; i < 4; i++)
                        {
                            int h = Read();
                            if (h == -1)
                            {
                                throw CreateError("The \\u escape needs four hex digits.");
                            }
                            hex[i] = (char)h;
                        }
                        int code;
                        if (!int.TryParse(new string(hex), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
                        {
                            throw CreateError("'\\u" + new string(hex) + "' is not a valid escape.");
                        }
                        sb.Append((char)code);
                        break;
                    default:
                        throw CreateError("Unknown escape in a string: '\\' followed by " + Describe(c) + ".");
                }
            }
        }

        /// <summary>
        /// Reads the next value; text after it is left unread.
        /// </summary>
        public object ReadValue()
        {
            SkipWhitespace();

            int c = _reader.Peek();
            switch (c)
            {
                case '{':
                    return ReadObject();
                case '[':
                    return ReadArray();
                case '"':
                    return ReadString();
                case 't':
                    ReadLiteral("true");
                    return true;
                case 'f':
                    ReadLiteral("false");
                    return false;
                case 'n':
                    ReadLiteral("null");
                    return null;
            }
            if (c == '-' || (c >= '0' && c <= '9'))
            {
                return ReadNumber();
            }
            throw CreateError("Expected a value but found " + Describe(c) + ".");
        }

        private void SkipWhitespace()
        {
            while (_reader.Peek() != -1 && char.IsWhiteSpace((char)_reader.Peek()))
            {
                Read();
            }
        }

        private static string Describe(int c)
        {
            return (c == -1) ? "the end of the text" : "'" + (char)c + "'";
        }
    }
}
