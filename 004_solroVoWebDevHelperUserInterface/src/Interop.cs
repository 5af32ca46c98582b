/*
 * Declares the managed view of a set of native COM interfaces, along with the HRESULT and flag
 * constants used with them, all nested in one class that cannot be instantiated. Every interface
 * is IUnknown-based with a fixed GUID and marks each method PreserveSig, so calls return the raw
 * HRESULT as an int and failures come back as return codes instead of exceptions. The interfaces
 * reference one another: IBHOUserInterfaceSite hands out IBHODocument, whose node queries return
 * IBHODocumentNodes and whose list queries fill a caller-supplied IBHONameValueSet. Strings cross
 * as BSTRs or wide C strings, chosen per parameter, and BOOL-style flags travel as ints.
 */
using System.Runtime.InteropServices;

namespace solroVo.WebDevHelper
{
    internal sealed class Interop
    {
        /// <summary>
        /// The private constructor and the sealed modifier keep the class a pure container for
        /// constants and nested interfaces, so no instance can be created outside it.
        /// </summary>
        private Interop()
        {
        }


        /// <summary>
        /// Both are success codes, because an HRESULT counts as success when its top bit is clear.
        /// A success test should therefore check for a non-negative result, not equality with S_OK,
        /// since S_FALSE is 1.
        /// </summary>
        public const int S_OK = 0x0;
        public const int S_FALSE = 0x1;

        /// <summary>
        /// BOOL values for the int flags of the native interfaces.
        /// </summary>
        public const int TRUE = 1;
        public const int FALSE = 0;

        /// <summary>
        /// These failure codes have the top bit set and exceed int.MaxValue, so unchecked
        /// reinterprets the bit pattern as a negative int. For example, 0x80004005 becomes
        /// -2147467259.
        /// </summary>
        public const int E_FAIL = unchecked((int)0x80004005);
        public const int E_INVALIDARG = unchecked((int)0x80070057);
        public const int E_UNEXPECTED = unchecked((int)0x8000FFFF);

        /// <summary>
        /// These are named filter kinds, 0 and 1. GetFilteredNodes is the only declared method with
        /// a filter-type int parameter.
        /// </summary>
        public const int NODE_FILTER_ID = 0;
        public const int NODE_FILTER_TAG = 1;


