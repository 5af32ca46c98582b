namespace solroVo.WebDevHelper.UserInterface.HttpTools
{
    /// <summary>
    /// One header line of a request or response, as parsed by HttpHeaderCollection.
    /// </summary>
    internal sealed class HttpHeader
    {
        private string _name;
        private string _value;

        public HttpHeader(string name, string value)
        {
            _name = name;
            _value = value;
        }

        public string Name
        {
            get { return _name; }
        }

        public string Value
        {
            get { return _value; }
        }
    }
}
