using System.Collections.Generic;

namespace torneTec.PlatformObjects.GSI2.Interfaces
{
    /// <summary>
    /// Provides the GSI2 hardware interfaces that are available on the local machine.
    /// </summary>
    public interface IGSI2HardwareInfoProvider
    {
        /// <summary>
        /// Returns one entry for each port of each GSI2 unit found.
        /// </summary>
        List<IGSI2HardwareInterfaceInfo> GetAvailableHardware();
    }
}
