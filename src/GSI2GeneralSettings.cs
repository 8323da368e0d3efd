namespace torneTec.PlatformObjects.GSI2
{
    using System;
    using System.ComponentModel;
    using torneTec.Common.Automation;
    using torneTec.PlatformManagement.Automation;
    using torneTec.Visualization.PropertyGrid;

    /// <summary>
    /// General settings of a GSI2 platform, shown in the property grid and to COM automation.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ComDefaultInterface(typeof(IPmXCPonEthernetGeneralSettings))]
    [System.Runtime.InteropServices.Guid("5C0E8F4B-7D0A-4E0C-9B53-2F6B1C7E4A19")]
    public class GSI2GeneralSettings : IPmXCPonEthernetGeneralSettings, INotifyPropertyChanged
    {
        /// <summary>
        /// The platform
        /// </summary>
        private GSI2Platform platform;

        /// <summary>
        /// Invoker that marshals automation calls to the STA thread
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        /// <summary>
        /// Initializes a new instance of the <see cref="GSI2GeneralSettings"/> class.
        /// </summary>
        /// <param name="platform">GSI2Platform object</param>
        public GSI2GeneralSettings(GSI2Platform platform)
        {
            this.platform = platform;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the platform starts unplugged.
        /// </summary>
        bool IPmXCPonEthernetGeneralSettings.StartUnplugged
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> invoker = () => ((IPmXCPonEthernetGeneralSettings)this).StartUnplugged;
                    return this.m_STAInvoker.Call(invoker);
                }

                using (new AutomationFlag(true))
                {
                    return this.StartUnplugged;
                }
            }

            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<bool> invoker = newValue => ((IPmXCPonEthernetGeneralSettings)this).StartUnplugged = newValue;
                    this.m_STAInvoker.Call(invoker, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    // Changing the configuration is not allowed while it is locked
                    object[] allowedInfo = AppDomain.CurrentDomain.GetData("torneTec.PlatformManagement.Automation.ConfigurationAllowed") as object[];
                    if (null != allowedInfo && 2 == allowedInfo.Length && allowedInfo[0] is bool && false == (bool)allowedInfo[0])
                    {
                        string message = allowedInfo[1] as string;
                        if (null != message)
                        {
                            throw new InvalidOperationException(message);
                        }
                    }

                    StartUnplugged = value;
                }
            }
        }

        /// <summary>
        /// Gets the ConnectionState, on which the editability of the settings depends.
        /// </summary>
        [Browsable(false)]
        public ConnectionState ConnectionState
        {
            get
            {
                ConnectionState state = ConnectionState.Disconnected;

                try
                {
                    state = this.platform.ConnectionState;
                }
                catch (Exception)
                {
                }

                return state;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the platform starts unplugged.
        /// </summary>
        [LocalizableDisplayName("XCP_START_UNPLUGGED_NAME", GSI2Platform.ResourcesNamespace, GSI2Platform.ResourcesAssembly)]
        [LocalizableDescription("XCP_START_UNPLUGGED_DESCRIPTION", GSI2Platform.ResourcesNamespace, GSI2Platform.ResourcesAssembly)]
        [DependencyInvokeBinding("ConnectionState", ConnectionState.Disconnected)]
        public bool StartUnplugged
        {
            get
            {
                return 0 != (int)this.platform.GetPropertyValueFromDeviceProperty("StartUnplugged");
            }

            set
            {
                this.platform.CheckDeviceStateDisconnected();
                this.platform.SetPropertyValueToDeviceProperties("StartUnplugged", value ? 1 : 0);

                if (null != this.PropertyChanged)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("StartUnplugged"));
                }
            }
        }

        /// <summary>
        /// This event is called if one or more properties are changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
