// Stand-in for the GSI2 device that the host creates for a platform: its interfaces (_Device,
// IXcpPlatformBase, ISyncGroupMember), the device-side enums and one plain device class holding
// the device properties, their verify ranges, the ECU state flags and the page commands.
using System;
using System.Collections.Generic;
using torneTec.Common.BasicVarDesc;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib.XCP;
using torneTec.Common.InterfaceDefinitions.InternalDeviceEnumsLib;
using torneTec.ControlDeskSequenceController.Interfaces;
using torneTec.InterfaceDefinitions.DeviceInterfaces;
using torneTec.PlatformManagement.Automation;
using torneTec.PlatformObjects.Common.Resources;

namespace torneTec.Common.InterfaceDefinitions.InternalDeviceEnumsLib
{
    public enum TimeStampResolution
    {
        tsrSecond, tsrMiliSecond, tsrMicroSecond100, tsrMicroSecond10, tsrMicroSecond,
        tsrNanoSeconds100, tsrNanoSeconds10, tsrNanoSeconds, tsrPicoSeconds100, tsrPicoSeconds10,
        tsrPicoSeconds, tsrFemtoSeconds, tsrTimerTicks,
    }

    public enum TimeStampSize { tsNone, tsSize1, tsSize2, tsSize4 }

    public enum OnlineCalibrationBehavior { ocbNone, ocbAsk, ocbAutomatic }
}

namespace torneTec.InterfaceDefinitions.DeviceInterfaces
{
    public interface ISyncGroupMember
    {
        bool HasMasterReferenceClock { get; }
        bool UseSimTimestamps { set; }
        bool SyncGroupMaster { get; set; }
        bool SyncGroupMember { get; set; }
        bool UseTimeStampRounding { get; set; }
        void enableMasterReferenceClock(object masterReferenceClock);
        void disableMasterReferenceClock();
        int getReferenceClock(out object referenceClock);
    }
}

namespace torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib.XCP
{
    public enum XCP_DEV_PROP_ID : uint
    {
        ID_RINGBUFSIZ = 0x01000004,
        ID_ETH_RECVBUFSIZ = 0x02000006,
        ID_ETH_SENDBUFSIZ = 0x02000007,
    }

    public interface IXcpPlatformBase
    {
        /// <summary>Checks a value for a property id: a value out of range comes back as the
        /// nearest limit in <paramref name="correctedValue"/>; a value of the wrong type throws.</summary>
        void VerifyPropertyValue(uint propertyId, object value, ref object correctedValue);
        int EcuStateClrDaqRequ();
        int EcuStateDaqRunning();
        int EcuStateResume();
        int EcuStateStoreCalRequ();
        int EcuStateStoreDaqRequ();
    }
}

namespace torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib
{
    public interface _Device
    {
        int ExecuteCommand(int command, ref object subCommand, ref object param1, ref object param2, ref object param3);
        void SwitchTransportLayer(ICSCContextChangeTransportLayer context);
        void PutVariableDescription(IVDVariableDescription variableDescription, ICSCContextDeleteVariableDescription context);
    }

    /// <summary>A memory segment of the ECU with its working and reference page.</summary>
    public class DeviceMemorySegment
    {
        public DeviceMemorySegment(string name, uint address, int size)
        {
            Name = name;
            Address = address;
            WorkingPage = new byte[size];
            ReferencePage = new byte[size];
        }

        public string Name { get; }
        public uint Address { get; }
        public byte[] WorkingPage { get; }
        public byte[] ReferencePage { get; }
    }

    /// <summary>The stand-in GSI2 device: no unit behind it, only its state.</summary>
    public class GSI2Device : _Device, IXcpPlatformBase, ISyncGroupMember
    {
        public const int PageCommand = 44510;
        public const int ErrorUnknownCommand = 0x0101;

        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        private readonly Dictionary<uint, object[]> ranges = new Dictionary<uint, object[]>();

