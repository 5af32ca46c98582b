// The stand-in host: capturing the page as an image (see HostForm.cs).
using System;

namespace solroVo.WebDevHelper.Host
{
    internal sealed partial class HostForm
    {
        int Interop.IBHOUserInterfaceSite.StartCaptureImage()
        {
            return E_NOTIMPL;
        }

        int Interop.IBHOUserInterfaceSite.CaptureImage(int fComplete, IntPtr hdc, int nWidth, int nHeight, int offsetX, int offsetY)
        {
            return E_NOTIMPL;
        }

        int Interop.IBHOUserInterfaceSite.EndCaptureImage()
        {
            return E_NOTIMPL;
        }
    }
}
