/*
 * Tests GSI2Platform through two faces: the automation interface IPmGSI2Platform and the
 * platform's own members, which the property grid uses. The same bad value can throw through
 * automation yet be clamped or ignored in the grid, and the tests pin down each case. Other tests
 * cover connection state, events, page commands on the device, and property change names. The last
 * one walks every browsable property for text that looks like a resource key. The assembly
 * attribute turns off parallel runs, because these tests share process-wide state: an AppDomain
 * data slot here and an environment variable in the interface selection tests.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib;
using torneTec.InterfaceDefinitions.PlatformManagement.Util;
using torneTec.PlatformManagement.Automation;
using torneTec.PlatformObjects;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GSI2Tests
{
    /// <summary>The platform as the host creates and calls it.</summary>
    public class PlatformTests
    {
        /// <summary>
        /// xUnit creates a new class instance per test, so each test starts from a new platform
        /// with default settings.
        /// </summary>
        private readonly GSI2Platform platform = new GSI2Platform();

        private IPmGSI2Platform Automation
        {
            // Returns the platform itself, typed as the automation interface, so its explicit
            // implementations are reached.
            get { return platform; }
        }

        private GSI2Device Device
        {
            // The cast fails the test if the platform's device is not a GSI2Device.
            get { return (GSI2Device)platform.Device; }
        }

        [Fact]
        public void SettingIsRefusedWhileConnectedAndWrittenAfterDisconnect()
        {
            IPmXCPonEthernetSettings ethernet = Automation.GSI2EthernetSettings;
            Automation.Connect();
            // While connected, the setter throws and the value stays at its default of 5555. After
            // Disconnect, the same write succeeds.
            Assert.Throws<COMException>(() => ethernet.ECUPort = 6000);
            Assert.Equal(5555, ethernet.ECUPort);

            Automation.Disconnect();
            ethernet.ECUPort = 6000;
            Assert.Equal(6000, ethernet.ECUPort);
        }

        [Fact]
        public void ConnectAndStartMeasurementRaiseTheirEventsInOrder()
        {
            List<string> events = new List<string>();
            platform.PlatformConnected += (sender, e) => events.Add("Connected");
            platform.PlatformMeasurementStarting += (sender, e) => events.Add("Starting");
            platform.PlatformMeasurementStarted += (sender, e) => events.Add("Started");

            Automation.Connect();
            Automation.StartMeasurement();

            // The connect event comes first, then the starting and started events of the
            // measurement. Afterwards the session state shows DAQ running.
            Assert.Equal(new[] { "Connected", "Starting", "Started" }, events);
            Assert.Equal(ECUStateFlag.Set, Automation.SessionStates.DAQ_RUNNING);
        }

        [Fact]
        public void TimeoutOutOfRangeThrowsForAutomationAndIsClampedInTheGrid()
        {
            IPmXCPTimeoutSettings automated = Automation.GSI2Settings.Advanced.TimeoutSettings;
            // Through automation, 70000 is rejected and the value keeps its default of 1000.
            // Through the grid object, it is clamped to 65535.
            Assert.Throws<ArgumentException>(() => automated.T1 = 70000);
            Assert.Equal(1000, automated.T1);

            platform.GSI2Settings.Advanced.TimeoutSettings.T1 = 70000;
            Assert.Equal(65535, platform.GSI2Settings.Advanced.TimeoutSettings.T1);
        }

        [Fact]
        public void AutomationSetterIsRefusedWhileConfigurationIsLocked()
        {
            const string slot = "torneTec.PlatformManagement.Automation.ConfigurationAllowed";
            // The slot holds a flag and a message. False with "locked" must make automation
            // setters throw with that message. The finally block clears the slot, because it is
            // shared by the whole AppDomain.
            AppDomain.CurrentDomain.SetData(slot, new object[] { false, "locked" });
            try
            {
                InvalidOperationException error = Assert.Throws<InvalidOperationException>(() => Automation.GSI2Settings.QuickStart = true);
                Assert.Equal("locked", error.Message);
                Assert.False(Automation.GSI2Settings.QuickStart);
            }
            finally
            {
                AppDomain.CurrentDomain.SetData(slot, null);
            }
        }

        [Fact]
        public void PageCommandsReachTheDevice()
        {
            DeviceMemorySegment segment = Device.MemorySegments[0];
            // The first memory segment's pages are byte arrays, so a copy command is proven by a
            // single changed byte arriving on the other page.
            segment.WorkingPage[0] = 0x42;
            Automation.CopyWorkingPageToReferencePage();
            Assert.Equal(0x42, segment.ReferencePage[0]);

            segment.ReferencePage[1] = 0x17;
            Automation.CopyReferencePageToWorkingPage();
            Assert.Equal(0x17, segment.WorkingPage[1]);

            // Segments are reported as supported only after data page freezing is activated.
            Assert.Equal(false, platform.GetPlatformInformation(PlatformInformation.MemorySegmentsAreSupported));
            Automation.ActivateDataPageFreezing();
            Assert.Equal(true, platform.GetPlatformInformation(PlatformInformation.MemorySegmentsAreSupported));
        }

        [Fact]
        public void DevicePropertyChangesReachTheObjectsThatShowThem()
        {
            List<string> raised = new List<string>();
            PropertyChangedEventHandler record = (sender, e) => raised.Add(e.PropertyName);
            platform.GSI2TransportLayerSettings.TransportLayerLogging.PropertyChanged += record;
            platform.GSI2Settings.Advanced.TimeStampSettings.PropertyChanged += record;

            // Each device property name must raise the property name that its settings object
            // shows. Here 2 * 1024 * 1024 is a 2 MiB log size. The time stamp size must raise
            // exactly one change.
            platform.SetDevicePropertyValue("TlLogDir", "/tmp/gsi2-logs");
            Assert.Contains("LogFilesDirectoryName", raised);
            raised.Clear();
            platform.SetDevicePropertyValue("TlLogMaxSize", 2 * 1024 * 1024);
            Assert.Contains("MaxFileSizeForGrid", raised);
            raised.Clear();
            platform.SetDevicePropertyValue("XcpTSSize", torneTec.Common.InterfaceDefinitions.InternalDeviceEnumsLib.TimeStampSize.tsSize2);
            Assert.Equal(new[] { "UseTimeStamps" }, raised);
        }

        [Fact]
        public void StatusAndConfigurationCheckChangesAreRaisedUnderTheirGridNames()
        {
            List<string> raised = new List<string>();
            platform.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);
            Assert.Equal(GSI2ConfigurationCheckState.Unknown, Automation.ConfigurationCheck);

            Automation.Connect();
            Automation.StartMeasurement();

            Assert.Equal(GSI2ConfigurationCheckState.Succeeded, Automation.ConfigurationCheck);
            // Connect and start raise exactly these two names, in this order, and the check moves
            // from Unknown to Succeeded.
            Assert.Equal(new[] { "ConfigurationCheckForPropertyGrid", "SessionStates" }, raised);
        }

        [Fact]
        public void VersionPlaceholderIsShownInTheGridButRefusedToAutomation()
        {
            // Before any connection, the grid shows the default-value text, while the automation
            // getters throw instead of returning it.
            Assert.Equal(torneTec.PlatformObjects.Common.Resources.CommonResources.IDS_DEFAULT_VALUE, platform.ProtocolLayerVersion);
            Assert.Throws<COMException>(() => Automation.ProtocolLayerVersion);
            Assert.Throws<COMException>(() => Automation.SlaveIdentification.Item(0).Identifier);
        }

        [Fact]
        public void SlaveIdentificationIndexMustBeANumberInRange()
        {
            IPmXCPSlaveIdentifications identifications = Automation.SlaveIdentification;
            // A numeric index given as a double is accepted; a string is refused even if it holds
            // a number, and 4 is out of range.
            Assert.Equal(2, identifications.Item(2.0).Type);
            Assert.Throws<ArgumentException>(() => identifications.Item("2"));
            Assert.Throws<ArgumentOutOfRangeException>(() => identifications.Item(4));
        }

        [Fact]
        public void InvalidEcuAddressThrowsForAutomationAndIsIgnoredInTheGrid()
        {
            // Automation rejects the text, while the grid setter ignores it and keeps the default
            // of 127.0.0.2.
            Assert.Throws<ArgumentException>(() => Automation.GSI2EthernetSettings.ECUIPAddress = "not an address!");
            platform.GSI2EthernetSettings.ECUIPAddress = "not an address!";
            Assert.Equal("127.0.0.2", platform.GSI2EthernetSettings.ECUIPAddress);

        }

        [Fact]
        public void PreferredInternetProtocolIsOnlyWritableForAHostName()
        {
            // The default ECU address is numeric, so the protocol setter refuses. A host name
            // makes it writable, and an undefined enum value is still refused.
            Assert.Throws<InvalidOperationException>(() => platform.GSI2EthernetSettings.PreferredInternetProtocol = InternetProtocol.IPv6);
            platform.GSI2EthernetSettings.ECUIPAddress = "ecu.example";
            platform.GSI2EthernetSettings.PreferredInternetProtocol = InternetProtocol.IPv6;
            Assert.Equal(InternetProtocol.IPv6, platform.GSI2EthernetSettings.PreferredInternetProtocol);
            Assert.Throws<ArgumentOutOfRangeException>(() => platform.GSI2EthernetSettings.PreferredInternetProtocol = (InternetProtocol)7);
        }

        [Fact]
        public void GridShowsTextsAndNoResourceKeys()
        {
            List<string> keys = new List<string>();
            CollectResourceKeys(platform, "GSI2Platform", keys, new HashSet<object>());
            // On failure, the message lists each offending property path with its text.
            Assert.True(keys.Count == 0, string.Join(Environment.NewLine, keys));
        }

        /// <summary>Walks the properties as the grid shows them, into every expandable settings object.</summary>
        private static void CollectResourceKeys(object instance, string path, List<string> keys, HashSet<object> seen)
        {
            // The set stops repeated objects and cycles between settings objects from being walked
            // twice or forever.
            if (!seen.Add(instance))
            {
                return;
            }
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(instance, new Attribute[] { BrowsableAttribute.Yes }))
            {
                foreach (string text in new[] { property.DisplayName, property.Description })
                {
                    // Flags text made of two or more letter and digit runs joined by underscores:
                    // "IDS_ECU_PORT" matches, but "ECU port" does not. Text equal to the
                    // property's name is not flagged, and null text counts as empty.
                    if (text != property.Name && Regex.IsMatch(text ?? "", "^[A-Za-z0-9]+(_[A-Za-z0-9]+)+$"))
                    {
                        keys.Add(path + "." + property.Name + ": " + text);
                    }
                }
                // Only expandable properties with a non-null value are walked, and the path grows
                // with each level, as in "GSI2Platform.GSI2Settings.Advanced".
                if (property.Converter.GetPropertiesSupported())
                {
                    object value = property.GetValue(instance);
                    if (value != null)
                    {
                        CollectResourceKeys(value, path + "." + property.Name, keys, seen);
                    }
                }
            }
        }
    }
}
