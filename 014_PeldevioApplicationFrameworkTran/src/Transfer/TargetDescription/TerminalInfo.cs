/*
 * Holds a terminal's network settings, identity and supported requests as plain settable
 * properties. AssignValues copies all of them, and Equals compares all of them. GetHashCode uses
 * only the MAC and IP address. ProtocolSupport sets the two Supports flags from the protocol
 * version string that a terminal reports.
 */
namespace Peldevio.ApplicationFramework.Transfer.TargetDescription
{
    /// <summary>A terminal as its network reply describes it: network settings, identity and supported requests.</summary>
    public class TerminalInfo
    {
        public string MacAddress { get; set; }
        public bool Dhcp { get; set; }
        public string IpAddress { get; set; }
        public string SubnetMask { get; set; }
        public string DefaultGateway { get; set; }
        public string Dns1 { get; set; }
        public string Dns2 { get; set; }
        public string Description { get; set; }
        public string Brand { get; set; }
        public string TerminalType { get; set; }
        public string Project { get; set; }
        public bool SupportsStartCommunicationServer { get; set; }
        public bool SupportsStopCommunicationServer { get; set; }

        /// <summary>Copies every value of <paramref name="value"/>.</summary>
        public virtual void AssignValues(TerminalInfo value)
        {
            // A null value throws NullReferenceException on this first read; the method is virtual
            // so subclasses can copy values of their own too.
            MacAddress = value.MacAddress;
            Dhcp = value.Dhcp;
            IpAddress = value.IpAddress;
            SubnetMask = value.SubnetMask;
            DefaultGateway = value.DefaultGateway;
            Dns1 = value.Dns1;
            Dns2 = value.Dns2;
            Description = value.Description;
            Brand = value.Brand;
            TerminalType = value.TerminalType;
            Project = value.Project;
            SupportsStartCommunicationServer = value.SupportsStartCommunicationServer;
            SupportsStopCommunicationServer = value.SupportsStopCommunicationServer;
        }

        /// <summary>Two descriptions are equal when all their values are.</summary>
        public override bool Equals(object obj)
        {
            // A subclass instance, such as a list entry, also passes this cast, so it equals a
            // plain TerminalInfo with the same base values, and its own values are ignored.
            TerminalInfo other = obj as TerminalInfo;
            // String == compares ordinally and case-sensitively, and two nulls count as equal.
            return other != null && other.MacAddress == MacAddress && other.Dhcp == Dhcp && other.IpAddress == IpAddress &&
                other.SubnetMask == SubnetMask && other.DefaultGateway == DefaultGateway && other.Dns1 == Dns1 &&
                other.Dns2 == Dns2 && other.Description == Description && other.Brand == Brand &&
                other.TerminalType == TerminalType && other.Project == Project &&
                other.SupportsStartCommunicationServer == SupportsStartCommunicationServer &&
                other.SupportsStopCommunicationServer == SupportsStopCommunicationServer;
        }

        public override int GetHashCode()
        {
            // Equal objects share MAC and IP, so the hash agrees with Equals; null hashes like the
            // empty string. Both properties are settable, so changing them moves an instance that
            // is stored in a hash set or dictionary.
            return (MacAddress ?? string.Empty).GetHashCode() ^ (IpAddress ?? string.Empty).GetHashCode();
        }
    }

    /// <summary>What a terminal supports, by the protocol version it reports.</summary>
    public static class ProtocolSupport
    {
        /// <summary>The first protocol version with the start and stop communication server requests.</summary>
        public const int CommunicationServerRequestsVersion = 2;

        public static void UpdateProtocolSupportedFlags(TerminalInfo terminalInfo, string protocolVersion)
        {
            int version;
            // Examples: "3" gives true, "1" gives false, and null, "" or "2.0" fail to parse and
            // give false.
            bool supported = int.TryParse(protocolVersion, out version) && version >= CommunicationServerRequestsVersion;
            // Both flags are overwritten together, whatever they held before.
            terminalInfo.SupportsStartCommunicationServer = supported;
            terminalInfo.SupportsStopCommunicationServer = supported;
        }
    }
}
