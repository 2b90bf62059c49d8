using System;
using System.Runtime.InteropServices;
using OPCDriverManager;

namespace OPCDriverManager
{
    /// <summary>An interface pointer as the native code sees it: a pointer to the object's vtable.</summary>
    public struct IUnknown
    {
        public IntPtr lpVtbl;
    }

    /// <summary>The COM library calls of the module.</summary>
    internal static class NativeMethods
    {
        [DllImport("ole32.dll")]
        internal static extern int CoInitialize(int reserved);

        [DllImport("ole32.dll")]
        internal static extern void CoUninitialize();
    }

    /// <summary>Counted array of property page CLSIDs, allocated with CoTaskMemAlloc.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CAUUID
    {
        public int cElems;
        public IntPtr pElems;
    }

    /// <summary>Implemented by a driver that has configuration property pages.</summary>
    [ComImport, Guid("B196B28B-BAB4-101A-B69C-00AA00341D07"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISpecifyPropertyPages
    {
        void GetPages(out CAUUID pPages);
    }
}

namespace Peldevio.ApplicationFramework.Interop.OPCDriverManager
{
    public partial class PropertySheetWrapper
    {
        [DllImport("oleaut32.dll", CharSet = CharSet.Unicode)]
        private static extern int OleCreatePropertyFrame(IntPtr hwndOwner, int x, int y, string caption, int cObjects,
            ref IntPtr objects, int cPages, IntPtr pageClsids, int lcid, int reserved, IntPtr reserved2);

        /// <summary>
        /// Shows the driver's property pages in the modal OLE property frame, captioned with the driver name and
        /// owned by ParentWindow.
        /// </summary>
        private unsafe void ShowModalInternal(IUnknown* driver)
        {
            IntPtr unknown = new IntPtr(driver);
            ISpecifyPropertyPages pages = (ISpecifyPropertyPages)Marshal.GetObjectForIUnknown(unknown);
            CAUUID pageClsids;
            pages.GetPages(out pageClsids);
            try
            {
                int result = OleCreatePropertyFrame(new IntPtr(m_ParentWindow), 0, 0, m_DriverName, 1, ref unknown,
                    pageClsids.cElems, pageClsids.pElems, 0, 0, IntPtr.Zero);
                Marshal.ThrowExceptionForHR(result);
            }
            finally
            {
                Marshal.FreeCoTaskMem(pageClsids.pElems);
            }
        }
    }
}
