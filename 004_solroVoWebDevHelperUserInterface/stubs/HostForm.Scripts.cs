// The stand-in host: running the page's scripts and debugging them (see HostForm.cs).
namespace solroVo.WebDevHelper.Host
{
    internal sealed partial class HostForm
    {
        int Interop.IBHOUserInterfaceSite.CanDebug(out int fDebuggable)
        {
            fDebuggable = Interop.FALSE;
            return E_NOTIMPL;
        }

        int Interop.IBHOUserInterfaceSite.IsDebugging(out int fDebugging)
        {
            fDebugging = Interop.FALSE;
            return E_NOTIMPL;
        }

        int Interop.IBHOUserInterfaceSite.StartDebugging()
        {
            return E_NOTIMPL;
        }

        int Interop.IBHOUserInterfaceSite.StopDebugging()
        {
            return E_NOTIMPL;
        }

        int Interop.IBHOUserInterfaceSite.ExecuteScript(string bstrScript)
        {
            return E_NOTIMPL;
        }
    }
}
