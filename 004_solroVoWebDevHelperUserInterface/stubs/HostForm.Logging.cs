// The stand-in host: HTTP logging of its requests (see HostForm.cs).
namespace solroVo.WebDevHelper.Host
{
    internal sealed partial class HostForm
    {
        private bool _httpLogging;

        int Interop.IBHOUserInterfaceSite.GetHttpLogging(out int fEnabled)
        {
            fEnabled = _httpLogging ? Interop.TRUE : Interop.FALSE;
            return Interop.S_OK;
        }

        int Interop.IBHOUserInterfaceSite.SetHttpLogging(int fEnable)
        {
            _httpLogging = (fEnable != 0);
            return Interop.S_OK;
        }
    }
}
