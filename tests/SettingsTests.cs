/*
 * Exercises the rules the GSI2 platform's settings objects keep, with one xUnit fact per rule.
 * Each fact works on the fresh GSI2Platform field and checks both sides of the mapping. One side
 * sets a value through a typed settings wrapper and reads the raw device property back through
 * Stored. The other writes the raw property with SetDevicePropertyValue and checks what the
 * wrapper reports. Facts that touch the process-wide environment variable restore it before they
 * finish.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using torneTec.Common.BasicVarDesc;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib;
using torneTec.Common.InterfaceDefinitions.InternalDeviceEnumsLib;
using torneTec.Common.VariableFramework.RasterService.Interfaces.Provider;
using torneTec.ControlDeskSequenceController.Interfaces;
using torneTec.PlatformManagement.Automation;
using torneTec.PlatformObjects;
using torneTec.PlatformObjects.GSI2;
using Xunit;

namespace GSI2Tests
{
    /// <summary>The rules that the settings objects keep.</summary>
    public class SettingsTests
    {
        /// <summary>
        /// xUnit builds a new SettingsTests instance for every fact, so each fact starts from an
        /// unchanged platform.
        /// </summary>
        private readonly GSI2Platform platform = new GSI2Platform();

        /// <summary>
        /// Returns the raw value stored under a device property name, so facts can compare wrapper
        /// values with the stored strings, numbers or enums.
        /// </summary>
        private object Stored(string name)
        {
            return platform.GetPropertyValueFromDeviceProperty(name);
        }

        [Fact]
        public void PreferFlagsNeedTheirReadFlag()
        {
            GSI2SettingsAdvanced advanced = platform.GSI2Settings.Advanced;
            advanced.PreferXCPSettingsFromECU = true;
            advanced.ReadXCPSettingsFromECU = false;
            // Clearing the read flag forces the prefer flag to read false.
            Assert.False(advanced.PreferXCPSettingsFromECU);
            // Any write to the prefer flag throws while its read flag is off, even a write of
            // false.
            Assert.Throws<COMException>(() => advanced.PreferXCPSettingsFromECU = false);
            // The A2L pair keeps the same rule as the ECU pair.
            Assert.Throws<COMException>(() => { advanced.ReadXCPSettingsFromA2L = false; advanced.PreferXCPSettingsFromA2L = true; });

            advanced.ReadXCPSettingsFromECU = true;
            // The earlier true comes back once reading is enabled again, so the prefer value is
            // kept rather than cleared.
            Assert.True(advanced.PreferXCPSettingsFromECU);
        }

        [Fact]
        public void QuickStartAndPrepareQuickStartExcludeEachOther()
        {
            GSI2Settings settings = platform.GSI2Settings;
            settings.QuickStart = true;
            // Preparing for quick start sets PrepareQuickStart and clears QuickStart.
            platform.PrepareECUForQuickStart();
            Assert.True(settings.PrepareQuickStart);
            Assert.False(settings.QuickStart);

            settings.QuickStart = true;
            // Setting QuickStart in turn clears PrepareQuickStart, so at most one of the two reads
            // true.
            Assert.False(settings.PrepareQuickStart);

            ((IPmGSI2Platform)platform).ClearQuickStartConfiguration();
            Assert.False(settings.QuickStart);
        }

        [Fact]
        public void DisabledChecksumCalculationKeepsTheLastAlgorithm()
        {
            GSI2ChecksumCalculation checksum = platform.GSI2Settings.ChecksumCalculation;
            // Seeds the raw algorithm name that the wrapper must map to Crc32.
            platform.SetDevicePropertyValue("SelectedCSAlgorithm", "CRC_32");
            checksum.UseChecksumCalculation = false;
            // Disabling writes "disabled" into the stored algorithm, yet the Algorithm getter
            // still reports Crc32.
            Assert.Equal("disabled", Stored("SelectedCSAlgorithm"));
            Assert.Equal(XCPChecksumCalculationType.Crc32, checksum.Algorithm);

            checksum.UseChecksumCalculation = true;
            // Re-enabling writes the kept algorithm back as "CRC_32".
            Assert.Equal("CRC_32", Stored("SelectedCSAlgorithm"));
            platform.SetDevicePropertyValue("SelectedCSAlgorithm", "CRC_64");
            // A stored name the wrapper does not map makes the getter throw instead of returning a
            // default.
            Assert.Throws<ArgumentException>(() => checksum.Algorithm);
        }

        [Fact]
        public void CommunicationLoggingImpliesConfigurationLogging()
        {
            GSI2TransportLayerLogging logging = platform.GSI2TransportLayerSettings.TransportLayerLogging;
            logging.Configuration = TransportLayerConfigurationLogging.Activated;
            // Both logging switches share the single TLLogLevel property: configuration alone
            // gives LEVEL_1.
            Assert.Equal("LEVEL_1", Stored("TLLogLevel"));
            logging.Communication = TransportLayerCommunicationLogging.Activated;
            Assert.Equal("LEVEL_2", Stored("TLLogLevel"));
            // LEVEL_2 covers communication and configuration, so configuration still reads
            // Activated.
            Assert.Equal(TransportLayerConfigurationLogging.Activated, logging.Configuration);

            logging.Configuration = TransportLayerConfigurationLogging.Deactivated;
            Assert.Equal("LEVEL_0", Stored("TLLogLevel"));
            // Turning configuration off drops the level to LEVEL_0, which switches communication
            // off as well.
            Assert.Equal(TransportLayerCommunicationLogging.Deactivated, logging.Communication);
        }

        [Fact]
        public void BlankLogDirectoryMeansTheDefaultDirectory()
        {
            GSI2TransportLayerLogging logging = platform.GSI2TransportLayerSettings.TransportLayerLogging;
            logging.LogFilesDirectoryName = "/var/log/gsi2";
            // A non-blank directory sets UseTlLogDirDefault to 0 and is returned unchanged.
            Assert.Equal(0, Stored("UseTlLogDirDefault"));
            Assert.Equal("/var/log/gsi2", logging.LogFilesDirectoryName);

            logging.LogFilesDirectoryName = "  ";
            // Whitespace only counts as blank: the flag becomes 1 and the getter reports the
            // default path instead of the spaces.
            Assert.Equal(1, Stored("UseTlLogDirDefault"));
            Assert.Equal(torneTec.PlatformBase.LogFilePathConverter.DefaultPath, logging.LogFilesDirectoryName);
        }

        [Fact]
        public void GridSizesAreKilobytesAndMegabytesClampedToTheDeviceRange()
        {
            GSI2TLSettings transportLayer = platform.GSI2TransportLayerSettings;
            transportLayer.EthernetReceiveBufferSizeForGrid = 128;
            // The grid value is in kilobytes, so 128 is stored as 128 * 1024 = 131072 bytes.
            Assert.Equal(128 * 1024, transportLayer.EthernetReceiveBufferSize);
            transportLayer.EthernetSendBufferSizeForGrid = 1;
            // A value below the device range is raised to its lowest value, here 1 to 8.
            Assert.Equal(8, transportLayer.EthernetSendBufferSizeForGrid);
            // Through the automation interface an out-of-range MessageBufferSize throws rather
            // than being clamped.
            Assert.Throws<ArgumentException>(() => ((IPmGSI2TransportLayerSettings)transportLayer).MessageBufferSize = 1);

            platform.GSI2TransportLayerSettings.TransportLayerLogging.MaxFileSizeForGrid = 0;
            // The log file size grid clamps 0 up to 1.
            Assert.Equal(1, platform.GSI2TransportLayerSettings.TransportLayerLogging.MaxFileSizeForGrid);
        }

        [Fact]
        public void ThreadPriorityAndProtocolAreStoredUnderTheDeviceNames()
        {
            ((IPmGSI2TransportLayerSettings)platform.GSI2TransportLayerSettings).CommunicationThreadPriority = XCPThreadPriority.XcpHighestPriority;
            // The priority enum is stored under the device's own name for it.
            Assert.Equal("THREAD_PRIORITY_HIGHEST", Stored("XcpTLThreadPrio"));
            platform.EthernetSettings.EthernetProtocol = EthernetProtocol.TCP;
            Assert.Equal("TCP", Stored("EthProtocol"));
            platform.SetDevicePropertyValue("EthProtocol", "SCTP");
            // An unknown stored protocol string makes the getter throw ArgumentException.
            Assert.Throws<ArgumentException>(() => platform.EthernetSettings.EthernetProtocol);
        }

        [Fact]
        public void TimeStampSizeNoneSwitchesTimeStampsOff()
        {
            GSI2TimeStampSettings timeStamps = platform.GSI2Settings.Advanced.TimeStampSettings;
            // xtssNone is not a valid Size value, yet assigning it is still accepted below.
            Assert.False(timeStamps.IsValidEnumValue("Size", typeof(XCPTimeStampSize), XCPTimeStampSize.xtssNone));
            timeStamps.Size = XCPTimeStampSize.xtssNone;
            Assert.False(timeStamps.UseTimeStamps);
            // Assigning xtssNone turns UseTimeStamps off and leaves tsSize4 as the stored size.
            Assert.Equal(TimeStampSize.tsSize4, Stored("XcpTSSize"));

            platform.SetDevicePropertyValue("XcpTSSize", TimeStampSize.tsNone);
            // Reading a raw tsNone yields xtssSize1 and writes tsSize1 back, so this getter
            // changes the stored value.
            Assert.Equal(XCPTimeStampSize.xtssSize1, timeStamps.Size);
            Assert.Equal(TimeStampSize.tsSize1, Stored("XcpTSSize"));

            timeStamps.Resolution = XCPTimeStampResolution.xrtsrTens_Of_Microseconds;
            // Tens of microseconds maps to tsrMicroSecond10.
            Assert.Equal(TimeStampResolution.tsrMicroSecond10, Stored("XcpTSResolution"));
        }

        [Fact]
        public void ConfigurationLetsTimeoutsAndStatusDetectionChangeWhileConnected()
        {
            GSI2SettingsAdvanced advanced = platform.GSI2Settings.Advanced;
            ((IPmGSI2Platform)platform).Connect();
            // Once connected, timeout and status-detection writes throw COMException.
            Assert.Throws<COMException>(() => advanced.TimeoutSettings.T2 = 3000);
            Assert.Throws<COMException>(() => advanced.CyclicStatusDetection = false);

            string file = Path.GetTempFileName();
            // The file sets TimeoutsModificationAfterConnect=1, which allows both writes below
            // even though the platform connected before the file existed.
            File.WriteAllText(file, "[Platforms\\XCP]\nTimeoutsModificationAfterConnect=1\n[Platforms\\XCPonCAN]\nEnableEnhancedSet=1\n");
            Environment.SetEnvironmentVariable("TORNETEC_CONFIGURATION", file);
            try
            {
                advanced.TimeoutSettings.T2 = 3000;
                advanced.CyclicStatusDetection = false;
                Assert.Equal(3000, advanced.TimeoutSettings.T2);
                Assert.False(advanced.CyclicStatusDetection);
            }
            finally
            {
                // The variable is process-wide, so it is reset and the file deleted even when an
                // assertion fails.
                Environment.SetEnvironmentVariable("TORNETEC_CONFIGURATION", null);
                File.Delete(file);
            }
        }

        [Fact]
        public void AutomationCallsFromAnotherThreadReachTheSettings()
        {
            IPmGSI2Platform automation = platform;
            Exception error = null;
            // Exceptions are caught on the worker thread and checked after Join, so a failure
            // there fails this fact.
            Thread caller = new Thread(() =>
            {
                try
                {
                    automation.GSI2EthernetSettings.ECUPort = 7000;
                    automation.GSI2TransportLayerSettings.CommunicationThreadPriority = XCPThreadPriority.XcpAboveNormalPriority;
                    Assert.Equal(7000, automation.GSI2EthernetSettings.ECUPort);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });
            caller.Start();
            caller.Join();
            // Join has completed, so the worker's assignment to error is visible here.
            Assert.Null(error);
            // The priority written from the other thread reached the device property.
            Assert.Equal("THREAD_PRIORITY_ABOVE_NORMAL", Stored("XcpTLThreadPrio"));
        }

        [Fact]
        public void RasterProvidersFollowTheTransportLayerSwitch()
        {
            GSI2Device device = (GSI2Device)platform.Device;
            // A description with a .dbc file and a single raster is rejected with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => platform.AddVariableDescription(new VDVariableDescription("Odd", "ecu.dbc", "10ms")));

            IVDVariableDescription description = new VDVariableDescription("Engine", "engine.a2l", "10ms", "100ms");
            IRasterProvider[] providers = platform.AddVariableDescription(description).ToArray();
            // One provider is created per raster name, in the order the names were given.
            Assert.Equal(new[] { "10ms", "100ms" }, providers.Select(provider => provider.RasterName));
            Assert.All(providers, provider => Assert.Equal(1, provider.TransportLayer.Instance));

            platform.SwitchTransportLayer(new CSCContextChangeTransportLayer(2));
            Assert.Equal(2, platform.GSI2InstanceSelection.SelectedInstance.TransportLayerInstance);
            // Switching the transport layer updates the selection and the providers created
            // earlier.
            Assert.All(providers, provider => Assert.Equal(2, provider.TransportLayer.Instance));

            Assert.Same(description, device.VariableDescription);
            platform.DeleteVariableDescription("Engine");
            // Deleting by name clears the device's reference, which until then was the same object
            // that was passed in.
            Assert.Null(device.VariableDescription);
        }

        [Fact]
        public void SyncGroupCallsReachTheDevice()
        {
            object clock = new object();
            // No reference clock is set until enableMasterReferenceClock is called.
            Assert.Null(platform.getReferenceClock());
            platform.enableMasterReferenceClock(clock);
            Assert.True(platform.HasMasterReferenceClock);
            // The platform returns the same clock object it was given.
            Assert.Same(clock, platform.getReferenceClock());
        }
    }
}
