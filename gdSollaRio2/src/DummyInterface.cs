/*
 * Declares managed views of the COM property-page interfaces and the PROPPAGEINFO structure, so
 * .NET code can call or implement them through runtime interop. Each interface is imported by its
 * interface ID and laid out as an IUnknown-based vtable. The order of its methods, not their
 * names, decides which native slot each call reaches, so reordering declarations misroutes calls.
 * Methods marked PreserveSig hand back the raw HRESULT or count. For the rest, the runtime turns a
 * failing HRESULT into an exception.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;

namespace gdSollaRio2
{
    /// <summary>
    /// Sequential layout keeps the fields in declaration order, so the struct can be passed by ref
    /// to GetPageInfo in the shape its native counterpart expects.
    /// </summary>
    [ComVisible(false)]
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct PROPPAGEINFO
    {
        /// <summary>
        /// Byte size of the whole structure, filled in alongside the other fields.
        /// </summary>
        public uint cb;
        /// <summary>
        /// The text fields are raw native pointers, not strings, so the marshaler copies no text;
        /// the code that fills them must supply the unmanaged string memory.
        /// </summary>
        public IntPtr szTitle;
        public Size size;
        public IntPtr szDocString;
        public IntPtr szHelpFile;
        public uint dwHelpContext;
    }

    [ComImport]
    [Guid("00000000-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IUnknown
    {
        void QueryInterface([Out][MarshalAs(UnmanagedType.IUnknown)]out object obj);
        [PreserveSig]
        uint  AddRef();
        [PreserveSig]
        uint Release();
    }

    [ComImport]
    [Guid("9BFBBC02-EFF1-101A-84ED-00AA00341D07")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPropertyNotifySink
    {
        [PreserveSig]
        int OnChanged(int dispId);
        [PreserveSig]
        int OnRequestEdit(int dispId);
    }

    [ComImport]
    [Guid("7FD52380-4E07-101B-AE2D-08002B2EC713")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPersistStreamInit
    {
        void GetClassID(out Guid classId);
        /// <summary>
        /// PreserveSig keeps the two success codes S_OK and S_FALSE apart, which is how dirty and
        /// clean are told apart; an exception-based signature would lose that difference.
        /// </summary>
        [PreserveSig]
        uint IsDirty();
        void Load(System.Runtime.InteropServices.UCOMIStream stm);
        void Save(System.Runtime.InteropServices.UCOMIStream stm, bool clearDirty);
        ulong GetSizeMax();
        void InitNew();
    }

    [ComImport]
    [Guid("FC4801A3-2BA9-11CF-A229-00AA003D7352")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IObjectWithSite
    {
        void SetSite([MarshalAs(UnmanagedType.IUnknown)]object site);
        void GetPageContainer([In] ref Guid riid, [Out, MarshalAs(UnmanagedType.IUnknown)] out object site);
    }

    [ComImport]
    [Guid("B196B28B-BAB4-101A-B69C-00AA00341D07")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISpecifyPropertyPages
    {
        void GetPages(ref CAUUID pages);
    }

    [ComImport]
    [Guid("B196B28C-BAB4-101A-B69C-00AA00341D07")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPropertyPageSite
    {
        void OnStatusChange(uint dwFlags);
        void GetLocaleID(out uint LocaleID);
        void GetPageContainer([Out, MarshalAs(UnmanagedType.IUnknown)] out object objs);
        [PreserveSig]
        uint TranslateAccelerator(
            [In]
            ref System.Windows.Forms.Message msg);
    }

    [ComImport]
    [Guid("B196B28D-BAB4-101A-B69C-00AA00341D07")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPropertyPage
    {
        void SetPageSite(
            [In]
            IPropertyPageSite site);
        void Activate(
            [In]
            IntPtr wndParent,
            [In]
            ref Rectangle rect,
            [In]
            bool modal);
        void Deactivate();
        void GetPageInfo(
            [In, Out]
            ref PROPPAGEINFO info);
        /// <summary>
        /// SizeParamIndex=0 makes the marshaler take the length of objs from count, and each
        /// element crosses as an IUnknown pointer.
        /// </summary>
        void SetObjects(
            [In]
            uint count,
            [In][MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0, ArraySubType = UnmanagedType.IUnknown)]
            object[] objs);
        void Show(
            [In]
            uint cmdShow);
        void Move(
            [In]
            ref Rectangle rect);
        /// <summary>
        /// Returned raw for the same reason as IsDirty: S_OK and S_FALSE are both success codes
        /// with different meanings.
        /// </summary>
        [PreserveSig]
        uint IsPageDirty();
        void Apply();
        void Help(
            [In][MarshalAs(UnmanagedType.LPWStr)] ref string helpDir);
        /// <summary>
        /// The raw return lets the page report whether it handled the message without raising an
        /// exception.
        /// </summary>
        [PreserveSig]
        uint TranslateAccelerator(
            [In]
            ref Message msg);
    }
}
