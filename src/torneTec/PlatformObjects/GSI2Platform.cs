/*
 * Represents one GSI2 platform as a COM-visible object. It builds its settings and state
 * sub-objects once and exposes them twice: to the property grid through attributed properties, and
 * to automation through explicit IPmGSI2Platform members. Sync-group calls go to the Device when
 * it implements ISyncGroupMember, and page-handling and quick-start-clear requests go to it as
 * ExecuteCommand calls. Each explicit automation member checks m_STAInvoker.InvokeRequired: if it
 * is true, the member hands a delegate to m_STAInvoker.Call; if not, it runs the work inside an
 * AutomationFlag(true) scope. Device property changes arrive in OnSingleDevicePropertyChanged,
 * which routes them to the settings objects and raises PropertyChanged. GetRasterProvider builds a
 * raster provider per variable description and keeps the last one, so that SwitchTransportLayer
 * can pass transport-layer changes to it.
 */
using torneTec.ControlDesk.ReentrancyLib.Sync;
using torneTec.InterfaceDefinitions.PlatformManagement.Util;
using torneTec.PlatformObjects.Common;
using torneTec.PlatformObjects.Common.Resources;
using torneTec.PlatformObjects.Controls;
using torneTec.PlatformObjects.Ethernet;
using torneTec.PlatformObjects.GSI2;
using torneTec.PlatformObjects.GSI2.Interfaces;
using torneTec.PlatformObjects.UITypeEditors;
using torneTec.PlatformObjects.XCP;
using torneTec.PlatformObjects.XCP.TLConfig;
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.PlatformManagement.Automation;
using torneTec.InterfaceDefinitions.DeviceInterfaces;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib;
using torneTec.Visualization;
using torneTec.Visualization.PropertyGrid;
using System.ComponentModel;
using torneTec.Common.Automation;
using torneTec.Common.BasicVarDesc;
using torneTec.Common.MessageHandler;
using torneTec.Common.VariableFramework.RasterService.Interfaces.Provider;
using torneTec.Common.VariableFramework.VariableDescriptionModel;
using torneTec.Common.VariableFramework.RasterService.Provider.Xcp.TransportLayer;
using torneTec.ControlDesk;
using torneTec.ControlDesk.Devices.Raster;
using torneTec.ControlDesk.Devices.VariableDescription;
using torneTec.ControlDesk.VariablesManagementInterfaces;
using ResourceManager = System.Resources.ResourceManager;
using torneTec.ControlDeskSequenceController.Interfaces;


