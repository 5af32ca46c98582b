using System.IO;

namespace solroVo.WebDevHelper.UserInterface.HttpTools
{
    internal sealed class JsonReader
    {
        public JsonReader(TextReader reader)
        {
        }

        public object ReadValue()
        {
            return null;
        }
    }
}
