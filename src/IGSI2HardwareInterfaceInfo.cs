using torneTec.PlatformManagement.Automation;

namespace torneTec.PlatformObjects.GSI2.Interfaces
{
    /// <summary>
    /// Information about a single port of a GSI2 unit on the local machine.
    /// </summary>
    public interface IGSI2HardwareInterfaceInfo
    {
        EthernetProtocol Protocol { get; set; }

        string IPAddress { get; set; }

        string SubnetMask { get; set; }

        int Port { get; set; }

        bool PortAvailable { get; set; }

        string Name { get; set; }

        string SerialNumber { get; set; }
    }
}