namespace torneTec.PlatformObjects
{
    /// <summary>
    /// This object implements torneTec.PlatformManagement.Automation.IPmGSI2Platform
    /// and is visible to COM.
    /// </summary>
    [ComVisible(true)]
    [ComDefaultInterface(typeof(torneTec.PlatformManagement.Automation.IPmGSI2Platform))]
    [Guid("B0A35A8A-ECBC-4C87-AD06-9153CB02ED32")]
    [WizardPages(SupportedPages.Configure | SupportedPages.Calibrate)]
    [Configure(false)]
    public class GSI2Platform : DeviceExtensionBase,
                                IPmGSI2Platform,
                                IPlatformCalibration,
                                IPlatformMeasurement,
                                System.ComponentModel.INotifyPropertyChanged,
                                IConnectionEvents,
                                ICalibrationEvents,
                                IMeasurementEvents,
                                IConnectionDeviceEvents,
                                ICalibrationDeviceEvents,
                                IMeasurementDeviceEvents,
                                IPlatformSyncGroupMember,
                                ISupportTransportLayerSwitch,
                                ISupportingCleanUpOnDeleteVariableDescription
    {
        /// <summary>
        /// Name of the device property that holds the configuration check state. ConfigurationCheck
        /// reads the state under this name, and OnSingleDevicePropertyChanged uses the same name to
        /// spot changes to it, so both rely on this one string.
        /// </summary>
        private const string DevPropGsi2ConfigCheckState = "GSI2ConfigurationCheckState";

        /// <summary>
        /// The namespace of the GSI2 PlatformObjects resources. In GSI2 extension element model
        /// </summary>
        public const string ResourcesNamespace = "torneTec.PlatformObjects.Properties.Resources";

        /// <summary>
        /// The assembly where the GSI2 PlatformObjects resources are located.  In GSI2 extension element model
        /// </summary>
        public const string ResourcesAssembly = "torneTec.Platform.GSI2DeviceExtension";

        /// <summary>
        /// The category GSI2 available hardware.
        /// </summary>
        public const string CategoryGSI2InstanceSelection = "Cat_GSI2InstanceSelection";

        /// <summary>
        /// The category GSI2 ethernet settings.
        /// </summary>
        public const string CategoryGSI2EthernetSettings = "Cat_GSI2EthernetSettings";

        /// <summary>
        /// The category GSI2 settings.
        /// </summary>
        public const string CategoryGSI2Settings = "Cat_GSI2Settings";

        /// <summary>
        /// The category ethernet settings.
        /// </summary>
        public const string CategoryEthernetSettings = "Cat_EthernetSettings";

        /// <summary>
        /// The category transport layer settings.
        /// </summary>
        public const string CategoryTransportLayerSettings = "Cat_TranportLayerSettings";

        /// <summary>
        /// The category transport layer logging.
        /// </summary>
        public const string CategoryTransportLayerLogging = "Cat_TLLogging";

        /// <summary>
        /// The category network adapter.
        /// </summary>
        public const string CategoryNetworkAdapter = "Cat_NetworkAdapterSelection";

        /// <summary>
        /// The settings and state objects below are created once, in the constructor, each with
        /// this platform as its owner. The grid properties return these same instances, and so do
        /// the explicit automation members that call those properties. Both paths therefore read
        /// and change one shared set of objects.
        /// </summary>
        private GSI2EthernetSettings gsi2EthernetSettings;
        private GSI2EthernetProtocolSettings ethernetSettings;
        private GSI2TLSettings gsi2TLSettings;
        private NetworkAdapterSelection selectNetworkAdapter;
        private GSI2GeneralSettings generalSettings;
        private GSI2Settings gsi2Settings;
        private XCPInstanceSelection xcpInstanceSelection;
        /// <summary>
        /// Exposed as SessionStates. OnSingleDevicePropertyChanged raises PropertyChanged with the
        /// name "SessionStates" when the device reports "GetStatusVal", so bound views re-read it.
        /// </summary>
        private GSI2SessionStates xcpSessionStates;
        private GSI2SlaveIdentifications xcpSlaveIdentifications;
        /// <summary>
        /// Returned by MemorySegments only after UpdateMemorySegmentsCollection has run on it.
        /// Callers therefore see the refreshed collection, never the state left from an earlier
        /// read.
        /// </summary>
        private PmMemorySegments memorySegments;

        /// <summary>
        /// Created together with the platform and never replaced. Every explicit IPmGSI2Platform
        /// member asks it whether InvokeRequired is true before doing any work.
        /// </summary>
        private readonly STAInvoker m_STAInvoker = new STAInvoker();

        /// <summary>
        /// Holds the XcpRaster from the most recent GetRasterProvider call, and each call replaces
        /// it. SwitchTransportLayer forwards the transport-layer context to whichever instance is
        /// stored here at that moment.
        /// </summary>
        private XcpRaster xcpRasterProvider;
        

        /// <summary>
        /// Creates an instance of the <see cref="GSI2Platform"/> class.
        /// </summary>
        public GSI2Platform()
        {
            // Every sub-object receives this platform as its owner, so it can reach the platform
            // and its other settings. HardwareInfoProvider is the one member built here without a
            // reference to the platform.
            gsi2EthernetSettings = new GSI2EthernetSettings(this);
            ethernetSettings = new GSI2EthernetProtocolSettings(this);
            gsi2TLSettings = new GSI2TLSettings(this);
            selectNetworkAdapter = new NetworkAdapterSelection(this);
            generalSettings = new GSI2GeneralSettings(this);
            gsi2Settings = new GSI2Settings(this);
            xcpInstanceSelection = new XCPInstanceSelection(this);
            xcpSessionStates = new GSI2SessionStates(this);
            xcpSlaveIdentifications = new GSI2SlaveIdentifications(this);
            memorySegments = new PmMemorySegments(this);
            // HardwareInfoProvider has only a getter, so this constructor is the only place it can
            // be assigned. Every later read returns the same GSI2HardwareInfoProvider.
            HardwareInfoProvider = new GSI2HardwareInfoProvider();
        }

        /// <summary>
        /// Source of hardware interface information for this platform. Code that offers hardware
        /// choices can reach it through the platform; the interface-selection wizard page is
        /// created with this platform.
        /// </summary>
        internal IGSI2HardwareInfoProvider HardwareInfoProvider
        {
            get;
        }

        /// <summary>
        /// Copies a chosen hardware interface into the settings: the protocol goes into
        /// EthernetSettings, and the ECU IP address and port go into GSI2EthernetSettings. It then
        /// tries to select a local network adapter on the same subnet as the ECU. A null selection
        /// changes nothing.
        /// </summary>
        internal void SetGSI2InterfaceSelection(IGSI2HardwareInterfaceInfo selection)
        {
            if (selection != null)
            {
                EthernetSettings.EthernetProtocol = selection.Protocol;
                GSI2EthernetSettings.ECUIPAddress = selection.IPAddress;
                GSI2EthernetSettings.ECUPort = selection.Port;

                // Only an empty subnet mask skips adapter matching. In that case the protocol,
                // address and port are still copied, but the current adapter selection is left as
                // it is.
                if (string.Empty != selection.SubnetMask)
                {
                    foreach (NetworkAdapter networkAdapter in NetworkAdapterSelection.AvailableNetworkAdapters)
                    {
                        // Each candidate adapter's own subnet mask is looked up from its IP
                        // address, so that the helper can compare the ECU's address and mask with
                        // the adapter's address and mask.
                        string networkAdapterSubnetMask = GSI2AvailableHardwareHelper.GetNetworkAdapterSubnetMask(networkAdapter.IPAddress);
                        if (GSI2AvailableHardwareHelper.IsSameSubnet(selection.IPAddress, selection.SubnetMask, networkAdapter.IPAddress, networkAdapterSubnetMask))
                        {
                            // The first adapter that IsSameSubnet accepts is selected, and the
                            // loop stops there, so any later adapters that would also match are
                            // ignored. If no adapter matches, the earlier selection stays in
                            // place.
                            networkAdapter.Select();
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a fixed identifier to the base class. It differs from the Guid attribute on the
        /// class itself, which identifies the COM class rather than the device.
        /// </summary>
        protected override Guid GetDeviceGuid()
        {
            return new Guid("3D125F0A-0DEA-4733-9DB7-EEADE5B56488");
        }

        [Browsable(false)]
        public override PfmPlatformType ProvidedPlatformType
        {
            // Always reports GSI2. The property is hidden from the grid because it never varies
            // for this class.
            get { return PfmPlatformType.GSI2; }
        }

        protected override int GetSubModuleNumber()
        {
            // Fixed value handed to the base class. Nothing in this class changes it.
            return 320;
        }

        /// <summary>
        /// Runs the action while holding the object returned by
        /// ReentrancyLock.GetToolautomationLock; the using block disposes that object after the
        /// action, whether it returns or throws. Only Connect, Disconnect, StartMeasurement,
        /// StopMeasurement, StartOnlineCalibration and StopOnlineCalibration use it, and only in
        /// their InvokeRequired branch, around the m_STAInvoker.Call.
        /// </summary>
        private void StaInvokerDecoration(Action action)
        {
            using (ReentrancyLock.GetToolautomationLock())
            {
                action.Invoke();
            }
        }

        #region PMClasses

        /// <summary>
        /// Gets the ethernet settings.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [LocalizableCategory(CategoryEthernetSettings, ResourcesNamespace, ResourcesAssembly, 27000)]
        [HelpID(50491424)]

        public IPmEthernetSettings EthernetSettings
        {
            // Exposes the GSI2EthernetProtocolSettings instance through the IPmEthernetSettings
            // interface. SetGSI2InterfaceSelection writes the chosen protocol through this same
            // property.
            get { return ethernetSettings; }
        }

        /// <summary>
        /// Gets the network adapter selection.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [LocalizableCategory(CategoryNetworkAdapter, ResourcesNamespace, ResourcesAssembly, 28000)]

        [HelpID(50491425)]
        public NetworkAdapterSelection NetworkAdapterSelection
        {
            // The same NetworkAdapterSelection instance that SetGSI2InterfaceSelection searches
            // when it picks an adapter on the ECU's subnet.
            get { return selectNetworkAdapter; }
        }

        /// <summary>
        /// Gets the GSI2 ethernet settings.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [LocalizableCategory(CategoryGSI2EthernetSettings, ResourcesNamespace, ResourcesAssembly, 26500)]

        [HelpID(50491426)]
        public GSI2EthernetSettings GSI2EthernetSettings
        {
            // Receives the ECU IP address and port from SetGSI2InterfaceSelection.
            // OnSingleDevicePropertyChanged also forwards "EthProtocol" changes to it.
            get { return gsi2EthernetSettings; }
        }

        /// <summary>
        /// Gets the transport layer settings.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [LocalizableCategory(CategoryTransportLayerSettings, ResourcesNamespace, ResourcesAssembly, 25000)]

        [HelpID(50491427)]
        public GSI2TLSettings GSI2TransportLayerSettings
        {
            // OnSingleDevicePropertyChanged forwards "EthProtocol" changes to this object, and
            // passes "TlLogDir" and "TlLogMaxSize" changes to its TransportLayerLogging part.
            get { return gsi2TLSettings; }
        }

        /// <summary>
        /// Gets the general settings
        /// </summary>
        [LocalizableCategory("IDS_CATEGORY_GENERAL_SETTINGS", "torneTec.PlatformObjects.Common.Resources.CommonResources", "torneTec.PlatformBase", -10000)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [HelpID(50491428)]
        public GSI2GeneralSettings GeneralSettings
        {
            // Category strings and resources for this property come from the common resources, not
            // from the GSI2 resource namespace used by the other settings.
            get { return generalSettings; }
        }

        /// <summary>
        /// Provide wizard pages.
        /// </summary>
        /// <param name="purpose">The purpose of the wizard(Configuration/Measurement/Calibration).</param>
        /// <param name="commandID">The command ID for the popup menu item that led to creation of the wizard.</param>
        /// <returns>The wizard pages to be displayed to the user.</returns>
        public override object[] ProvideWizardPages(WizardPurpose purpose, int commandID)
        {
            // Stays null unless a branch below fills it. A calibrate request with any command ID
            // other than 41051 therefore returns null.
            object[] wizardPages = null;
            //Configure
            if (purpose == WizardPurpose.Configure)
            {
                // Example: if the base class returns 3 configure pages, the result has 4 entries.
                // The GSI2 interface selection page sits at index 0, and the base pages are copied
                // to indexes 1 to 3 in their original order.
                object[] configPages = base.ProvideWizardPages(purpose, commandID);
                wizardPages = new object[configPages.Length + 1];
                wizardPages[0] = new GSI2InterfaceSelectionWizardPage(this);
                configPages.CopyTo(wizardPages, 1);
            }
            //Calibrate
            else if (purpose == WizardPurpose.Calibrate)
            {
                // Only this command ID produces a calibrate page: one MemorySegmentsControl,
                // filled from MemorySegments, which means the collection is refreshed just before
                // it is shown.
                if (41051 == commandID)
                {
                    MemorySegmentsControl memSegmentControl = new MemorySegmentsControl();
                    memSegmentControl.InitData(MemorySegments);

                    wizardPages = new object[] { memSegmentControl };
                }
            }
            //Measure
            else
            {
                // Measurement and any other purpose besides Configure and Calibrate get the base
                // class's pages unchanged.
                wizardPages = base.ProvideWizardPages(purpose, commandID);
            }

            return wizardPages;
        }

        public override bool HasPlatformInformation(PlatformInformation poInformation)
        {
            // Reports memory-segment support as always available to query. Every other kind of
            // information is left to the base class.
            bool fHasInformation = false;

            if (poInformation == PlatformInformation.MemorySegmentsAreSupported)
            {
                fHasInformation = true;
            }
            else
            {
                fHasInformation = base.HasPlatformInformation(poInformation);
            }
            return fHasInformation;
        }

        public override object GetPlatformInformation(PlatformInformation poInformation)
        {
            object varPropertyValue = null;

            if (poInformation == PlatformInformation.MemorySegmentsAreSupported)
            {
                // The answer is a bool: true only when PageConcept equals PageIsFrozen, and false
                // for any other page concept.
                varPropertyValue = PageConcept == PageConcept.PageIsFrozen;
            }
            else
            {
                varPropertyValue = base.GetPlatformInformation(poInformation);
            }
            return varPropertyValue;
        }

        /// <summary>
        /// Routes a device property change by name. Transport-layer logging names go to the logging
        /// settings, and "EthProtocol" goes to both the Ethernet and the transport-layer settings.
        /// "GetStatusVal" and the configuration check state name are turned into PropertyChanged
        /// notifications for the grid-facing properties that depend on them.
        /// </summary>
        public override int OnSingleDevicePropertyChanged(string propertyName)
        {
            if (propertyName.Equals("TlLogDir") || propertyName.Equals("TlLogMaxSize"))
            {
                // Only the logging sub-object of the transport-layer settings is told about these
                // two names; the transport-layer settings object itself is not.
                gsi2TLSettings.TransportLayerLogging.OnSingleDevicePropertyChanged(propertyName);
            }
            else if (propertyName.Equals("EthProtocol"))
            {
                // A protocol change reaches the GSI2 Ethernet settings first and then the
                // transport-layer settings, since both expose values that depend on the protocol.
                gsi2EthernetSettings.OnSingleDevicePropertyChanged(propertyName);
                gsi2TLSettings.OnSingleDevicePropertyChanged(propertyName);
            }
            else if (propertyName.Equals("GetStatusVal"))
            {
                // The event is raised under the property name SessionStates, not GetStatusVal, so
                // handlers re-read SessionStates. With no handlers attached, nothing is raised.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("SessionStates"));
                }
            }
            else if (propertyName.Equals(DevPropGsi2ConfigCheckState))
            {
                // The notification names ConfigurationCheckForPropertyGrid, the grid-facing LED
                // property, because ConfigurationCheck itself is hidden from the grid.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ConfigurationCheckForPropertyGrid"));
                }
            }
            // gsi2Settings and its time stamp settings see every property change, including the
            // names already handled above.
            // The method always returns 0.
            gsi2Settings.UpdateProperty(propertyName);
            gsi2Settings.Advanced.TimeStampSettings.UpdateProperty(propertyName);
            return 0;
        }

        /// <summary>
        /// Prepares the ECU for quick start.
        /// </summary>
        public void PrepareECUForQuickStart()
        {
            // Only sets a flag on gsi2Settings; no device command is sent here. Whatever follows
            // from the flag is up to GSI2Settings.
            gsi2Settings.PrepareQuickStart = true;
        }

        /// <summary>
        /// Gets the GSI2 settings
        /// </summary>
        [LocalizableCategory(CategoryGSI2Settings, ResourcesNamespace, ResourcesAssembly, 26000)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [HelpID(50491429)]
        public GSI2Settings GSI2Settings
        {
            // The same GSI2Settings instance that OnSingleDevicePropertyChanged updates on every
            // device property change.
            get { return gsi2Settings; }
        }

        /// <summary>
        /// Gets the XCP instance selection.
        /// </summary>
        [LocalizableCategory(CategoryGSI2InstanceSelection, ResourcesNamespace, ResourcesAssembly, 27400)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [HelpID(50491629)]
        public XCPInstanceSelection GSI2InstanceSelection
        {
            // Its SelectedInstance supplies the transport-layer instance that GetRasterProvider
            // passes to XcpRaster.
            get { return xcpInstanceSelection; }
        }

        #endregion // PM Class properties

        #region PM methods + properties

        public void CopyWorkingPageToReferencePage()
        {
            // This method and the three like it send the same main command, 44510, to the Device
            // and differ only in the sub-command; all three extra parameters are 0. The parameters
            // are passed by ref as objects, as ExecuteCommand requires.
            object subCommand = 44514;
            object param1 = 0;
            object param2 = 0;
            object param3 = 0;
            // The returned error code is handed to HandleStack in every one of these page and
            // quick-start commands.
            Int32 xErrorCode = Device.ExecuteCommand(44510, ref subCommand, ref param1, ref param2, ref param3);
            HandleStack(xErrorCode);
        }

        public void ActivateDataPageFreezing()
        {
            // Here the sub-command equals the main command value, 44510.
            object subCommand = 44510;
            object param1 = 0;
            object param2 = 0;
            object param3 = 0;
            Int32 xErrorCode = Device.ExecuteCommand(44510, ref subCommand, ref param1, ref param2, ref param3);
            HandleStack(xErrorCode);
        }

        public void ClearQuickStartConfiguration()
        {
            // Same command, with sub-command 44512.
            object subCommand = 44512;
            object param1 = 0;
            object param2 = 0;
            object param3 = 0;
            Int32 xErrorCode = Device.ExecuteCommand(44510, ref subCommand, ref param1, ref param2, ref param3);
            HandleStack(xErrorCode);
        }

		[LocalizableCategory("Cat_XCP_ECUInformation", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase", 28500)]
		[LocalizableDisplayName("XCP_PLATFORM_ECUSTATE_DISPLAYNAME", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
		[LocalizableDescription("XCP_PLATFORM_ECUSTATE_DESCRIPTION", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
		[OwnerDrawCell(typeof(OwnerDrawGlyphLedCell))]
        [SortOrder(10)]
		[HelpID(50446352)]
		public GSI2SessionStates SessionStates
        {
            get { return xcpSessionStates; }
        }

		[LocalizableCategory("Cat_XCP_ECUInformation", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase", 28500)]
		[LocalizableDisplayName("XCP_PLATFORM_SLAVEIDS_DISPLAYNAME", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
		[LocalizableDescription("XCP_PLATFORM_SLAVEIDS_DESCRIPTION", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[SortOrder(150)]
		[HelpID(50446353)]
		public GSI2SlaveIdentifications SlaveIdentification
        {
            get { return xcpSlaveIdentifications; }
        }

		[LocalizableDisplayName("IDS_DISPLAY_NAME_PROTOCOLLAYERVER", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
		[LocalizableDescription("IDS_DESCRIPTION_PROTOCOLLAYERVER", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
		[LocalizableCategory("Cat_XCP_ECUInformation", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase", 28500)]
		[SortOrder(105)]
		[HelpID(50446354)]
        public string ProtocolLayerVersion
        {
            get
            {
                object protocolLayerVer;
                // A failed read of the "XcpPLIFDATAVersion" device property raises COMException
                // with the read-error text instead of returning a value.
                if (!GetDevicePropertyValue("XcpPLIFDATAVersion", out protocolLayerVer))
                {
                    throw new COMException(CommonResources.IDS_EXCEPT_PROP_READ_ERROR);
                }

                // When the device still holds the default text and IsAutomated is true, a
                // COMException reports the property as not available. Otherwise the default text
                // is returned as it is.
                if ((((string)protocolLayerVer).Equals(CommonResources.IDS_DEFAULT_VALUE)) && IsAutomated)
                {
                    throw new COMException(CommonResources.IDS_EXCEPTION_PROPERTY_NOT_AVAILABLE);
                }

                return (string)protocolLayerVer;
            }
        }

		[LocalizableDisplayName("XCP_PLATFORM_TRANSPORTLAYERVER_DISPLAYNAME", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
		[LocalizableDescription("XCP_PLATFORM_TRANSPORTLAYERVER_DESCRIPTION", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
		[LocalizableCategory("Cat_XCP_ECUInformation", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase", 28500)]
        [SortOrder(100)]
		[HelpID(50446355)]

        public string TransportLayerVersion
        {
            get
            {
                object transportLayerVer;
                // Same rules as ProtocolLayerVersion, but read from the "XcpTlIFDATAVersion"
                // device property: a failed read throws, and the default text throws only when
                // IsAutomated is true.
                if (!GetDevicePropertyValue("XcpTlIFDATAVersion", out transportLayerVer))
                {
                    throw new COMException(CommonResources.IDS_EXCEPT_PROP_READ_ERROR);
                }

                if ((((string)transportLayerVer).Equals(CommonResources.IDS_DEFAULT_VALUE)) && IsAutomated)
                {
                    throw new COMException(CommonResources.IDS_EXCEPTION_PROPERTY_NOT_AVAILABLE);
                }

                return (string)transportLayerVer;
            }
        }

        public void CopyReferencePageToWorkingPage()
        {
            // Same main command, with sub-command 44515.
            object subCommand = 44515;
            object param1 = 0;
            object param2 = 0;
            object param3 = 0;
            Int32 xErrorCode = Device.ExecuteCommand(44510, ref subCommand, ref param1, ref param2, ref param3);
            HandleStack(xErrorCode);
        }

		/// <summary>
		/// Gets the memory segments
		/// </summary>
		[Browsable(true)]
		[Editor(typeof(MemorySegmentsTypeEditor), typeof(UITypeEditor))]
		[LocalizableCategory("IDS_CATEGORY_COMMON", "torneTec.PlatformObjects.Common.Resources.CommonResources", "torneTec.PlatformBase", 99000)]
		[LocalizableDisplayName("IDS_DISPLAY_NAME_MEMSEG", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
		[LocalizableDescription("IDS_DESCRIPTION_MEMSEG", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
		[SortOrder(99100)]
		[DependencyInvokeBinding("CalibrationState", PlatformCalibrationState.WorkingPage)]
		[HelpID(50446356)]
        public PmMemorySegments MemorySegments
        {
            get
            {
                // The collection is refreshed on every read, so the grid editor, the calibrate
                // wizard page and automation each get an updated PmMemorySegments, though always
                // the same instance.
                memorySegments.UpdateMemorySegmentsCollection();
                return memorySegments;
            }
        }

        #region overloaded platform properties

        /// <summary>
        /// These overrides only return the base value. They exist to set Browsable on the inherited
        /// properties: all are shown in the grid except DisplayName.
        /// </summary>
        [Browsable(true)]
        public override string ActiveVariableDescriptionInternal
        {
            get
            {
                return base.ActiveVariableDescriptionInternal;
            }
        }

        /// <summary>
        /// Hidden from the grid. Automation still reads it through IPmGSI2Platform.DisplayName.
        /// </summary>
        [Browsable(false)]
        public override string DisplayName
        {
            get
            {
                return base.DisplayName;
            }
        }

        [Browsable(true)]
        public override string EPK_A2L
        {
            get
            {
                return base.EPK_A2L;
            }
        }

        [Browsable(true)]
        public override string EPK_ECU
        {
            get
            {
                return base.EPK_ECU;
            }
        }

        [Browsable(true)]
        public override string EPK_Image
        {
            get
            {
                return base.EPK_Image;
            }
        }

        [Browsable(true)]
        public override PageConcept PageConcept
        {
            get
            {
                return base.PageConcept;
            }
        }

        [Browsable(true)]
        public override string TypeInternal
        {
            get
            {
                return base.TypeInternal;
            }
        }

        [Browsable(true)]
        public override string ECUImageFullPath
        {
            get
            {
                return base.ECUImageFullPath;
            }
        }

        #endregion

        /// <summary>
        /// Gets the configuration check.
        /// </summary>
        [Browsable(false)]
        public GSI2ConfigurationCheckState ConfigurationCheck
        {
            get
            {
                // Unknown is only the starting value. A successful read overwrites it with the
                // device value, and a failed read throws.
                var conf = GSI2ConfigurationCheckState.Unknown;
                object checkState = null;

                if (GetDevicePropertyValue(DevPropGsi2ConfigCheckState, out checkState))
                {
                    // The device property value is cast directly to the enum, so it must hold a
                    // value of a type that can be unboxed to GSI2ConfigurationCheckState.
                    conf = (GSI2ConfigurationCheckState)checkState;
                }
                else
                {
                    // A failed read throws COMException, for grid and automation callers alike.
                    throw new COMException(CommonResources.IDS_EXCEPT_PROP_READ_ERROR);
                }

                return conf;
            }
        }

        [LocalizableCategory("IDS_CATEGORY_COMMON", "torneTec.PlatformObjects.Common.Resources.CommonResources", "torneTec.PlatformBase", 99000)]
        [LocalizableDisplayName("GSI2_CONFIG_CHECK_DTATE_name", ResourcesNamespace, ResourcesAssembly)]
        [LocalizableDescription("GSI2_CONFIG_CHECK_DTATE_descr", ResourcesNamespace, ResourcesAssembly)]
        [SortOrder(99110)]
        [HelpID(50446377)]
        [OwnerDrawCell(typeof(OwnerDrawLedCell))]
        public GSI2ConfigurationCheckStateLED ConfigurationCheckForPropertyGrid
        {
            // A new LED wrapper is built on each read from the current ConfigurationCheck, so it
            // also throws when that read fails. OnSingleDevicePropertyChanged raises
            // PropertyChanged under this name so the grid redraws it.
            get { return new GSI2ConfigurationCheckStateLED(ConfigurationCheck); }
        }

#endregion // PM methods + properties

        #region IPlatformSyncGroupMember

        [Browsable(false)]
        public bool HasMasterReferenceClock
        {
            get
            {
                bool hasMasterReferenceClock = false;
                // Every sync-group member in this region casts Device to ISyncGroupMember each
                // time. When the device does not implement it, getters return false
                // (getReferenceClock returns null), and setters and methods do nothing.
                ISyncGroupMember syncGroupMember = Device as ISyncGroupMember;
                if (syncGroupMember != null)
                {
                    hasMasterReferenceClock = syncGroupMember.HasMasterReferenceClock;
                }
                return hasMasterReferenceClock;
            }
        }

        [Browsable(false)]
        public bool UseSimTimestamps
        {
            set
            {
                // The property has no getter, so the value is only passed on. With a device that
                // is not a sync-group member, the value is dropped.
                ISyncGroupMember syncGroupMember = Device as ISyncGroupMember;
                if (syncGroupMember != null)
                {
                    syncGroupMember.UseSimTimestamps = value;
                }
            }
        }

        [Browsable(false)]
        public bool SyncGroupMaster
        {
            get
            {
                ISyncGroupMember syncGroupMember = Device as ISyncGroupMember;
                // Short-circuit evaluation keeps the device from being queried when the cast
                // fails; the result is then false.
                return syncGroupMember != null && syncGroupMember.SyncGroupMaster;
            }
            set
            {
                // Setting the value on a device that is not a sync-group member has no effect, and
                // a later read returns false.
                ISyncGroupMember syncGroupMember = Device as ISyncGroupMember;
                if (syncGroupMember != null)
                {
                    syncGroupMember.SyncGroupMaster = value;
                }
            }
        }

        [Browsable(false)]
        public bool SyncGroupMember
        {
            get
            {
                ISyncGroupMember syncGroupMember = Device as ISyncGroupMember;
                return syncGroupMember != null && syncGroupMember.SyncGroupMember;
            }
            set
            {
                ISyncGroupMember syncGroupMember = Device as ISyncGroupMember;
                if (syncGroupMember != null)
                {
                    syncGroupMember.SyncGroupMember = value;
                }
            }
        }

        [Browsable(false)]
        public bool UseTimeStampRounding
        {
            get
            {
                // Defaults to false, and keeps that value when the device is not a sync-group
                // member.
                bool useTimeStampRounding = false;
                ISyncGroupMember syncGroupMember = Device as ISyncGroupMember;
                if (syncGroupMember != null)
                {
                    useTimeStampRounding = syncGroupMember.UseTimeStampRounding;
                }
                return useTimeStampRounding;
            }
            set
            {
                ISyncGroupMember syncGroupMember = Device as ISyncGroupMember;
                if (syncGroupMember != null)
                {
                    syncGroupMember.UseTimeStampRounding = value;
                }
            }
        }

        public void enableMasterReferenceClock(object masterReferenceClock)
        {
            // The clock object is passed on unchanged. Without sync-group support the call is
            // silently skipped.
            ISyncGroupMember syncGroupMember = Device as ISyncGroupMember;
            if (syncGroupMember != null)
            {
                syncGroupMember.enableMasterReferenceClock(masterReferenceClock);
            }
        }

        public void disableMasterReferenceClock()
        {
            ISyncGroupMember syncGroupMember = Device as ISyncGroupMember;
            if (syncGroupMember != null)
            {
                syncGroupMember.disableMasterReferenceClock();
            }
        }

        public object getReferenceClock()
        {
            ISyncGroupMember syncGroupMember = Device as ISyncGroupMember;
            object referenceClock;
            // The clock is returned only when the device is a sync-group member and its
            // getReferenceClock returns 0. Any other return code, or a device without sync-group
            // support, gives null.
            if (syncGroupMember != null && syncGroupMember.getReferenceClock(out referenceClock) == 0)
            {
                return referenceClock;
            }
            return null;
        }

        #endregion

        #region IPmGSI2Platform

        object IPmGSI2Platform.ActiveVariableDescription
        {
            get
            {
                // Shared pattern of every explicit IPmGSI2Platform member: when InvokeRequired is
                // true, a delegate that calls this same interface member is handed to
                // m_STAInvoker.Call and its result is returned. The real work is therefore done in
                // the else branch, where the public member runs inside an AutomationFlag(true)
                // scope that is disposed even if the member throws.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<object> call = delegate () { return (this as IPmGSI2Platform).ActiveVariableDescription; };
                    return m_STAInvoker.Call(call);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        // The unqualified name resolves to the class's inherited
                        // ActiveVariableDescription, not to this explicit member, so the call does
                        // not recurse.
                        return ActiveVariableDescription;
                    }
                }

            }
        }

        PlatformCalibrationState IPmGSI2Platform.CalibrationState
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<PlatformCalibrationState> call = delegate () { return (this as IPmGSI2Platform).CalibrationState; };
                    return m_STAInvoker.Call(call);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        // Reads the inherited CalibrationState under the automation flag. The
                        // MemorySegments grid property is bound to its WorkingPage state.
                        return CalibrationState;
                    }
                }

            }
        }

        Capabilities IPmGSI2Platform.Capabilities
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<Capabilities> call = delegate () { return (this as IPmGSI2Platform).Capabilities; };
                    return m_STAInvoker.Call(call);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        return Capabilities;
                    }
                }

            }
        }

        GSI2ConfigurationCheckState IPmGSI2Platform.ConfigurationCheck
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<GSI2ConfigurationCheckState> call = delegate () { return (this as IPmGSI2Platform).ConfigurationCheck; };
                    return m_STAInvoker.Call(call);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        // Can throw COMException when the device property read fails; the
                        // exception passes out through the disposed AutomationFlag scope to the
                        // automation caller.
                        return ConfigurationCheck;
                    }
                }

            }
        }

        ConnectionState IPmGSI2Platform.ConnectionState
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<ConnectionState> call = delegate () { return (this as IPmGSI2Platform).ConnectionState; };
                    return m_STAInvoker.Call(call);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        return ConnectionState;
                    }
                }

            }
        }

        string IPmGSI2Platform.DisplayName
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<string> call = delegate () { return (this as IPmGSI2Platform).DisplayName; };
                    return m_STAInvoker.Call(call);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        // Automation still gets the DisplayName, although the class hides that
                        // property from the grid.
                        return DisplayName;
                    }
                }

            }
        }

        string IPmGSI2Platform.ECUImageFullPath
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<string> call = delegate () { return (this as IPmGSI2Platform).ECUImageFullPath; };
                    return m_STAInvoker.Call(call);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        return ECUImageFullPath;
                    }
                }

            }
        }

        string IPmGSI2Platform.EPK_A2L
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<string> call = delegate () { return (this as IPmGSI2Platform).EPK_A2L; };
                    return m_STAInvoker.Call(call);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        return EPK_A2L;
                    }
                }

            }
        }

        string IPmGSI2Platform.EPK_ECU
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<string> call = delegate () { return (this as IPmGSI2Platform).EPK_ECU; };
                    return m_STAInvoker.Call(call);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        return EPK_ECU;
                    }
                }

            }
        }

        string IPmGSI2Platform.EPK_Image
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<string> call = delegate () { return (this as IPmGSI2Platform).EPK_Image; };
                    return m_STAInvoker.Call(call);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        return EPK_Image;
                    }
                }

            }
        }

        IPmEthernetSettings IPmGSI2Platform.EthernetSettings
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IPmEthernetSettings> call = delegate () { return (this as IPmGSI2Platform).EthernetSettings; };
                    return m_STAInvoker.Call(call);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        // Returns the same GSI2EthernetProtocolSettings instance that the grid
                        // shows, typed as IPmEthernetSettings.
                        return EthernetSettings;
                    }
                }

            }
        }

        IPmXCPonEthernetSettings IPmGSI2Platform.GSI2EthernetSettings
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IPmXCPonEthernetSettings> call = delegate () { return (this as IPmGSI2Platform).GSI2EthernetSettings; };
                    return m_STAInvoker.Call(call);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        // The GSI2EthernetSettings instance is returned through the
                        // IPmXCPonEthernetSettings interface that automation expects.
                        return GSI2EthernetSettings;
                    }
                }

            }
        }

        IPmXCPInstanceSelection IPmGSI2Platform.GSI2InstanceSelection
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IPmXCPInstanceSelection> call = delegate () { return (this as IPmGSI2Platform).GSI2InstanceSelection; };
                    return m_STAInvoker.Call(call);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        // Returns the instance selection whose SelectedInstance GetRasterProvider
                        // later reads.
                        return GSI2InstanceSelection;
                    }
                }

            }
        }

        IPmGSI2Settings IPmGSI2Platform.GSI2Settings
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IPmGSI2Settings> call = delegate () { return (this as IPmGSI2Platform).GSI2Settings; };
                    return m_STAInvoker.Call(call);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        // Automation receives the same GSI2Settings object that device property
                        // changes update, typed as IPmGSI2Settings.
                        return GSI2Settings;
                    }
                }

            }
        }

        IPmGSI2TransportLayerSettings IPmGSI2Platform.GSI2TransportLayerSettings
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IPmGSI2TransportLayerSettings> call = delegate () { return (this as IPmGSI2Platform).GSI2TransportLayerSettings; };
                    return m_STAInvoker.Call(call);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        return GSI2TransportLayerSettings;
                    }
                }

            }
        }

        IPmXCPonEthernetGeneralSettings IPmGSI2Platform.GeneralSettings
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IPmXCPonEthernetGeneralSettings> call = delegate () { return (this as IPmGSI2Platform).GeneralSettings; };
                    return m_STAInvoker.Call(call);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        // The GSI2GeneralSettings instance is handed out as
                        // IPmXCPonEthernetGeneralSettings.
                        return GeneralSettings;
                    }
                }

            }
        }

        bool IPmGSI2Platform.IsAssignable
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> call = delegate () { return (this as IPmGSI2Platform).IsAssignable; };
                    return m_STAInvoker.Call(call);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        return IsAssignable;
                    }
                }

            }
        }

        MeasurementState IPmGSI2Platform.MeasurementState
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<MeasurementState> call = delegate () { return (this as IPmGSI2Platform).MeasurementState; };
                    return m_STAInvoker.Call(call);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        return MeasurementState;
                    }
                }

            }
        }

        IPmMemorySegments IPmGSI2Platform.MemorySegments
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IPmMemorySegments> call = delegate () { return (this as IPmGSI2Platform).MemorySegments; };
                    return m_STAInvoker.Call(call);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        // Goes through the MemorySegments property, so the collection is refreshed
                        // before automation receives it.
                        return MemorySegments;
                    }
                }

            }
        }

        string IPmGSI2Platform.Name
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<string> call = delegate () { return (this as IPmGSI2Platform).Name; };
                    return m_STAInvoker.Call(call);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        return Name;
                    }
                }

            }
        }

        IPmNetworkAdapterSelection IPmGSI2Platform.NetworkAdapterSelection
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IPmNetworkAdapterSelection> call = delegate () { return (this as IPmGSI2Platform).NetworkAdapterSelection; };
                    return m_STAInvoker.Call(call);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        return NetworkAdapterSelection;
                    }
                }

            }
        }

        PageConcept IPmGSI2Platform.PageConcept
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<PageConcept> call = delegate () { return (this as IPmGSI2Platform).PageConcept; };
                    return m_STAInvoker.Call(call);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        // Reads the overridden PageConcept. A value of PageIsFrozen is also what
                        // GetPlatformInformation reports as memory-segment support.
                        return PageConcept;
                    }
                }

            }
        }

        PlugState IPmGSI2Platform.PlugState
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<PlugState> call = delegate () { return (this as IPmGSI2Platform).PlugState; };
                    return m_STAInvoker.Call(call);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        return PlugState;
                    }
                }

            }
        }

        PlatformProposedCalibrationState IPmGSI2Platform.ProposedCalibrationState
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<PlatformProposedCalibrationState> call = delegate () { return (this as IPmGSI2Platform).ProposedCalibrationState; };
                    return m_STAInvoker.Call(call);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        return ProposedCalibrationState;
                    }
                }

            }
        }

        string IPmGSI2Platform.ProtocolLayerVersion
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<string> call = delegate () { return (this as IPmGSI2Platform).ProtocolLayerVersion; };
                    return m_STAInvoker.Call(call);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        // The wrapped getter can throw COMException, either when the device
                        // property read fails or when it holds the default text while IsAutomated
                        // is true.
                        return ProtocolLayerVersion;
                    }
                }

            }
        }

        IPmXCPSessionStates IPmGSI2Platform.SessionStates
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IPmXCPSessionStates> call = delegate () { return (this as IPmGSI2Platform).SessionStates; };
                    return m_STAInvoker.Call(call);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        // Returns the session states object whose grid refresh is driven by the
                        // "GetStatusVal" notification.
                        return SessionStates;
                    }
                }

            }
        }

        IPmXCPSlaveIdentifications IPmGSI2Platform.SlaveIdentification
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IPmXCPSlaveIdentifications> call = delegate () { return (this as IPmGSI2Platform).SlaveIdentification; };
                    return m_STAInvoker.Call(call);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        return SlaveIdentification;
                    }
                }

            }
        }

        string IPmGSI2Platform.TransportLayerVersion
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<string> call = delegate () { return (this as IPmGSI2Platform).TransportLayerVersion; };
                    return m_STAInvoker.Call(call);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        // Follows the same throwing rules as ProtocolLayerVersion, based on the
                        // "XcpTlIFDATAVersion" device property.
                        return TransportLayerVersion;
                    }
                }

            }
        }

        PlatformType IPmGSI2Platform.Type
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<PlatformType> call = delegate () { return (this as IPmGSI2Platform).Type; };
                    return m_STAInvoker.Call(call);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        return Type;
                    }
                }

            }
        }

        string IPmGSI2Platform.UniqueName
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<string> call = delegate () { return (this as IPmGSI2Platform).UniqueName; };
                    return m_STAInvoker.Call(call);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        return UniqueName;
                    }
                }

            }
        }

        object IPmGSI2Platform.VariableDescriptions
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<object> call = delegate () { return (this as IPmGSI2Platform).VariableDescriptions; };
                    return m_STAInvoker.Call(call);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        // Reads the inherited VariableDescriptions property and returns it as a
                        // plain object.
                        return VariableDescriptions;
                    }
                }

            }
        }

        void IPmGSI2Platform.ActivateDataPageFreezing()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid call = delegate () { (this as IPmGSI2Platform).ActivateDataPageFreezing(); };
                m_STAInvoker.Call(call);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    // Runs the device command with sub-command 44510 inside the automation scope.
                    ActivateDataPageFreezing();
                }
            }
        }

        bool IPmGSI2Platform.CanStartMeasurement()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<bool> call = delegate () { return (this as IPmGSI2Platform).CanStartMeasurement(); };
                return m_STAInvoker.Call(call);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    // The four Can... members below follow the same pattern. They call the class
                    // members of the same name, and those members decide the answer.
                    return CanStartMeasurement();
                }
            }
        }

        bool IPmGSI2Platform.CanStartOnlineCalibration()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<bool> call = delegate () { return (this as IPmGSI2Platform).CanStartOnlineCalibration(); };
                return m_STAInvoker.Call(call);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    return CanStartOnlineCalibration();
                }
            }
        }

        bool IPmGSI2Platform.CanStopMeasurement()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<bool> call = delegate () { return (this as IPmGSI2Platform).CanStopMeasurement(); };
                return m_STAInvoker.Call(call);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    return CanStopMeasurement();
                }
            }
        }

        bool IPmGSI2Platform.CanStopOnlineCalibration()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<bool> call = delegate () { return (this as IPmGSI2Platform).CanStopOnlineCalibration(); };
                return m_STAInvoker.Call(call);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    return CanStopOnlineCalibration();
                }
            }
        }

        void IPmGSI2Platform.ClearQuickStartConfiguration()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid call = delegate () { (this as IPmGSI2Platform).ClearQuickStartConfiguration(); };
                m_STAInvoker.Call(call);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    // Sends the quick-start clear command (sub-command 44512) through
                    // Device.ExecuteCommand.
                    ClearQuickStartConfiguration();
                }
            }
        }

        void IPmGSI2Platform.Connect()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid call = delegate () { (this as IPmGSI2Platform).Connect(); };
                // Unlike the page and query members, this one holds the tool-automation reentrancy
                // lock around the invoker call, as do Disconnect and the four start/stop members.
                StaInvokerDecoration(
                    () => m_STAInvoker.Call(call));
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    // Calls DeviceExtensionBase's Connect directly. Disconnect and the measurement
                    // and online-calibration start/stop members below also call base members, not
                    // members of this class.
                    base.Connect();
                }
            }
        }

        void IPmGSI2Platform.CopyReferencePageToWorkingPage()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid call = delegate () { (this as IPmGSI2Platform).CopyReferencePageToWorkingPage(); };
                m_STAInvoker.Call(call);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    // Sends sub-command 44515 through the shared main command 44510.
                    CopyReferencePageToWorkingPage();
                }
            }
        }

        void IPmGSI2Platform.CopyWorkingPageToReferencePage()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid call = delegate () { (this as IPmGSI2Platform).CopyWorkingPageToReferencePage(); };
                m_STAInvoker.Call(call);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    // Sends sub-command 44514 through the shared main command 44510.
                    CopyWorkingPageToReferencePage();
                }
            }
        }

        void IPmGSI2Platform.Disconnect()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid call = delegate () { (this as IPmGSI2Platform).Disconnect(); };
                // The reentrancy lock is taken around the invoker call, just as for Connect.
                StaInvokerDecoration(
                    () => m_STAInvoker.Call(call));
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    base.Disconnect();
                }
            }
        }

        void IPmGSI2Platform.PrepareECUForQuickStart()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid call = delegate () { (this as IPmGSI2Platform).PrepareECUForQuickStart(); };
                m_STAInvoker.Call(call);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    // Only sets the quick-start flag on gsi2Settings; no device command is sent.
                    PrepareECUForQuickStart();
                }
            }
        }

        void IPmGSI2Platform.StartMeasurement()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid call = delegate () { (this as IPmGSI2Platform).StartMeasurement(); };
                // Measurement start is dispatched under the reentrancy lock when the invoker is
                // needed.
                StaInvokerDecoration(
                    () => m_STAInvoker.Call(call));
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    base.StartMeasurement();
                }
            }
        }

        void IPmGSI2Platform.StartOnlineCalibration()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid call = delegate () { (this as IPmGSI2Platform).StartOnlineCalibration(); };
                StaInvokerDecoration(
                    () => m_STAInvoker.Call(call));
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    // Calls the base class's StartOnlineCalibration inside the automation scope.
                    base.StartOnlineCalibration();
                }
            }
        }

        void IPmGSI2Platform.StopMeasurement()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid call = delegate () { (this as IPmGSI2Platform).StopMeasurement(); };
                StaInvokerDecoration(
                    () => m_STAInvoker.Call(call));
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    // Calls the base class's StopMeasurement inside the automation scope.
                    base.StopMeasurement();
                }
            }
        }

        void IPmGSI2Platform.StopOnlineCalibration()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid call = delegate () { (this as IPmGSI2Platform).StopOnlineCalibration(); };
                StaInvokerDecoration(
                    () => m_STAInvoker.Call(call));
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    // Calls the base class's StopOnlineCalibration inside the automation scope.
                    base.StopOnlineCalibration();
                }
            }
        }

        protected override string[] GetSupportedExtensions()
        {
            // The list of ECU image file extensions accepted for this platform comes entirely from
            // EcuImageExtensions.
            return EcuImageExtensions.Extensions;
        }

        #endregion

        #region PropertyGrid workaround

        /// <summary>
        /// Overrides the base event so OnSingleDevicePropertyChanged can raise it under the names
        /// SessionStates and ConfigurationCheckForPropertyGrid. Each raise is preceded by a null
        /// check, because the event field is null while no handler is attached.
        /// </summary>
        public override event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each of these events is raised by its matching On... method below through FireEvent, and
        /// that method returns whatever FireEvent returns.
        /// </summary>
        public event EventHandler<EventArgs> PlatformConnected;
        public event EventHandler<EventArgs> PlatformDisconnected;
        public event EventHandler<EventArgs> PlatformPlugged;
        public event EventHandler<EventArgs> PlatformUnplugged;

        public event EventHandler<EventArgs> PlatformOnlineCalibrationStarted;
        public event EventHandler<EventArgs> PlatformOnlineCalibrationStarting;
        public event EventHandler<EventArgs> PlatformOnlineCalibrationStartingFailed;
        public event EventHandler<EventArgs> PlatformOnlineCalibrationStopped;

        public event EventHandler<EventArgs> PlatformMeasurementDataLost;
        public event EventHandler<EventArgs> PlatformMeasurementStarted;
        public event EventHandler<EventArgs> PlatformMeasurementStarting;
        public event EventHandler<EventArgs> PlatformMeasurementStartingFailed;
        public event EventHandler<EventArgs> PlatformMeasurementStopped;
        /// <summary>
        /// Uses MeasurementEventHandler rather than EventHandler, so its handlers receive an
        /// IMeasurementEventArgs carrying a timestamp.
        /// </summary>
        public event MeasurementEventHandler PlatformMeasurementDataLossDetected;

        public int OnPlatformConnected()
        {
            // Connection and plug events follow one form: pass the event's current delegate to
            // FireEvent and return its result.
            return FireEvent(PlatformConnected);
        }

        public int OnPlatformDisconnected()
        {
            return FireEvent(PlatformDisconnected);
        }

        public int OnPlatformPlugged()
        {
            return FireEvent(PlatformPlugged);
        }

        public int OnPlatformUnplugged()
        {
            return FireEvent(PlatformUnplugged);
        }

        public int OnPlatformOnlineCalibrationStarted()
        {
            // Online-calibration events follow the same FireEvent form as the connection events.
            return FireEvent(PlatformOnlineCalibrationStarted);
        }

        public int OnPlatformOnlineCalibrationStarting()
        {
            return FireEvent(PlatformOnlineCalibrationStarting);
        }

        public int OnPlatformOnlineCalibrationStartingFailed()
        {
            return FireEvent(PlatformOnlineCalibrationStartingFailed);
        }

        public int OnPlatformOnlineCalibrationStopped()
        {
            return FireEvent(PlatformOnlineCalibrationStopped);
        }

        public int OnPlatformMeasurementDataLost()
        {
            // Measurement events follow the same FireEvent form. The data-loss event with a
            // timestamp is raised separately below.
            return FireEvent(PlatformMeasurementDataLost);
        }

        public int OnPlatformMeasurementStarted()
        {
            return FireEvent(PlatformMeasurementStarted);
        }

        public int OnPlatformMeasurementStarting()
        {
            return FireEvent(PlatformMeasurementStarting);
        }

        public int OnPlatformMeasurementStartingFailed()
        {
            return FireEvent(PlatformMeasurementStartingFailed);
        }

        public int OnPlatformMeasurementStopped()
        {
            return FireEvent(PlatformMeasurementStopped);
        }

        public int OnPlatformMeasurementBufferOverflowDetected(double timestamp)
        {
            // Raises PlatformMeasurementDataLossDetected by calling each handler in its invocation
            // list one at a time. With no subscribers nothing is called.
            if (this.PlatformMeasurementDataLossDetected != null)
            {
                foreach (MeasurementEventHandler eventHandler in this.PlatformMeasurementDataLossDetected.GetInvocationList())
                {
                    // Each handler gets its own MeasurementEventArgs with the same timestamp, so
                    // changes one handler makes to its args object are not seen by the next.
                    IMeasurementEventArgs args = new torneTec.InterfaceDefinitions.PlatformManagement.MeasurementEventArgs(timestamp);
                    eventHandler(this, args);
                }
            }

            // Returns 0 whether or not any handler ran. If a handler throws, the loop ends and the
            // remaining handlers are not called.
            return 0;
        }
        #endregion

        #region Raster supporting implementation

        /// <summary>
        /// Gets raster providers for <paramref name="legacyVariableDescription"/>. If legacy variable description is not supported then empty enumeration should be returned.
        /// </summary>
        /// <param name="legacyVariableDescription">The legacy variable description for which to get raster providers.</param>
        /// <returns>
        /// A enumerable collection of <see cref="IRasterProvider"/>
        /// </returns>
        protected override IEnumerable<IRasterProvider> GetRasterProvider(IVDVariableDescription legacyVariableDescription)
        {
            // Converts the legacy description into its modern form through the
            // IVariablesManagement service's VarDescWrapperConverter. The XcpRaster below is built
            // on that modern description.
            var variableDescription = ServiceProvider.GetService<torneTec.ControlDesk.VariablesManagementInterfaces.IVariablesManagement>().VarDescWrapperConverter.GetModernForLegacy(legacyVariableDescription);
            // Each call creates a new message handler from the module numbers and name held by
            // MessageWrapper.
            torneTec.Common.MessageHandler.IMessageHandler messagehandler = MessageHandlerFactory.CreateMessageHandler(MessageWrapper.MainModuleNumber, MessageWrapper.SubModuleNumber, MessageWrapper.ModuleName);

            // The transport layer is fixed to GSI and paired with the transport-layer instance of
            // GSI2InstanceSelection.SelectedInstance, so an instance must already be selected. The
            // new XcpRaster replaces any earlier one held in xcpRasterProvider.
            xcpRasterProvider = new XcpRaster(messagehandler, variableDescription, new TransportLayerInfo(torneTec.Common.VariableFramework.RasterService.Provider.Xcp.TransportLayer.TransportLayer.GSI, GSI2InstanceSelection.SelectedInstance.TransportLayerInstance));

            // Returns the providers of the raster just built. That same XcpRaster stays stored for
            // later transport-layer switches.
            return xcpRasterProvider.RasterProvider;
        }
        #endregion // Raster supporting implementation


        #region ISupportTransportLayerSwitch impl

        /// <summary>
        /// Signals switch to a different transport layer for a device.
        /// Is the target for the ExecuteCommand.
        /// </summary>
        /// <param name="context">The context for the switch.</param>
        public void SwitchTransportLayer(ICSCContextChangeTransportLayer context)
        {
            (this.PoInternalInterfaces as torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib._Device).SwitchTransportLayer(context);
            // The context goes first to the device's internal _Device interface, then to the
            // raster provider kept from the most recent GetRasterProvider call, so both receive
            // the same switch in that order.
            xcpRasterProvider.SwitchTransportLayer(context);
        }
        #endregion
        #region overrides of DeviceExtensionBase

        /// <summary>
        /// Performs an actual check against the kind of VD
        ///  <returns>
        /// True if the VD can be handled, otherwise false.
        /// </returns>
        /// </summary>
        public override bool SupportVariableDescription(IVariableDescriptionContainer variableDescriptionContainer)
        {
            // Accepts a variable description only when its format-specific data carries A2L data.
            // Any container whose A2LData is null is declined.
            return variableDescriptionContainer.FormatSpecificData.A2LData != null;
        }
        #endregion

        #region ISupportingCleanUpOnDeleteVariableDescription impl

        /// <inheritdoc/>
        public void CleanUpOnDeleteVariableDescription(ICSCContextDeleteVariableDescription context)
        {
            (this.PoInternalInterfaces as torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib._Device).PutVariableDescription(null, context);
        }

        #endregion
    }
}