        /// <summary>
        /// With InterfaceIsIUnknown, the declaration order of the methods fixes their vtable slots.
        /// Reordering, inserting or removing a member misroutes every later call into the native
        /// object, and the GUID must match the native IID or a cast to this interface fails.
        /// </summary>
        [ComImport]
        [Guid("8BE0671D-2948-44c4-AEE2-F94741BB776E")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IBHODocument
        {
            /// <summary>
            /// The returned object arrives as a runtime callable wrapper, and its other interfaces
            /// can be reached only by casting it.
            /// </summary>
            [PreserveSig]
            int GetScriptableObject([MarshalAs(UnmanagedType.Interface)] out object scriptableObject);

            [PreserveSig]
            int GetTitle([MarshalAs(UnmanagedType.BStr)] out string title);

            [PreserveSig]
            int GetCharset([MarshalAs(UnmanagedType.BStr)] out string charset);

            [PreserveSig]
            int GetCookie([MarshalAs(UnmanagedType.BStr)] out string cookie);

            [PreserveSig]
            int GetDomain([MarshalAs(UnmanagedType.BStr)] out string domain);

            [PreserveSig]
            int GetLocation([MarshalAs(UnmanagedType.BStr)] out string location);

            [PreserveSig]
            int GetMimeType([MarshalAs(UnmanagedType.BStr)] out string mimeType);

            [PreserveSig]
            int GetReferrer([MarshalAs(UnmanagedType.BStr)] out string referrer);

            [PreserveSig]
            int GetCompatMode([MarshalAs(UnmanagedType.BStr)] out string mode);

            [PreserveSig]
            int GetFileSize([MarshalAs(UnmanagedType.BStr)] out string fileSize);

            [PreserveSig]
            int GetPageSize(out int width, out int height);

            [PreserveSig]
            int GetViewSize(out int width, out int height);

            /// <summary>
            /// Element-addressed methods take the element id as bstrID. Each out BSTR is copied
            /// into a managed string, and the marshaller then frees the native BSTR.
            /// </summary>
            [PreserveSig]
            int GetAttribute(
                [MarshalAs(UnmanagedType.BStr)] string bstrID,
                [MarshalAs(UnmanagedType.BStr)] string bstrName,
                [MarshalAs(UnmanagedType.BStr)] out string bstrValue);

            [PreserveSig]
            int SetAttribute(
                [MarshalAs(UnmanagedType.BStr)] string bstrID,
                [MarshalAs(UnmanagedType.BStr)] string bstrName,
                [MarshalAs(UnmanagedType.BStr)] string bstrValue);

            [PreserveSig]
            int GetStyleAttribute(
                [MarshalAs(UnmanagedType.BStr)] string bstrID,
                [MarshalAs(UnmanagedType.BStr)] string bstrName,
                [MarshalAs(UnmanagedType.BStr)] out string bstrValue);

            [PreserveSig]
            int SetStyleAttribute(
                [MarshalAs(UnmanagedType.BStr)] string bstrID,
                [MarshalAs(UnmanagedType.BStr)] string bstrName,
                [MarshalAs(UnmanagedType.BStr)] string bstrValue);

            /// <summary>
            /// The node queries deliver their result only through the out parameter, and a failing
            /// call throws nothing. The returned int must be checked before the out value is used.
            /// </summary>
            [PreserveSig]
            int GetNodes(
                [MarshalAs(UnmanagedType.Interface)] out IBHODocumentNodes nodes);

            [PreserveSig]
            int GetSelectionNodes(
                [MarshalAs(UnmanagedType.Interface)] out IBHODocumentNodes nodes);

            [PreserveSig]
            int GetFilteredNodes(
                [MarshalAs(UnmanagedType.BStr)] string filter,
                int nFilterType,
                [MarshalAs(UnmanagedType.Interface)] out IBHODocumentNodes nodes);

            [PreserveSig]
            int GetParentNodes(
                [MarshalAs(UnmanagedType.BStr)] string bstrID,
                [MarshalAs(UnmanagedType.Interface)] out IBHODocumentNodes nodes);

            /// <summary>
            /// fHighlight is an int BOOL, so pass TRUE or FALSE from this class.
            /// </summary>
            [PreserveSig]
            int HighlightNode(
                [MarshalAs(UnmanagedType.BStr)] string id, int fHighlight);

            /// <summary>
            /// The name/value set is an input: the caller supplies an object implementing
            /// IBHONameValueSet, and results come back through AddItem calls on it rather than
            /// through an out parameter. GetStyleAttributes and GetLayoutInformation follow the
            /// same pattern.
            /// </summary>
            [PreserveSig]
            int GetAttributes(
                [MarshalAs(UnmanagedType.BStr)] string bstrID,
                [MarshalAs(UnmanagedType.Interface)] IBHONameValueSet pAttrs);

            [PreserveSig]
            int GetStyleAttributes(
                [MarshalAs(UnmanagedType.BStr)] string bstrID, int fCurrentStyle,
                [MarshalAs(UnmanagedType.Interface)] IBHONameValueSet pAttrs);

            [PreserveSig]
            int GetMarkup(
                [MarshalAs(UnmanagedType.BStr)] string bstrID,
                [MarshalAs(UnmanagedType.BStr)] out string pbstrMarkup);

            [PreserveSig]
            int GetLayoutInformation(
                [MarshalAs(UnmanagedType.BStr)] string bstrID,
                [MarshalAs(UnmanagedType.Interface)] IBHONameValueSet pAttrs);
        }


        /// <summary>
        /// The same vtable-order and GUID rule described for IBHODocument applies to this interface
        /// and to every interface below.
        /// </summary>
        [ComImport]
        [Guid("8BE0671E-2948-44c4-AEE2-F94741BB776E")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IBHODocumentNodes
        {
            /// <summary>
            /// Unlike the IBHODocument methods, these accessors take no element id, so the node
            /// they describe is decided by the object itself. pfHasChildren is an int BOOL.
            /// </summary>
            [PreserveSig]
            int GetInfo(
                [MarshalAs(UnmanagedType.BStr)] out string pbstrName,
                [MarshalAs(UnmanagedType.BStr)] out string pbstrID,
                [MarshalAs(UnmanagedType.BStr)] out string pbstrUniqueID,
                [MarshalAs(UnmanagedType.BStr)] out string pbstrCSSClass,
                out int pfHasChildren);

            [PreserveSig]
            int GetAttribute(
                [MarshalAs(UnmanagedType.BStr)] string bstrName,
                [MarshalAs(UnmanagedType.BStr)] out string pbstrValue);

            [PreserveSig]
            int GetChildren(
                [MarshalAs(UnmanagedType.Interface)] out IBHODocumentNodes ppNodes);

            [PreserveSig]
            int GetText([MarshalAs(UnmanagedType.BStr)] out string pbstrText);

            /// <summary>
            /// Next takes no arguments and has no out value, so its int result is the only thing it
            /// reports.
            /// </summary>
            [PreserveSig]
            int Next();

            [PreserveSig]
            int GetCount(out int pnCount);
        }

        [ComImport]
        [Guid("8BE06715-2948-44c4-AEE2-F94741BB776E")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IBHOHttpLog
        {
            /// <summary>
            /// szUrl is marshaled as a null-terminated UTF-16 pointer that is valid only during the
            /// call. The log item comes back as a plain object and needs a cast, which queries it
            /// for the target interface's GUID.
            /// </summary>
            [PreserveSig]
            int CreateLog(
                [MarshalAs(UnmanagedType.LPWStr)] string szUrl,
                [MarshalAs(UnmanagedType.Interface)] out object ppLogItem);
        }


        [ComImport]
        [Guid("8BE06716-2948-44c4-AEE2-F94741BB776E")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IBHOHttpLogItem
        {
            [PreserveSig]
            int Start();

            [PreserveSig]
            int Connect();

            [PreserveSig]
            int Complete();

            [PreserveSig]
            int AddMetadata(
                [MarshalAs(UnmanagedType.LPWStr)] string szRequestHeaders,
                int dwStatusCode,
                [MarshalAs(UnmanagedType.LPWStr)] string szResponseHeaders);

            /// <summary>
            /// pData is a raw pointer that the marshaller neither copies nor tracks, so the buffer
            /// must stay valid and unmoved for the whole call. cbData, an int, gives its length in
            /// bytes.
            /// </summary>
            [PreserveSig]
            int AddRequestData(System.IntPtr pData, int cbData);

            [PreserveSig]
            int AddResponseData(System.IntPtr pData, int cbData);
        }


        /// <summary>
        /// This interface acts as a callback sink: a managed object implementing it is passed to
        /// native methods, which add each entry through AddItem. fSpecified is an int BOOL.
        /// </summary>
        [ComImport]
        [Guid("8BE0671F-2948-44c4-AEE2-F94741BB776E")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IBHONameValueSet
        {
            [PreserveSig]
            int AddItem(
                [MarshalAs(UnmanagedType.BStr)] string bstrName,
                [MarshalAs(UnmanagedType.BStr)] string bstrValue,
                int fSpecified);
        }


        [ComImport]
        [Guid("8BE06717-2948-44c4-AEE2-F94741BB776E")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IBHOScriptDebugger
        {
            [PreserveSig]
            int OutputDebugString([MarshalAs(UnmanagedType.LPWStr)] string szText);

            /// <summary>
            /// pScriptError crosses as a bare IUnknown pointer, and fContinue and fDebug return to
            /// the caller as out int BOOLs.
            /// </summary>
            [PreserveSig]
            int RaiseError(
                System.IntPtr hwndMainWindow,
                [MarshalAs(UnmanagedType.BStr)] string bstrErrorSource,
                [MarshalAs(UnmanagedType.BStr)] string bstrErrorDescription,
                [MarshalAs(UnmanagedType.IUnknown)] object pScriptError,
                out int fContinue,
                out int fDebug);

            /// <summary>
            /// pObject is passed as an IDispatch pointer, so it must expose IDispatch.
            /// </summary>
            [PreserveSig]
            int Inspect(
                System.IntPtr hwndMainWindow,
                [MarshalAs(UnmanagedType.BStr)] string name,
                [MarshalAs(UnmanagedType.IDispatch)] object pObject);
        }


        [ComImport]
        [Guid("8BE06718-2948-44c4-AEE2-F94741BB776E")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IBHOScriptError
        {
            /// <summary>
            /// Each call yields one frame's file, line, description and script text through out
            /// parameters, alongside the int result.
            /// </summary>
            [PreserveSig]
            int GetNextStackFrame(
                [MarshalAs(UnmanagedType.BStr)] out string bstrErrorScriptFile,
                out int nLine,
                [MarshalAs(UnmanagedType.BStr)] out string pszDescription,
                [MarshalAs(UnmanagedType.BStr)] out string pszErrorScript);
        }


        [ComImport]
        [Guid("8BE06713-2948-44c4-AEE2-F94741BB776E")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IBHOUserInterface
        {
            /// <summary>
            /// Initialize receives the site object and a parent window handle and returns a window
            /// handle through hwnd. Both handles are raw IntPtr values that the marshaller neither
            /// owns nor releases.
            /// </summary>
            [PreserveSig]
            int Initialize(IBHOUserInterfaceSite pSite, System.IntPtr hwndParent, out System.IntPtr hwnd);

            [PreserveSig]
            int Close();

            [PreserveSig]
            int Update(int fDocumentAvailable);
        }


        [ComImport]
        [Guid("8BE06714-2948-44c4-AEE2-F94741BB776E")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IBHOUserInterfaceSite
        {
            [PreserveSig]
            int CloseUI();

            [PreserveSig]
            int UpdateFocusUI(int fFocus);

            [PreserveSig]
            int EnableModelessUI(int fEnable);

            [PreserveSig]
            int GetDocument([MarshalAs(UnmanagedType.Interface)] out IBHODocument ppDocument);

            [PreserveSig]
            int StartCaptureImage();

            /// <summary>
            /// hdc is a raw device-context handle passed as IntPtr. The size and offset are plain
            /// ints, and fComplete is an int BOOL.
            /// </summary>
            [PreserveSig]
            int CaptureImage(int fComplete, System.IntPtr hdc, int nWidth, int nHeight, int offsetX, int offsetY);

            [PreserveSig]
            int EndCaptureImage();

            /// <summary>
            /// Logging state is read and written as int BOOLs through this getter and its
            /// SetHttpLogging counterpart.
            /// </summary>
            [PreserveSig]
            int GetHttpLogging(out int fEnabled);

            [PreserveSig]
            int SetHttpLogging(int fEnable);

            [PreserveSig]
            int CanDebug(out int fDebuggable);

            [PreserveSig]
            int IsDebugging(out int fDebugging);

            [PreserveSig]
            int StartDebugging();

            [PreserveSig]
            int StopDebugging();

            /// <summary>
            /// The script text is marshaled as a BSTR that is allocated for the call and freed
            /// afterwards by the marshaller.
            /// </summary>
            [PreserveSig]
            int ExecuteScript([MarshalAs(UnmanagedType.BStr)] string bstrScript);
        }
    }
}
