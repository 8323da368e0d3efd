// Stand-in for the host's automation interfaces and enums (torneTec.PlatformManagement.Automation):
// only the members that src/ implements. The explicit members of IPmXCPonEthernetSettings and
// IPmGSI2TransportLayerSettings are bound by full name, so these stay in this namespace.
using System;
using System.Collections;

namespace torneTec.PlatformManagement.Automation
{
    public enum ConnectionState
    {
        Disconnected = 0,
        csDisconnected = Disconnected,
        cstDisconnected = Disconnected,
        DefinitelyDisconnected = Disconnected,
        Connected = 1,
    }

    public enum EthernetProtocol
    {
        UDP = 0,
        Udp = UDP,
        TCP = 1,
        Tcp = TCP,
    }

    public enum GSI2ConfigurationCheckState { Unknown, Succeeded, Failed }

    public enum InternetProtocol { IPv4, IPv6 }

    public enum XCPThreadPriority { XcpNormalPriority, XcpAboveNormalPriority, XcpHighestPriority }

    public enum XCPTimeStampResolution
    {
        xrtsrSeconds, xrtsrMilliseconds, xrtsrHundreds_Of_Microseconds, xrtsrTens_Of_Microseconds, xrtsrMicroseconds,
        xrtsrHundreds_Of_Nanoseconds, xrtsrTens_Of_Nanoseconds, xrtsrNanoSeconds,
        xrtsrHundreds_Of_Picoseconds, xrtsrTens_Of_Picoseconds, xrtsrPicoSeconds, xrtsrFemtoSeconds, xrtsrTicks,
    }

    public enum XCPTimeStampSize { xtssNone, xtssSize1, xtssSize2, xtssSize4 }

    public enum XCPChecksumCalculationType { EcuDefined, UserDefined, Add11, Add12, Add14, Add22, Add24, Add44, Crc16, Crc16Citt, Crc32 }

    public enum TransportLayerCommunicationLogging { Deactivated, Activated }

    public enum TransportLayerConfigurationLogging { Deactivated, Activated }

    public enum ECUStateFlag { NotSet, Set, Request }

    public enum MeasurementState { Stopped, Starting, Started }

    public enum PlugState { Plugged, Unplugged }

    public enum PlatformCalibrationState { Offline, WorkingPage }

    public enum PlatformProposedCalibrationState { Offline, WorkingPage }

    public enum PageConcept { WorkingAndReferencePage, PageIsFrozen }

    [Flags]
    public enum Capabilities { None = 0, Measurement = 1, Calibration = 2 }

    public enum PlatformType { GSI2 }

    public enum ByteOrder { Intel, Motorola }

    public interface IPmEthernetSettings
    {
        EthernetProtocol EthernetProtocol { get; set; }
    }

    public interface IPmXCPonEthernetSettings
    {
        string ECUIPAddress { get; set; }
        int ECUPort { get; set; }
    }

    public interface IPmXCPonEthernetGeneralSettings
    {
        bool StartUnplugged { get; set; }
    }

    public interface IPmXCPonEthernetCounterSettings
    {
        bool PacketCounterValidation { get; set; }
    }

    public interface IPmCalibrationPlatformTransportLayerLogging
    {
        TransportLayerCommunicationLogging Communication { get; set; }
        TransportLayerConfigurationLogging Configuration { get; set; }
        string LogFilesDirectoryName { get; set; }
        int MaximumFileSize { get; set; }
    }

    public interface IPmCalibrationPlatformProtocolLogging { }

    public interface IPmGSI2TransportLayerSettings
    {
        XCPThreadPriority CommunicationThreadPriority { get; set; }
        IPmXCPonEthernetCounterSettings CounterSettings { get; }
        int EthernetReceiveBufferSize { get; set; }
        int EthernetSendBufferSize { get; set; }
        int MessageBufferSize { get; set; }
        IPmCalibrationPlatformTransportLayerLogging TransportLayerLogging { get; }
    }

    public interface IPmXCPTimeoutSettings
    {
        int T1 { get; set; }
        int T2 { get; set; }
        int T7 { get; set; }
    }

