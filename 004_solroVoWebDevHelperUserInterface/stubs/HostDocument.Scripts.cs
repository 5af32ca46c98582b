// The stand-in host's document: the page's script objects (see HostDocument.cs).
namespace solroVo.WebDevHelper.Host
{
    internal sealed partial class HostDocument
    {
        int Interop.IBHODocument.GetScriptableObject(out object scriptableObject)
        {
            scriptableObject = null;
            return E_NOTIMPL;
        }
    }
}
