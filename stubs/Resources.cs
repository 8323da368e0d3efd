// Stand-in for the host's resource classes (CommonResources, XcpResource): the texts that src/
// reads from them and those its attributes name, in plain English.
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
        public static string IDS_DESCRIPTION_COUNTER_SETTINGS { get { return "The packet counter settings of the transport layer."; } }
        public static string IDS_DESCRIPTION_MEMSEG { get { return "The memory segments of the ECU and their pages."; } }
        public static string IDS_DESCRIPTION_PREPARE_QUICKSTART { get { return "Prepares the ECU for a quick start: the information is stored in the ECU's flash."; } }
        public static string IDS_DESCRIPTION_PROTOCOLLAYERVER { get { return "The version of the XCP protocol layer that the ECU reports."; } }
        public static string IDS_DESCRIPTION_TL_LOGGING { get { return "The logging of the transport layer's communication and configuration."; } }
        public static string IDS_DISPLAY_NAME_COUNTER_SETTINGS { get { return "Counter settings"; } }
        public static string IDS_DISPLAY_NAME_MEMSEG { get { return "Memory segments"; } }
        public static string IDS_DISPLAY_NAME_PREPARE_QUICKSTART { get { return "Prepare quick start"; } }
        public static string IDS_DISPLAY_NAME_PROTOCOLLAYERVER { get { return "Protocol layer version"; } }
        public static string IDS_DISPLAY_NAME_TL_LOGGING { get { return "Transport layer logging"; } }
        public static string IDS_ERROR_NOT_ALLOWED_WHILE_READ_SETTINGS_FROM_A2L_IS_DEACTIVED { get { return "Not allowed while reading the XCP settings from the A2L file is off."; } }
        public static string IDS_ERROR_NOT_ALLOWED_WHILE_READ_SETTINGS_FROM_ECU_IS_DEACTIVED { get { return "Not allowed while reading the XCP settings from the ECU is off."; } }
        public static string SLAVE_IDENTIFICATIONS_name { get { return "Slave identifications"; } }
        public static string XCP_PLATFORM_CSALGORITHM_DESCRIPTION { get { return "The algorithm the checksum is calculated with."; } }
        public static string XCP_PLATFORM_CSALGORITHM_DISPLAYNAME { get { return "Algorithm"; } }
        public static string XCP_PLATFORM_CSMAX_BLK_SIZ_DESCRIPTION { get { return "The largest block that one checksum is calculated over."; } }
        public static string XCP_PLATFORM_CSMAX_BLK_SIZ_DISPLAYNAME { get { return "Maximum block size"; } }
        public static string XCP_PLATFORM_CS_USE_CHECKSUM_CALCULATION_DESCRIPTION { get { return "Whether a checksum is calculated."; } }
        public static string XCP_PLATFORM_CS_USE_CHECKSUM_CALCULATION_DISPLAYNAME { get { return "Use checksum calculation"; } }
        public static string XCP_PLATFORM_ECUSTATE_CLRDAQ_DESCRIPTION { get { return "Whether the ECU has a request to clear the DAQ configuration."; } }
        public static string XCP_PLATFORM_ECUSTATE_CLRDAQ_DISPLAYNAME { get { return "Clear DAQ request"; } }
        public static string XCP_PLATFORM_ECUSTATE_DAQRUN_DESCRIPTION { get { return "Whether a DAQ list of the ECU is running."; } }
        public static string XCP_PLATFORM_ECUSTATE_DAQRUN_DISPLAYNAME { get { return "DAQ running"; } }
        public static string XCP_PLATFORM_ECUSTATE_DESCRIPTION { get { return "The session state flags of the ECU."; } }
        public static string XCP_PLATFORM_ECUSTATE_DISPLAYNAME { get { return "ECU session states"; } }
        public static string XCP_PLATFORM_ECUSTATE_RESUME_DESCRIPTION { get { return "Whether the ECU is in resume mode."; } }
        public static string XCP_PLATFORM_ECUSTATE_RESUME_DISPLAYNAME { get { return "Resume"; } }
        public static string XCP_PLATFORM_ECUSTATE_STRCAL_DESCRIPTION { get { return "Whether the ECU has a request to store the calibration data."; } }
        public static string XCP_PLATFORM_ECUSTATE_STRCAL_DISPLAYNAME { get { return "Store calibration request"; } }
        public static string XCP_PLATFORM_ECUSTATE_STRDAQ_DESCRIPTION { get { return "Whether the ECU has a request to store the DAQ configuration."; } }
        public static string XCP_PLATFORM_ECUSTATE_STRDAQ_DISPLAYNAME { get { return "Store DAQ request"; } }
        public static string XCP_PLATFORM_GETSTATUS_DESCRIPTION { get { return "Whether the ECU's status is read cyclically."; } }
        public static string XCP_PLATFORM_GETSTATUS_DISPLAYNAME { get { return "Cyclic status detection"; } }
        public static string XCP_PLATFORM_PREFERXCPSETTINGS_A2L_DESCRIPTION { get { return "Whether the XCP settings read from the A2L file take precedence."; } }
        public static string XCP_PLATFORM_PREFERXCPSETTINGS_A2L_DISPLAYNAME { get { return "Prefer XCP settings from A2L file"; } }
        public static string XCP_PLATFORM_PREFERXCPSETTINGS_DESCRIPTION { get { return "Whether the XCP settings read from the ECU take precedence."; } }
        public static string XCP_PLATFORM_PREFERXCPSETTINGS_DISPLAYNAME { get { return "Prefer XCP settings from ECU"; } }
        public static string XCP_PLATFORM_PROTLOG_COMM_DESCRIPTION { get { return "Whether the transport layer's communication is logged."; } }
        public static string XCP_PLATFORM_PROTLOG_COMM_DISPLAYNAME { get { return "Communication logging"; } }
        public static string XCP_PLATFORM_PROTLOG_CONF_DESCRIPTION { get { return "Whether the transport layer's configuration is logged."; } }
        public static string XCP_PLATFORM_PROTLOG_CONF_DISPLAYNAME { get { return "Configuration logging"; } }
        public static string XCP_PLATFORM_PROTLOG_DIR_DESCRIPTION { get { return "The directory the log files are written to; empty for the default directory."; } }
        public static string XCP_PLATFORM_PROTLOG_DIR_DISPLAYNAME { get { return "Log files directory"; } }
        public static string XCP_PLATFORM_PROTLOG_MAXSIZ_DESCRIPTION { get { return "The largest size of a log file."; } }
        public static string XCP_PLATFORM_PROTLOG_MAXSIZ_DISPLAYNAME { get { return "Maximum log file size"; } }
        public static string XCP_PLATFORM_PROTOCOLLOG_DESCRIPTION { get { return "The logging of the XCP protocol layer."; } }
        public static string XCP_PLATFORM_PROTOCOLLOG_DISPLAYNAME { get { return "Protocol layer logging"; } }
        public static string XCP_PLATFORM_QUICKSTART_DESCRIPTION { get { return "Whether the platform starts the measurement with the quick start configuration stored in the ECU."; } }
        public static string XCP_PLATFORM_QUICKSTART_DISPLAYNAME { get { return "Quick start"; } }
        public static string XCP_PLATFORM_READXCPSETTINGS_A2L_DESCRIPTION { get { return "Whether the XCP settings are read from the A2L file."; } }
        public static string XCP_PLATFORM_READXCPSETTINGS_A2L_DISPLAYNAME { get { return "Read XCP settings from A2L file"; } }
        public static string XCP_PLATFORM_READXCPSETTINGS_DESCRIPTION { get { return "Whether the XCP settings are read from the ECU."; } }
        public static string XCP_PLATFORM_READXCPSETTINGS_DISPLAYNAME { get { return "Read XCP settings from ECU"; } }
        public static string XCP_PLATFORM_SETTIMEOUT_DESCRIPTION { get { return "The XCP timeouts."; } }
        public static string XCP_PLATFORM_SETTIMEOUT_DISPLAYNAME { get { return "Timeout settings"; } }
        public static string XCP_PLATFORM_SLAVEIDS_DESCRIPTION { get { return "The identifications that the ECU reports."; } }
        public static string XCP_PLATFORM_SLAVEIDS_DISPLAYNAME { get { return "Slave identifications"; } }
        public static string XCP_PLATFORM_TIMEOUT_1_DESCRIPTION { get { return "Timeout T1: the time the ECU has to answer a command."; } }
        public static string XCP_PLATFORM_TIMEOUT_1_DISPLAYNAME { get { return "Timeout T1"; } }
        public static string XCP_PLATFORM_TIMEOUT_2_DESCRIPTION { get { return "Timeout T2: the time the ECU has to answer a long-running command."; } }
        public static string XCP_PLATFORM_TIMEOUT_2_DISPLAYNAME { get { return "Timeout T2"; } }
        public static string XCP_PLATFORM_TIMEOUT_7_DESCRIPTION { get { return "Timeout T7: the time the ECU has to answer a synchronization command."; } }
        public static string XCP_PLATFORM_TIMEOUT_7_DISPLAYNAME { get { return "Timeout T7"; } }
        public static string XCP_PLATFORM_TRANSPORTLAYERVER_DESCRIPTION { get { return "The version of the XCP transport layer that the ECU reports."; } }
        public static string XCP_PLATFORM_TRANSPORTLAYERVER_DISPLAYNAME { get { return "Transport layer version"; } }
        public static string XCP_PLATFORM_XCPCSCALC_DESCRIPTION { get { return "The checksum calculation over the ECU's memory."; } }
        public static string XCP_PLATFORM_XCPCSCALC_DISPLAYNAME { get { return "Checksum calculation"; } }
        public static string XCP_PLATFORM_XCPDRIVERVER_DESCRIPTION { get { return "The version of the XCP driver."; } }
        public static string XCP_PLATFORM_XCPDRIVERVER_DISPLAYNAME { get { return "XCP driver version"; } }
        public static string XCP_PLATFORM_XCPSETADV_DISPLAYNAME { get { return "Advanced settings"; } }
        public static string XCP_PLATFORM_XCPSETADV_descr { get { return "The advanced XCP settings."; } }
        public static string XCP_PLATFORM_XCPTIMESTAMPS_DESCRIPTION { get { return "Whether the ECU's measurements carry time stamps."; } }
        public static string XCP_PLATFORM_XCPTIMESTAMPS_DISPLAYNAME { get { return "Use time stamps"; } }
        public static string XCP_PLATFORM_XCPTSRES_DESCRIPTION { get { return "The unit of the ECU's time stamps."; } }
        public static string XCP_PLATFORM_XCPTSRES_DISPLAYNAME { get { return "Time stamp resolution"; } }
        public static string XCP_PLATFORM_XCPTSSIZE_DESCRIPTION { get { return "The size of the ECU's time stamps, in bytes."; } }
        public static string XCP_PLATFORM_XCPTSSIZE_DISPLAYNAME { get { return "Time stamp size"; } }
        public static string XCP_PLATFORM_XCPTSTICKS_DESCRIPTION { get { return "The number of resolution units per time stamp tick."; } }
        public static string XCP_PLATFORM_XCPTSTICKS_DISPLAYNAME { get { return "Time stamp ticks"; } }
    }
}
