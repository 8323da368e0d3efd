using torneTec.PlatformManagement.Automation;
using torneTec.PlatformObjects.GSI2.Interfaces;

namespace torneTec.PlatformObjects.GSI2
{
    /// <summary>
    /// This class exposes information about a single GSI2 hardware interface
    /// of an AutomationDevice on the local machine running PHS.
    /// </summary>
    public class GSI2HardwareInterfaceInfo : IGSI2HardwareInterfaceInfo
    {
        /// <summary>
        /// One instance stands for a single port of a unit; entries of the same unit repeat the
        /// unit-level fields.
        /// </summary>
        public EthernetProtocol Protocol
        { get; set; }

        public string IPAddress
        { get; set; }

        public string SubnetMask
        { get; set; }

        /// <summary>
        /// Holds the native ushort port, so the range is 0 to 65535.
        /// </summary>
        public int Port
        { get; set; }

        public bool PortAvailable
        { get; set; }

        public string Name
        { get; set; }

        public string SerialNumber
        { get; set; }
    }
}
