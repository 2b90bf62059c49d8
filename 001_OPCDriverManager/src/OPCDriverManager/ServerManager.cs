/*
 * Describes servers by display name and ProgId in ServerInfo objects and serves them from
 * ServerManager. The manager fills its array through FillServerInfoList on the first GetServers
 * call and returns that cached array afterwards.
 */
using System.Runtime.InteropServices;

namespace OPCDriverManager
{
    public class ServerInfo
    {
        private string m_Name;
        private string m_ProgId;
        
        public ServerInfo() 
        {
        }

        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public string ProgId
        {
            get { return m_ProgId; }
            set { m_ProgId = value; }
        }

        public override string ToString()
        {
            return m_Name;
        }
    }

    public partial class ServerManager
    {
        private ServerInfo[] m_ServerList;

        public ServerManager()
        {
        }

        public ServerInfo[] GetServers()
        {
            // A null result from FillServerInfoList is not cached, so the next call fills again.
            if (m_ServerList != null)
                return m_ServerList;

            m_ServerList = FillServerInfoList();

            return m_ServerList;
        }
    }
}
