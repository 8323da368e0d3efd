// Stand-in for the host's resource classes (CommonResources, XcpResource): the texts that src/
// reads from them, in plain English.
namespace torneTec.PlatformObjects.Common.Resources
{
    public static class CommonResources
    {
        public static string IDS_DEFAULT_VALUE { get { return "<not available>"; } }
        public static string IDS_EXCEPTION_PROPERTY_NOT_AVAILABLE { get { return "The property is not available."; } }
        public static string IDS_EXCEPT_PROP_READ_ERROR { get { return "The property could not be read."; } }
        public static string IDS_EXCEPT_PROP_WRITE_ERROR { get { return "The property could not be written."; } }
        public static string IDS_EXCEPT_PROP_INVALID_INTERNAL_VALUE { get { return "The property has an invalid internal value."; } }
        public static string IDS_EXCEPT_NOT_DISCONNECTED { get { return "Not allowed while the platform is connected."; } }
        public static string IDS_EXCEPT_NOT_CONNECTED { get { return "Not allowed in the platform's current state."; } }
        public static string IDS_CATEGORY_COMMON { get { return "Common"; } }
        public static string IDS_CATEGORY_GENERAL_SETTINGS { get { return "General settings"; } }
    }
}

namespace torneTec.PlatformObjects.XCP.Resources
{
    public static class XcpResource
    {
        public static string Cat_XCP_ECUInformation { get { return "ECU information"; } }
        public static string IDS_ERROR_NOT_ALLOWED_WHILE_READ_SETTINGS_FROM_A2L_IS_DEACTIVED { get { return "Not allowed while reading the XCP settings from the A2L file is off."; } }
        public static string IDS_ERROR_NOT_ALLOWED_WHILE_READ_SETTINGS_FROM_ECU_IS_DEACTIVED { get { return "Not allowed while reading the XCP settings from the ECU is off."; } }
        public static string XCP_PLATFORM_ECUSTATE_CLRDAQ_DISPLAYNAME { get { return "Clear DAQ request"; } }
        public static string XCP_PLATFORM_ECUSTATE_DAQRUN_DISPLAYNAME { get { return "DAQ running"; } }
        public static string XCP_PLATFORM_ECUSTATE_RESUME_DISPLAYNAME { get { return "Resume"; } }
        public static string XCP_PLATFORM_ECUSTATE_STRCAL_DISPLAYNAME { get { return "Store calibration request"; } }
        public static string XCP_PLATFORM_ECUSTATE_STRDAQ_DISPLAYNAME { get { return "Store DAQ request"; } }
    }
}