        public GSI2Device()
        {
            string unknown = CommonResources.IDS_DEFAULT_VALUE;
            object[,] defaults =
            {
                { "EthProtocol", "UDP" }, { "ECUIPAddress", "127.0.0.2" }, { "ECUPort", 5555 },
                { "PreferredInternetProtocol", 0 }, { "XcpTLThreadPrio", "THREAD_PRIORITY_NORMAL" },
                { "RecvBufSiz", 65536 }, { "SendBufSiz", 65536 }, { "RingBufSiz", 65536 },
                { "TLLogLevel", "LEVEL_0" }, { "TlLogDir", torneTec.PlatformBase.LogFilePathConverter.DefaultPath },
                { "UseTlLogDirDefault", 1 }, { "TlLogMaxSize", 10 * 1024 * 1024 },
                { "QuickStartEnabled", 0 }, { "StoreDAQEnabled", 0 }, { "ReadXCPSettingsFromECU", 1 },
                { "PreferXCPSettingsFromECU", 0 }, { "ReadXCPSettingsFromA2L", 1 }, { "PreferXCPSettingsFromA2L", 0 },
                { "GetStatusEnabled", 1 }, { "XcpTimestampEnabled", 1 },
                { "XCPDriverVersion", unknown }, { "XcpPLIFDATAVersion", unknown }, { "XcpTlIFDATAVersion", unknown },
                { "ECUID_0", unknown }, { "ECUID_1", unknown }, { "ECUID_2", unknown }, { "ECUID_3", unknown },
                { "TimeoutT1", 1000 }, { "TimeoutT2", 2000 }, { "TimeoutT7", 200 }, { "XcpTSTicks", 1 },
                { "MaxBlockSizeCS", 256 }, { "XcpTSResolution", TimeStampResolution.tsrMicroSecond },
                { "XcpTSSize", TimeStampSize.tsSize4 }, { "SelectedCSAlgorithm", "ECU defined" },
                { "GSI2ConfigurationCheckState", GSI2ConfigurationCheckState.Unknown },
                { "StartUnplugged", 0 }, { "PacketCounterValidation", 0 }, { "NetworkAdapter", string.Empty },
            };
            for (int i = 0; i < defaults.GetLength(0); i++)
            {
                properties[(string)defaults[i, 0]] = defaults[i, 1];
            }

            ranges[0x02000005] = new object[] { 1, 65535 };
            ranges[(uint)XCP_DEV_PROP_ID.ID_ETH_RECVBUFSIZ] = new object[] { 8 * 1024, 64 * 1024 * 1024 };
            ranges[(uint)XCP_DEV_PROP_ID.ID_ETH_SENDBUFSIZ] = new object[] { 8 * 1024, 64 * 1024 * 1024 };
            ranges[(uint)XCP_DEV_PROP_ID.ID_RINGBUFSIZ] = new object[] { 1024, 16 * 1024 * 1024 };
            ranges[0x01000006] = new object[] { 1, 65535 };
            ranges[0x01000007] = new object[] { 1, 65535 };
            ranges[0x01000008] = new object[] { 1, 65535 };
            ranges[0x01000009] = new object[] { 1, 65535 };
            ranges[0x0100000A] = new object[] { 1024 * 1024, 2047 * 1024 * 1024 };
            // The log directory: a path of at most 248 characters.
            ranges[0x0100000C] = new object[] { string.Empty, 248 };

            MemorySegments = new List<DeviceMemorySegment>
            {
                new DeviceMemorySegment("Calibration RAM", 0x70000000, 0x100),
                new DeviceMemorySegment("Parameter Flash", 0x80000000, 0x80),
            };
            TransportLayerInstance = 1;
        }

        /// <summary>Raised with the name of a device property that has changed.</summary>
        public event Action<string> PropertyChanged;

        public IList<DeviceMemorySegment> MemorySegments { get; }

        public PageConcept PageConcept { get; private set; } = PageConcept.WorkingAndReferencePage;

        public int TransportLayerInstance { get; private set; }

        public IVDVariableDescription VariableDescription { get; private set; }

        public object ReferenceClock { get; private set; }

        public bool TryGetProperty(string name, out object value)
        {
            return properties.TryGetValue(name, out value);
        }

        public bool TrySetProperty(string name, object value)
        {
            if (!properties.ContainsKey(name))
            {
                return false;
            }
            properties[name] = value;
            PropertyChanged?.Invoke(name);
            return true;
        }

