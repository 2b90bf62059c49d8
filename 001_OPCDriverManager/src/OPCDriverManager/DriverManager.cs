/*
 * Keeps driver descriptions as DriverInfo property bags and hands them out through DriverManager.
 * The manager builds its array through FillDriverInfoList on the first GetDrivers call and returns
 * that same cached array on every later call. ShowOnlyBeppDrivers and AppFlags are options stored
 * on the manager, starting as false and 0.
 */
using System;
using System.Runtime.InteropServices;
using Peldevio.ApplicationFramework;

namespace OPCDriverManager
{
    public class DriverInfo
    {
        private string m_DriverName;
        private string m_Version;
        private string m_Name;
        private string m_BrandName;
        private string m_ProgId;
        /// <summary>
        /// Clsid and the three flag fields are typed ValueType, so they hold boxed values, and a
        /// reader must unbox them to the exact type that was stored.
        /// </summary>
        private ValueType m_Clsid;
        private string m_FileName;
        private string m_ProtocolName;
        private ValueType m_AppFlags;
        private ValueType m_PlatformFlags;
        private ValueType m_ComFlags;

        public DriverInfo() 
        {
        }

        public string DriverName
        {
            get { return m_DriverName; }
            set { m_DriverName = value; }
        }

        public string Version
        {
            get { return m_Version; }
            set { m_Version = value; }
        }

        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public string BrandName
        {
            get { return m_BrandName; }
            set { m_BrandName = value; }
        }

        public string ProgId
        {
            get { return m_ProgId; }
            set { m_ProgId = value; }
        }

        public ValueType Clsid
        {
            get { return m_Clsid; }
            set { m_Clsid = value; }
        }

        public string FileName
        {
            get { return m_FileName; }
            set { m_FileName = value; }
        }

        public string ProtocolName
        {
            get { return m_ProtocolName; }
            set { m_ProtocolName = value; }
        }

        public ValueType AppFlags
        {
            get { return m_AppFlags; }
            set { m_AppFlags = value; }
        }

        public ValueType PlatformFlags
        {
            get { return m_PlatformFlags; }
            set { m_PlatformFlags = value; }
        }

        public ValueType ComFlags
        {
            get { return m_ComFlags; }
            set { m_ComFlags = value; }
        }

        /// <summary>
        /// Returns DriverName, so a list showing DriverInfo objects displays that name; the result
        /// is null until DriverName is set.
        /// </summary>
        public override string ToString()
        {
            return m_DriverName;
        }
    }
    
    public partial class DriverManager
    {
        /// <summary>
        /// Null until the first GetDrivers call, then the array that call built.
        /// </summary>
        private DriverInfo[] m_DriverList;
        private bool m_ShowOnlyBeppDrivers;
        private uint m_AppFlags;

        public DriverManager() 
        {
            m_ShowOnlyBeppDrivers = false;
            m_AppFlags = 0;
        }

        /// <summary>
        /// Only a null field triggers a fill, so a null result from FillDriverInfoList is not
        /// cached and the next call fills again.
        /// </summary>
        public DriverInfo[] GetDrivers()
        {
            // Later calls return the same array instance even if ShowOnlyBeppDrivers or AppFlags
            // changed since, and any edits a caller makes to its elements are seen by all callers.
            if (m_DriverList != null)
                return m_DriverList;

            m_DriverList = FillDriverInfoList();

            return m_DriverList;
        }

        public bool ShowOnlyBeppDrivers
        {
            get { return m_ShowOnlyBeppDrivers; }
            set { m_ShowOnlyBeppDrivers = value; }
        }

        public uint AppFlags
        {
            get { return m_AppFlags; }
            set { m_AppFlags = value; }
        }
    }
}