    public interface IPmXCPTimeStampSettings
    {
        XCPTimeStampResolution Resolution { get; set; }
        XCPTimeStampSize Size { get; set; }
        int Ticks { get; set; }
        bool UseTimeStamps { get; set; }
    }

    public interface IPmGSI2SettingsAdvanced
    {
        bool CyclicStatusDetection { get; set; }
        bool PreferXCPSettingsFromA2L { get; set; }
        bool PreferXCPSettingsFromECU { get; set; }
        IPmCalibrationPlatformProtocolLogging ProtocolLayerLogging { get; }
        bool ReadXCPSettingsFromA2L { get; set; }
        bool ReadXCPSettingsFromECU { get; set; }
        IPmXCPTimeoutSettings TimeoutSettings { get; }
        string XCPDriverVersion { get; }
    }

    public interface IPmGSI2ChecksumCalculation
    {
        XCPChecksumCalculationType Algorithm { get; }
        int MAX_BLOCK_SIZE { get; }
        bool UseChecksumCalculation { get; set; }
    }

    public interface IPmGSI2Settings
    {
        IPmGSI2SettingsAdvanced Advanced { get; }
        IPmGSI2ChecksumCalculation ChecksumCalculation { get; }
        bool QuickStart { get; set; }
    }

    public interface IPmXCPSessionStates
    {
        ECUStateFlag CLEAR_DAQ_REQ { get; }
        ECUStateFlag DAQ_RUNNING { get; }
        ECUStateFlag RESUME { get; }
        ECUStateFlag STORE_CAL_REQ { get; }
        ECUStateFlag STORE_DAQ_REQ { get; }
    }

    public interface IPmXCPSlaveIdentification
    {
        string Identifier { get; }
        int Type { get; }
    }

    public interface IPmXCPSlaveIdentifications
    {
        int Count { get; }
        IEnumerator GetEnumerator();
        IPmXCPSlaveIdentification Item(object Index);
    }

    public interface IPmMemorySegments { }

    public interface IPmNetworkAdapterSelection { }

    public interface IPmXCPInstanceSelection { }

    public interface IPmGSI2Platform
    {
        object ActiveVariableDescription { get; }
        PlatformCalibrationState CalibrationState { get; }
        Capabilities Capabilities { get; }
        GSI2ConfigurationCheckState ConfigurationCheck { get; }
        ConnectionState ConnectionState { get; }
        string DisplayName { get; }
        string ECUImageFullPath { get; }
        string EPK_A2L { get; }
        string EPK_ECU { get; }
        string EPK_Image { get; }
        IPmEthernetSettings EthernetSettings { get; }
        IPmXCPonEthernetSettings GSI2EthernetSettings { get; }
        IPmXCPInstanceSelection GSI2InstanceSelection { get; }
        IPmGSI2Settings GSI2Settings { get; }
        IPmGSI2TransportLayerSettings GSI2TransportLayerSettings { get; }
        IPmXCPonEthernetGeneralSettings GeneralSettings { get; }
        bool IsAssignable { get; }
        MeasurementState MeasurementState { get; }
        IPmMemorySegments MemorySegments { get; }
        string Name { get; }
        IPmNetworkAdapterSelection NetworkAdapterSelection { get; }
        PageConcept PageConcept { get; }
        PlugState PlugState { get; }
        PlatformProposedCalibrationState ProposedCalibrationState { get; }
        string ProtocolLayerVersion { get; }
        IPmXCPSessionStates SessionStates { get; }
        IPmXCPSlaveIdentifications SlaveIdentification { get; }
        string TransportLayerVersion { get; }
        PlatformType Type { get; }
        string UniqueName { get; }
        object VariableDescriptions { get; }
        void ActivateDataPageFreezing();
        bool CanStartMeasurement();
        bool CanStartOnlineCalibration();
        bool CanStopMeasurement();
        bool CanStopOnlineCalibration();
        void ClearQuickStartConfiguration();
        void Connect();
        void CopyReferencePageToWorkingPage();
        void CopyWorkingPageToReferencePage();
        void Disconnect();
        void PrepareECUForQuickStart();
        void StartMeasurement();
        void StartOnlineCalibration();
        void StopMeasurement();
        void StopOnlineCalibration();
    }
}
