using System;
using System.Runtime.InteropServices;
using OPCDriverManager;

namespace Peldevio.ApplicationFramework.Interop.OPCDriverManager
{
    public partial class PropertySheetWrapper : IDisposable
    {
        private object m_Driver;
        private string m_DriverName;
        private int m_ParentWindow;
        private string m_HelpFileName;
        private string m_HelpDirectory;

        /// <summary>
        /// Initializes a new instance of the PropertySheetWrapper class.
        /// </summary>
        public PropertySheetWrapper()
        {
            m_ParentWindow = 0;
        }

        /// <summary>
        /// Gets or sets the driver passed as this parameter.
        /// </summary>
        public object Driver
        {
            get { return m_Driver; }
            set { m_Driver = value; }
        }

        /// <summary>
        /// Gets or sets the name of the help file passed as parameter.
        /// </summary>
        public string HelpFileName
        {
            get { return m_HelpFileName; }
            set { m_HelpFileName = value; }
        }

        /// <summary>
        /// Gets or sets the path of the help file passed as parameter.
        /// </summary>
        public string HelpDirectory
        {
            get { return m_HelpDirectory; }
            set { m_HelpDirectory = value; }
        }

        /// <summary>
        /// Gets or sets the application's main window handle passed as this parameter.
        /// </summary>
        public int ParentWindow
        {
            get { return m_ParentWindow; }
            set { m_ParentWindow = value; }
        }

        /// <summary>
        /// Gets or sets the driver name passed as this parameter.
        /// </summary>
        public string DriverName
        {
            get { return m_DriverName; }
            set { m_DriverName = value; }
        }

        /// <summary>
        /// Show the driver configuration in a modal form.
        /// </summary>
        public unsafe void ShowModal()
        {
            // COM must be initialized on this thread before the driver interface pointer is taken
            // and used.
            NativeMethods.CoInitialize(0);

            // Takes an IUnknown reference for the native call; m_Driver must be a non-null
            // COM-visible object.
            IntPtr driverIntPtr = Marshal.GetIUnknownForObject(m_Driver);
            IUnknown* driverPtr = (IUnknown*)driverIntPtr.ToPointer();

            // The dialog is modal, so this call blocks until the property sheet closes.
            ShowModalInternal(driverPtr);
            // Gives back the reference that GetIUnknownForObject added.
            Marshal.Release(driverIntPtr);

            // Takes back the count that ShowModalInternal's GetObjectForIUnknown added to the caller's
            // runtime wrapper, so the caller's driver stays usable. Only a COM driver has such a wrapper.
            if (Marshal.IsComObject(m_Driver))
                Marshal.ReleaseComObject(m_Driver);

            // Paired with the CoInitialize above; an exception in between skips both releases and
            // this call.
            NativeMethods.CoUninitialize();
        }

        /// <summary>
        /// Holds no resources to free; a derived class can override this to clean up its own.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
