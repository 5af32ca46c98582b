namespace solroVo.WebDevHelper.UserInterface.HttpTools
{
    /// <summary>
    /// Holds a type, id and content triple: one part of a partial-rendering response, as
    /// PartialRenderingView splits it.
    /// </summary>
    internal sealed class PartialRenderingItem
    {
        string _type;
        string _id;
        string _content;

        public PartialRenderingItem(string type, string id, string content)
        {
            _type = type;
            _id = id;
            _content = content;
        }

        public string Content
        {
            get { return _content; }
        }

        public string ID
        {
            get { return _id; }
        }

        public string Type
        {
            get { return _type; }
        }
    }
}