        /// <summary>The connection checks the configuration on the unit.</summary>
        public void Connect()
        {
            TrySetProperty("GSI2ConfigurationCheckState", GSI2ConfigurationCheckState.Succeeded);
        }

        public void Disconnect()
        {
            TrySetProperty("GSI2ConfigurationCheckState", GSI2ConfigurationCheckState.Unknown);
        }

        public void SetDaqRunning(bool running)
        {
            ECUStateFlag flag = running ? ECUStateFlag.Set : ECUStateFlag.NotSet;
            if (daqRunning != flag)
            {
                daqRunning = flag;
                PropertyChanged?.Invoke("GetStatusVal");
            }
        }

        private ECUStateFlag daqRunning = ECUStateFlag.NotSet;

        public void VerifyPropertyValue(uint propertyId, object value, ref object correctedValue)
        {
            object[] range;
            if (!ranges.TryGetValue(propertyId, out range))
            {
                throw new ArgumentException("Unknown property id " + propertyId);
            }
            if (range[0] is string)
            {
                string text = value as string;
                if (text == null)
                {
                    throw new ArgumentException("A text is expected");
                }
                int maxLength = (int)range[1];
                if (text.Length > maxLength)
                {
                    correctedValue = text.Substring(0, maxLength);
                }
                return;
            }
            if (!(value is int))
            {
                throw new ArgumentException("An integer is expected");
            }
            int number = (int)value;
            if (number < (int)range[0])
            {
                correctedValue = range[0];
            }
            else if (number > (int)range[1])
            {
                correctedValue = range[1];
            }
        }

        public int EcuStateClrDaqRequ() { return (int)ECUStateFlag.NotSet; }

        public int EcuStateDaqRunning() { return (int)daqRunning; }

        public int EcuStateResume() { return (int)ECUStateFlag.NotSet; }

        public int EcuStateStoreCalRequ() { return (int)ECUStateFlag.NotSet; }

        public int EcuStateStoreDaqRequ()
        {
            object storeDaq;
            TryGetProperty("StoreDAQEnabled", out storeDaq);
            return (int)(0 != (int)storeDaq ? ECUStateFlag.Request : ECUStateFlag.NotSet);
        }

        public int ExecuteCommand(int command, ref object subCommand, ref object param1, ref object param2, ref object param3)
        {
            if (command != PageCommand || !(subCommand is int))
            {
                return ErrorUnknownCommand;
            }
            switch ((int)subCommand)
            {
                case 44510:
                    PageConcept = PageConcept.PageIsFrozen;
                    return 0;
                case 44512:
                    TrySetProperty("QuickStartEnabled", 0);
                    TrySetProperty("StoreDAQEnabled", 0);
                    return 0;
                case 44514:
                    foreach (DeviceMemorySegment segment in MemorySegments)
                        Array.Copy(segment.WorkingPage, segment.ReferencePage, segment.WorkingPage.Length);
                    return 0;
                case 44515:
                    foreach (DeviceMemorySegment segment in MemorySegments)
                        Array.Copy(segment.ReferencePage, segment.WorkingPage, segment.ReferencePage.Length);
                    return 0;
                default:
                    return ErrorUnknownCommand;
            }
        }

        public void SwitchTransportLayer(ICSCContextChangeTransportLayer context)
        {
            TransportLayerInstance = context.TransportLayerInstance;
        }

        public void PutVariableDescription(IVDVariableDescription variableDescription, ICSCContextDeleteVariableDescription context)
        {
            VariableDescription = variableDescription;
        }

        public bool HasMasterReferenceClock
        {
            get { return ReferenceClock != null; }
        }

        public bool UseSimTimestamps { set; get; }

        public bool SyncGroupMaster { get; set; }

        public bool SyncGroupMember { get; set; }

        public bool UseTimeStampRounding { get; set; }

        public void enableMasterReferenceClock(object masterReferenceClock)
        {
            ReferenceClock = masterReferenceClock;
        }

        public void disableMasterReferenceClock()
        {
            ReferenceClock = null;
        }

        public int getReferenceClock(out object referenceClock)
        {
            referenceClock = ReferenceClock;
            return referenceClock != null ? 0 : 1;
        }
    }
}
