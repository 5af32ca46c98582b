namespace solroVo.WebDevHelper.UserInterface.Tests
{
    // Scripts and debugging of the tests' own host.
    internal sealed partial class TestSite
    {
        int Interop.IBHOUserInterfaceSite.CanDebug(out int fDebuggable) { fDebuggable = 0; return E_NOTIMPL; }
        int Interop.IBHOUserInterfaceSite.IsDebugging(out int fDebugging) { fDebugging = 0; return E_NOTIMPL; }
        int Interop.IBHOUserInterfaceSite.StartDebugging() { return E_NOTIMPL; }
        int Interop.IBHOUserInterfaceSite.StopDebugging() { return E_NOTIMPL; }
        int Interop.IBHOUserInterfaceSite.ExecuteScript(string bstrScript) { return E_NOTIMPL; }
    }

    internal sealed partial class TestDocument
    {
        int Interop.IBHODocument.GetScriptableObject(out object scriptableObject) { scriptableObject = null; return TestSite.E_NOTIMPL; }
    }
}
