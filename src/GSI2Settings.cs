namespace torneTec.PlatformObjects.GSI2
{
    using System;
    using System.ComponentModel;
    using torneTec.Common.Automation;
    using torneTec.PlatformManagement.Automation;
    using torneTec.PlatformObjects.XCP;
    using torneTec.Visualization.PropertyGrid;

    /// <summary>
    /// Settings object shown both in the property grid and to COM automation. Each explicit
    /// interface member re-enters itself on the STA thread when called from elsewhere, then runs
    /// the public member under an automation flag.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ComDefaultInterface(typeof(IPmGSI2Settings))]
    [System.Runtime.InteropServices.Guid("2AF06573-FD3C-4A92-AA00-B38920CC567D")]
    public class GSI2Settings : IPmGSI2Settings, INotifyPropertyChanged
    {
        #region Private Fields

        /// <summary>
        /// The platform
        /// </summary>
        private GSI2Platform platform;

        /// <summary>
        /// GSI2SettingsAdvanced
        /// </summary>
        private GSI2SettingsAdvanced gsiSettingsAdvanced;

        /// <summary>
        /// Object containing stuff related to checksum calculation
        /// </summary>
        private GSI2ChecksumCalculation gsi2ChecksumCalculation;

        /// <summary>
        /// Invoker that marshals automation calls to the STA thread
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="GSI2Settings"/> class.
        /// </summary>
        /// <param name="platform">GSI2Platform object</param>
        public GSI2Settings(GSI2Platform platform)
        {
            this.platform = platform;
            // The advanced and checksum objects are created once here and the same instances are
            // always returned, so grid edits and automation calls act on one shared state.
            this.gsiSettingsAdvanced = new GSI2SettingsAdvanced(this.platform);
            this.gsi2ChecksumCalculation = new GSI2ChecksumCalculation(this.platform);
        }

        #endregion

        #region Explicit implemented Interface Methods

        #region IPmGSI2Settings Members

        /// <summary>
        /// Gets an object providing advanced settings.
        /// </summary>
        IPmGSI2SettingsAdvanced IPmGSI2Settings.Advanced
        {
            get
            {
                // Calls from another thread are marshalled and re-enter this same explicit getter
                // on the STA thread, where InvokeRequired is false and the branch below runs.
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IPmGSI2SettingsAdvanced> invoker = () => ((IPmGSI2Settings)this).Advanced;
                    return this.m_STAInvoker.Call(invoker);
                }

                // The automation flag is held only while the public member runs, so code beneath
                // it can tell an automation call from a grid edit.
                using (new AutomationFlag(true))
                {
                    return this.Advanced;
                }
            }
        }

        /// <summary>
        /// Gets the member value.
        /// </summary>
        /// <value>
        /// The checksum calculation.
        /// </value>
        IPmGSI2ChecksumCalculation IPmGSI2Settings.ChecksumCalculation
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IPmGSI2ChecksumCalculation> invoker = () => ((IPmGSI2Settings)this).ChecksumCalculation;
                    return this.m_STAInvoker.Call(invoker);
                }

                using (new AutomationFlag(true))
                {
                    return this.ChecksumCalculation;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the QuickStart feature is enabled.
        /// </summary>
        bool IPmGSI2Settings.QuickStart
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> invoker = () => ((IPmGSI2Settings)this).QuickStart;
                    return this.m_STAInvoker.Call(invoker);
                }

                using (new AutomationFlag(true))
                {
                    return this.QuickStart;
                }
            }

            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<bool> invoker = newValue => ((IPmGSI2Settings)this).QuickStart = newValue;
                    this.m_STAInvoker.Call(invoker, value);
                    return;
                }

                // The lock check runs only on the automation path; a grid edit goes straight to
                // the public setter.
                using (new AutomationFlag(true))
                {
                    // Changing the configuration is not allowed while it is locked
                    object[] allowedInfo = AppDomain.CurrentDomain.GetData("torneTec.PlatformManagement.Automation.ConfigurationAllowed") as object[];
                    // The lock applies only when the domain data is exactly a two-element array
                    // whose first item is the boolean false. A missing or differently shaped entry
                    // lets the change through.
                    if (null != allowedInfo && 2 == allowedInfo.Length && allowedInfo[0] is bool && false == (bool)allowedInfo[0])
                    {
                        string message = allowedInfo[1] as string;
                        // If the lock is set but no message string is stored, nothing is thrown
                        // and the value is still written.
                        if (null != message)
                        {
                            throw new InvalidOperationException(message);
                        }
                    }

                    // This assigns the public QuickStart setter, not this explicit one, so the
                    // call does not recurse.
                    QuickStart = value;
                }
            }
        }
        #endregion

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the ConnectionState
        /// Determines if some GUI elements should be enabled/disabled depending on the current ConnectionState
        /// </summary>
        [Browsable(false)]
        public ConnectionState ConnectionState
        {
            get
            {
                // Falls back to disconnected when the platform cannot report a state, so the
                // grid's dependency binding keeps these fields editable instead of failing.
                ConnectionState state = ConnectionState.cstDisconnected;

                try
                {
                    state = this.platform.ConnectionState;
                }
                catch (Exception)
                {
                    // database not initialized, special property access
                }

                return state;
            }
        }

        /// <summary>
        /// Gets GSI-2 Settings Advanced.
        /// </summary>
        [LocalizableDisplayName("XCP_PLATFORM_XCPSETADV_DISPLAYNAME",
           "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
        [LocalizableDescription("XCP_PLATFORM_XCPSETADV_descr",
            "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [SortOrder(50)]
        [torneTec.Visualization.HelpID(0x301C000)]
        public GSI2SettingsAdvanced Advanced
        {
            get { return this.gsiSettingsAdvanced; }
        }

        /// <summary>
        /// Gets GSI-2 checksum calculation configuration.
        /// </summary>
        [LocalizableDisplayName("XCP_PLATFORM_XCPCSCALC_DISPLAYNAME",
          "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
        [LocalizableDescription("XCP_PLATFORM_XCPCSCALC_DESCRIPTION",
            "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [SortOrder(150)]
        [torneTec.Visualization.HelpID(0x301C001)]
        public GSI2ChecksumCalculation ChecksumCalculation
        {
            get { return this.gsi2ChecksumCalculation; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to use the QuickStart feature.
        /// </summary>
        /// <remarks>
        /// Some ECUs need to be prepared in a more complex way to use it (see XCP_PLATFORM_PREPARE_QUICKSTART).
        /// </remarks>
        [SortOrder(200)]
        [LocalizableDisplayName("XCP_PLATFORM_QUICKSTART_DISPLAYNAME",
           "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
        [LocalizableDescription("XCP_PLATFORM_QUICKSTART_DESCRIPTION",
            "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
        [DependencyInvokeBinding("ConnectionState", torneTec.PlatformManagement.Automation.ConnectionState.cstDisconnected)]
        [torneTec.Visualization.HelpID(0x301C002)]
        public bool QuickStart
        {
            get
            {
                // The device property holds an integer flag; any nonzero value counts as enabled.
                // A non-int stored value throws an invalid cast.
                int quickStartEnabled = (int)this.platform.GetPropertyValueFromDeviceProperty("QuickStartEnabled");
                return (0 != quickStartEnabled);
            }

            set
            {
                // Throws before any change when the device is not disconnected, so neither this
                // flag nor PrepareQuickStart is altered.
                this.platform.CheckDeviceStateDisconnected();
                object newValue = value ? 1 : 0;

                // if QuickStartEnabled is set, StoreDAQEnabled has to be disabled
                if (value)
                {
                    // This nested call only sets false, so it does not call back into QuickStart
                    // and the two setters cannot loop.
                    this.PrepareQuickStart = false;
                }

                // The flag is stored as int 1 or 0, which the getter reads back through its int
                // cast.
                this.platform.SetPropertyValueToDeviceProperties("QuickStartEnabled", newValue);

                if (null != this.PropertyChanged)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("QuickStart"));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the device should prepare information for a QuickStart.
        /// </summary>
        /// <remarks>
        /// This information is stored in flash on the ECU.
        /// For ECUs which support this GSI-2 property, this property can be used to perform a QuickStart
        /// (see XCP_PLATFORM_QUICKSTART).
        /// </remarks>
        [SortOrder(210)]
        [LocalizableDisplayName("IDS_DISPLAY_NAME_PREPARE_QUICKSTART",
           "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
        [LocalizableDescription("IDS_DESCRIPTION_PREPARE_QUICKSTART",
            "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
        [DependencyInvokeBinding("ConnectionState", torneTec.PlatformManagement.Automation.ConnectionState.cstDisconnected)]
        [torneTec.Visualization.HelpID(0x301C003)]
        public bool PrepareQuickStart
        {
            get
            {
                int storeDAQCmd = (int)this.platform.GetPropertyValueFromDeviceProperty("StoreDAQEnabled");
                return (0 != storeDAQCmd);
            }

            set
            {
                this.platform.CheckDeviceStateDisconnected();
                object newValue = value ? 1 : 0;

                // if StoreDAQEnabled is set, QuickStartEnabled has to be disabled
                if (value)
                {
                    // Setting false does not reach back into PrepareQuickStart, which ends the
                    // mutual calls after one step.
                    this.QuickStart = false;
                }

                this.platform.SetPropertyValueToDeviceProperties("StoreDAQEnabled", newValue);

                if (null != this.PropertyChanged)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("PrepareQuickStart"));
                }
            }
        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// Updates the device property with the property value
        /// </summary>
        /// <param name="propertyName">Name of the property in GSI2Settings</param>
        /// <returns>
        /// Integer value with ERROR/OK
        /// </returns>
        internal int UpdateProperty(string propertyName)
        {
            // Only a StoreDAQEnabled change made from outside this object is forwarded, as
            // PrepareQuickStart, so bound views refresh. Other names do nothing, and 0 is always
            // returned.
            if (this.PropertyChanged != null)
            {
                switch (propertyName)
                {
                    // special case because StoreDAQ has to be activated in the XCP/GSI-2 platform
                    case "StoreDAQEnabled":
                        this.PropertyChanged(this, new PropertyChangedEventArgs("PrepareQuickStart"));
                        break;
                    default:
                        break;
                }
            }

            return 0;
        }

        #endregion

        #region events

        /// <summary>
        /// This event is called if one or more properties are changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
