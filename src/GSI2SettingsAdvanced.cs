/*
 * Exposes the advanced settings of a GSI2 platform in two ways: as public properties described for
 * a property grid, and as the explicit COM interface IPmGSI2SettingsAdvanced. Each interface
 * accessor either hands the call to an STAInvoker or forwards it to the matching public property
 * inside an AutomationFlag scope. Before forwarding a write, it checks a configuration lock held
 * in the AppDomain. The public properties read and write integer device properties on the owning
 * GSI2Platform, where zero means false and any other value means true, and most setters first run
 * the platform's disconnect check. Each Prefer flag depends on its Read flag, and this shapes both
 * their getters and the change events they raise.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using torneTec.Visualization.PropertyGrid;
using torneTec.Visualization;
using System.ComponentModel.Design;
using torneTec.PlatformManagement.Automation;
using torneTec.Common.Automation;
using torneTec.PlatformObjects.Common;
using torneTec.PlatformManagement;

namespace torneTec.PlatformObjects.GSI2
{
    /// <summary>
    /// Advanced settings of the GSI2 platform
    /// </summary>
    [Guid("F75F59CF-47C7-4911-9321-A0233774DA72")]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IPmGSI2SettingsAdvanced))]
    public class GSI2SettingsAdvanced
        : IPmGSI2SettingsAdvanced, INotifyPropertyChanged
    {

        /// <summary>
        /// The sub-setting objects are built once in the constructor and returned by read-only
        /// properties. These fields are assigned nowhere else, so every caller shares the same
        /// instances.
        /// </summary>
        private CalibrationPlatformProtocolLogging protocolLogging = null;
        private GSI2TimeoutSettings timeoutSettings = null;
        private GSI2TimeStampSettings timestampSettings = null;
        /// <summary>
        /// The owning platform. Every device property read and write, the disconnect check, the
        /// connection state and the automation test go through it.
        /// </summary>
        private GSI2Platform platform = null;

        /// <summary>
        /// BasePlatform constructor
        /// </summary>
        /// <param name="basePlatform">The platform the settings belong to.</param>
        public GSI2SettingsAdvanced(GSI2Platform basePlatform)
        {
            // Assigned before the sub-objects are built because each of them receives this field.
            // Reversing the order would hand every one of them null.
            platform = basePlatform;
            timestampSettings = new GSI2TimeStampSettings(platform);
            timeoutSettings = new GSI2TimeoutSettings(platform);
            protocolLogging = new CalibrationPlatformProtocolLogging(platform);
        }

        /// <summary>
        /// One invoker per settings object. Every interface accessor asks it whether the call must
        /// be redirected before doing any work.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();
        #region IPlatformManagerAdvanced Members

        #region IPmGSI2SettingsAdvanced Members

        /// <summary>
        /// COM entry for CyclicStatusDetection. The other writable interface members below follow
        /// the same get and set pattern and differ only in the public property they forward to.
        /// </summary>
        bool IPmGSI2SettingsAdvanced.CyclicStatusDetection
        {
            get
            {
                // When InvokeRequired is true, a lambda that reads this same interface member is
                // passed to m_STAInvoker.Call, and its result is returned. Because the lambda goes
                // back through the interface, whatever runs it meets the same branches again.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> c = new STAInvoker.STACallWrapper<bool>(() => ((IPmGSI2SettingsAdvanced)this).CyclicStatusDetection);
                    return m_STAInvoker.Call(c);
                }
                else
                {
                    // The read is forwarded to the public property inside an AutomationFlag scope.
                    // The public setters read AutomationFlag.IsAutomated when choosing which
                    // PropertyChanged events to raise.
                    using (new AutomationFlag(true))
                    {
                        return this.CyclicStatusDetection;
                    }
                }
            }
            set
            {
                // The set path mirrors the get path. The value travels as the argument of a void
                // wrapper, so the lambda can assign it back through the interface.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<bool> c = new STAInvoker.STACallWrapperVoid<bool>(v => ((IPmGSI2SettingsAdvanced)this).CyclicStatusDetection = v);
                    m_STAInvoker.Call(c, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        // A configuration lock may be stored in the AppDomain under this key. It
                        // blocks the write only when it is an object array of exactly two items
                        // whose first is the boolean false and whose second is a string. For
                        // example, {false, "locked"} throws InvalidOperationException("locked").
                        // By contrast, {false, 5}, {true, "x"}, a three-item array or no data at
                        // all let the write through.
                        object[] configurationInfo = AppDomain.CurrentDomain.GetData("torneTec.PlatformManagement.Automation.ConfigurationAllowed") as object[];
                        if (configurationInfo != null && configurationInfo.Length == 2 && configurationInfo[0] is bool && !((bool)configurationInfo[0]))
                        {
                            string errorinfo = configurationInfo[1] as string;
                            if (errorinfo != null)
                            {
                                throw new InvalidOperationException(errorinfo);
                            }
                        }
                        // Reached only when no lock applied. The public setter still runs its own
                        // checks, so this write can still be refused there.
                        this.CyclicStatusDetection = value;
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern, forwarding to PreferXCPSettingsFromA2L, whose setter also requires
        /// ReadXCPSettingsFromA2L to be on.
        /// </summary>
        bool IPmGSI2SettingsAdvanced.PreferXCPSettingsFromA2L
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> c = new STAInvoker.STACallWrapper<bool>(() => ((IPmGSI2SettingsAdvanced)this).PreferXCPSettingsFromA2L);
                    return m_STAInvoker.Call(c);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        return this.PreferXCPSettingsFromA2L;
                    }
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<bool> c = new STAInvoker.STACallWrapperVoid<bool>(v => ((IPmGSI2SettingsAdvanced)this).PreferXCPSettingsFromA2L = v);
                    m_STAInvoker.Call(c, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        // Same configuration lock test as for CyclicStatusDetection. A lock array
                        // of {false, text} stops the write before it reaches the public setter.
                        object[] configurationInfo = AppDomain.CurrentDomain.GetData("torneTec.PlatformManagement.Automation.ConfigurationAllowed") as object[];
                        if (configurationInfo != null && configurationInfo.Length == 2 && configurationInfo[0] is bool && !((bool)configurationInfo[0]))
                        {
                            string errorinfo = configurationInfo[1] as string;
                            if (errorinfo != null)
                            {
                                throw new InvalidOperationException(errorinfo);
                            }
                        }
                        this.PreferXCPSettingsFromA2L = value;
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern, forwarding to PreferXCPSettingsFromECU, whose setter also requires
        /// ReadXCPSettingsFromECU to be on.
        /// </summary>
        bool IPmGSI2SettingsAdvanced.PreferXCPSettingsFromECU
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> c = new STAInvoker.STACallWrapper<bool>(() => ((IPmGSI2SettingsAdvanced)this).PreferXCPSettingsFromECU);
                    return m_STAInvoker.Call(c);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        return this.PreferXCPSettingsFromECU;
                    }
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<bool> c = new STAInvoker.STACallWrapperVoid<bool>(v => ((IPmGSI2SettingsAdvanced)this).PreferXCPSettingsFromECU = v);
                    m_STAInvoker.Call(c, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        // Same configuration lock test. A blocked write throws
                        // InvalidOperationException before the public setter's own COMException
                        // checks are reached.
                        object[] configurationInfo = AppDomain.CurrentDomain.GetData("torneTec.PlatformManagement.Automation.ConfigurationAllowed") as object[];
                        if (configurationInfo != null && configurationInfo.Length == 2 && configurationInfo[0] is bool && !((bool)configurationInfo[0]))
                        {
                            string errorinfo = configurationInfo[1] as string;
                            if (errorinfo != null)
                            {
                                throw new InvalidOperationException(errorinfo);
                            }
                        }
                        this.PreferXCPSettingsFromECU = value;
                    }
                }
            }
        }

        /// <summary>
        /// Read-only on the interface. The getter returns the shared protocol logging object typed
        /// as its interface, and no lock check applies.
        /// </summary>
        IPmCalibrationPlatformProtocolLogging IPmGSI2SettingsAdvanced.ProtocolLayerLogging
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IPmCalibrationPlatformProtocolLogging> c = new STAInvoker.STACallWrapper<IPmCalibrationPlatformProtocolLogging>(() => ((IPmGSI2SettingsAdvanced)this).ProtocolLayerLogging);
                    return m_STAInvoker.Call(c);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        return this.ProtocolLayerLogging;
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern for ReadXCPSettingsFromA2L. Writing it through this member also makes the
        /// public setter announce PreferXCPSettingsFromA2L.
        /// </summary>
        bool IPmGSI2SettingsAdvanced.ReadXCPSettingsFromA2L
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> c = new STAInvoker.STACallWrapper<bool>(() => ((IPmGSI2SettingsAdvanced)this).ReadXCPSettingsFromA2L);
                    return m_STAInvoker.Call(c);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        return this.ReadXCPSettingsFromA2L;
                    }
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<bool> c = new STAInvoker.STACallWrapperVoid<bool>(v => ((IPmGSI2SettingsAdvanced)this).ReadXCPSettingsFromA2L = v);
                    m_STAInvoker.Call(c, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        // Same configuration lock test before ReadXCPSettingsFromA2L is written.
                        object[] configurationInfo = AppDomain.CurrentDomain.GetData("torneTec.PlatformManagement.Automation.ConfigurationAllowed") as object[];
                        if (configurationInfo != null && configurationInfo.Length == 2 && configurationInfo[0] is bool && !((bool)configurationInfo[0]))
                        {
                            string errorinfo = configurationInfo[1] as string;
                            if (errorinfo != null)
                            {
                                throw new InvalidOperationException(errorinfo);
                            }
                        }
                        this.ReadXCPSettingsFromA2L = value;
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern for ReadXCPSettingsFromECU.
        /// </summary>
        bool IPmGSI2SettingsAdvanced.ReadXCPSettingsFromECU
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> c = new STAInvoker.STACallWrapper<bool>(() => ((IPmGSI2SettingsAdvanced)this).ReadXCPSettingsFromECU);
                    return m_STAInvoker.Call(c);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        return this.ReadXCPSettingsFromECU;
                    }
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<bool> c = new STAInvoker.STACallWrapperVoid<bool>(v => ((IPmGSI2SettingsAdvanced)this).ReadXCPSettingsFromECU = v);
                    m_STAInvoker.Call(c, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        // Same configuration lock test before ReadXCPSettingsFromECU is written.
                        object[] configurationInfo = AppDomain.CurrentDomain.GetData("torneTec.PlatformManagement.Automation.ConfigurationAllowed") as object[];
                        if (configurationInfo != null && configurationInfo.Length == 2 && configurationInfo[0] is bool && !((bool)configurationInfo[0]))
                        {
                            string errorinfo = configurationInfo[1] as string;
                            if (errorinfo != null)
                            {
                                throw new InvalidOperationException(errorinfo);
                            }
                        }
                        this.ReadXCPSettingsFromECU = value;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the GSI2TimeoutSettings instance under its IPmXCPTimeoutSettings interface. It
        /// is the same object as the public TimeoutSettings property.
        /// </summary>
        IPmXCPTimeoutSettings IPmGSI2SettingsAdvanced.TimeoutSettings
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IPmXCPTimeoutSettings> c = new STAInvoker.STACallWrapper<IPmXCPTimeoutSettings>(() => ((IPmGSI2SettingsAdvanced)this).TimeoutSettings);
                    return m_STAInvoker.Call(c);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        return this.TimeoutSettings;
                    }
                }
            }
        }

        /// <summary>
        /// Read-only. On the direct path nothing here catches exceptions, so the COMExceptions
        /// thrown by the public getter reach the COM caller.
        /// </summary>
        string IPmGSI2SettingsAdvanced.XCPDriverVersion
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<string> c = new STAInvoker.STACallWrapper<string>(() => ((IPmGSI2SettingsAdvanced)this).XCPDriverVersion);
                    return m_STAInvoker.Call(c);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        return this.XCPDriverVersion;
                    }
                }
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// PropertyChanged event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets the current connection state of the platform.
        /// </summary>
        /// <returns>The current connection state.
        ///  </returns>
        [Browsable(false)]
        public ConnectionState ConnectionState
        {
            get
            {
                // Starts as Disconnected and keeps that value if reading the platform's state
                // throws. Any failure is therefore reported as Disconnected rather than
                // propagating.
                ConnectionState connectionstate = ConnectionState.Disconnected;
                try
                {
                    connectionstate = platform.ConnectionState;
                }
                catch(Exception)
                {
                }
                return connectionstate;
            }
        }

        /// <summary>
        /// Gets or sets if the ReadXCPSettingsFromECU is active.
        /// </summary>
        [SortOrder(-9), LocalizableDisplayName("XCP_PLATFORM_READXCPSETTINGS_DISPLAYNAME", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase"), LocalizableDescription("XCP_PLATFORM_READXCPSETTINGS_DESCRIPTION", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
        [DependencyInvokeBinding("ConnectionState", ConnectionState.Disconnected)]
        [DependencyMaster("FABAC4F7-0817-4E48-9426-C1E181A8FE97")]
        [HelpIDAttribute(50343957)]
        public bool ReadXCPSettingsFromECU
        {
            get
            {
                // The device property holds an int, and any nonzero value reads as true. For
                // example, a stored 2 reads as true and a stored 0 as false.
                int value = (int)platform.GetPropertyValueFromDeviceProperty("ReadXCPSettingsFromECU");
                return value == 0 ? false : true;
            }
            set
            {
                // The platform's disconnect check runs before anything is stored, so a call it
                // refuses leaves the old value on the device.
                platform.CheckDeviceStateDisconnected();
                int storedValue = value ? 1 : 0;

                platform.SetPropertyValueToDeviceProperties("ReadXCPSettingsFromECU", storedValue);

                // ReadXCPSettingsFromECU itself is announced only for automated calls.
                // PreferXCPSettingsFromECU is announced whenever there are subscribers, because
                // its getter returns false while this flag is off, so its shown value can change
                // with this write.
                if (this.PropertyChanged != null)
                {
                    if (AutomationFlag.IsAutomated)
                        this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs("ReadXCPSettingsFromECU"));
                    this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs("PreferXCPSettingsFromECU"));  // PCR00080348
                }
            }            
        }

        /// <summary>
        /// Gets or sets if the PreferXCPSettingsFromECU is active.
        /// </summary>
        [SortOrder(-10), LocalizableDisplayName("XCP_PLATFORM_PREFERXCPSETTINGS_DISPLAYNAME", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase"), LocalizableDescription("XCP_PLATFORM_PREFERXCPSETTINGS_DESCRIPTION", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
        [DependencyInvokeBinding("ConnectionState", ConnectionState.Disconnected)]
        [DependencyBinding("FABAC4F7-0817-4E48-9426-C1E181A8FE97", true)]
        [HelpIDAttribute(50491886)]
        public bool PreferXCPSettingsFromECU
        {
            get
            {
                // PCR00080540
                bool value = false;
                // The stored prefer value counts only while ReadXCPSettingsFromECU is on. For
                // example, with Read off and a stored prefer of 1, the getter returns false
                // without reading the device property at all.
                if (this.ReadXCPSettingsFromECU)
                {
                    int iValue = (int)platform.GetPropertyValueFromDeviceProperty("PreferXCPSettingsFromECU");
                    value= iValue == 0 ? false : true;
                }
                return value;
            }
            set
            {
                // Order matters here: the disconnect check runs first, then the Read flag must be
                // on. With Read off, a COMException is thrown and nothing is written, so
                // ReadXCPSettingsFromECU has to be enabled before this is set.
                platform.CheckDeviceStateDisconnected();
                if (!this.ReadXCPSettingsFromECU) // PCR00080540
                {
                    throw new COMException(PlatformObjects.XCP.Resources.XcpResource.IDS_ERROR_NOT_ALLOWED_WHILE_READ_SETTINGS_FROM_ECU_IS_DEACTIVED);
                }

                int storedValue = value ? 1 : 0;

                platform.SetPropertyValueToDeviceProperties("PreferXCPSettingsFromECU", storedValue);

                // Only automated writes raise this event here, unlike the Read setter, which
                // announces this name on every write that has subscribers.
                if (this.PropertyChanged != null && AutomationFlag.IsAutomated)
                    this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs("PreferXCPSettingsFromECU"));

            }
        }
        
        /// <summary>
        /// Gets or sets if the ReadXCPSettingsFromA2L is active.
        /// </summary>
        [SortOrder(-7), LocalizableDisplayName("XCP_PLATFORM_READXCPSETTINGS_A2L_DISPLAYNAME", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase"), LocalizableDescription("XCP_PLATFORM_READXCPSETTINGS_A2L_DESCRIPTION", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
        [DependencyInvokeBinding("ConnectionState", ConnectionState.Disconnected)]
        [DependencyMaster("140D3811-8ABE-4D98-AC57-85B83F791C3D")]
        [HelpIDAttribute(50344075)]
        public bool ReadXCPSettingsFromA2L
        {
            get
            {
                // Same int-to-bool mapping as the ECU flag: zero is false, and any other stored
                // value is true.
                int value = (int)platform.GetPropertyValueFromDeviceProperty("ReadXCPSettingsFromA2L");
                return value == 0 ? false : true;
            }
            set
            {
                // The disconnect check runs before the value is stored, so a refused call writes
                // nothing.
                platform.CheckDeviceStateDisconnected();
                int storedValue = value ? 1 : 0;

                platform.SetPropertyValueToDeviceProperties("ReadXCPSettingsFromA2L", storedValue);

                // As with the ECU pair, the Read flag's own name is announced only for automated
                // calls. PreferXCPSettingsFromA2L is always announced when there are subscribers,
                // because its getter depends on this flag.
                if (this.PropertyChanged != null)
                {
                    if (AutomationFlag.IsAutomated)
                        this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs("ReadXCPSettingsFromA2L"));
                    this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs("PreferXCPSettingsFromA2L"));  // PCR00080348
                }

            }
        }

        /// <summary>
        /// Gets or sets if the PreferXCPSettingsFromA2L is active.
        /// </summary>
        [SortOrder(-8), LocalizableDisplayName("XCP_PLATFORM_PREFERXCPSETTINGS_A2L_DISPLAYNAME", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase"), LocalizableDescription("XCP_PLATFORM_PREFERXCPSETTINGS_A2L_DESCRIPTION", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
        [DependencyInvokeBinding("ConnectionState", ConnectionState.Disconnected)]
        [DependencyBinding("140D3811-8ABE-4D98-AC57-85B83F791C3D", true)]
        [HelpIDAttribute(50491887)]
        public bool PreferXCPSettingsFromA2L
        {
            get
            {
                // PCR00080540
                bool value = false;
                // Returns false without touching the device property while ReadXCPSettingsFromA2L
                // is off, whatever value is stored.
                if (this.ReadXCPSettingsFromA2L)
                {

                    int iValue = (int)platform.GetPropertyValueFromDeviceProperty("PreferXCPSettingsFromA2L");
                    value = iValue == 0 ? false : true;
                }
                return value;
            }
            set
            {
                // The disconnect check comes first, then the Read flag test. With
                // ReadXCPSettingsFromA2L off, a COMException is thrown and the stored prefer value
                // is left unchanged.
                platform.CheckDeviceStateDisconnected();
                if (!this.ReadXCPSettingsFromA2L) // PCR00080540
                {
                    throw new COMException(PlatformObjects.XCP.Resources.XcpResource.IDS_ERROR_NOT_ALLOWED_WHILE_READ_SETTINGS_FROM_A2L_IS_DEACTIVED);
                }

                int storedValue = value ? 1 : 0;

                platform.SetPropertyValueToDeviceProperties("PreferXCPSettingsFromA2L", storedValue);
                // The change is announced only for automated writes.
                if (this.PropertyChanged != null && AutomationFlag.IsAutomated)
                    this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs("PreferXCPSettingsFromA2L"));

            }
        }

        /// <summary>
        /// Gets or sets if the CyclicStatusDetection is active.
        /// </summary>
        [SortOrder(-2), LocalizableDisplayName("XCP_PLATFORM_GETSTATUS_DISPLAYNAME", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase"), LocalizableDescription("XCP_PLATFORM_GETSTATUS_DESCRIPTION", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
        [DependencyInvokeBinding("ConnectionState", ConnectionState.Disconnected)]
        [HelpIDAttribute(50446357)]
        public bool CyclicStatusDetection
        {
            get
            {
                // Stored on the device under GetStatusEnabled, not under the property's own name.
                // Nonzero reads as true.
                int value = (int)platform.GetPropertyValueFromDeviceProperty("GetStatusEnabled");
                return value == 0 ? false : true;
            }
            set
            {
                // The disconnect check is skipped when the EnableEnhancedSet configuration value
                // is nonzero, so with that option set the flag can be changed while connected. The
                // configuration is read again on every set.
                if (false == EnableEnhancedSet())
                {
                    platform.CheckDeviceStateDisconnected();
                }

                int storedValue = value ? 1 : 0;

                platform.SetPropertyValueToDeviceProperties("GetStatusEnabled", storedValue);

                // Raised on every write that has subscribers, whether or not the call is
                // automated.
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs("CyclicStatusDetection"));
                }
            }
        }

        private bool EnableEnhancedSet()
        {
            // Creates a new configuration accessor on each call and reads EnableEnhancedSet under
            // Platforms\XCPonCAN, with 0 passed as the default. Any nonzero value, such as 1 or
            // -1, turns the option on.
            IConfigurationAccess config = ConfigurationAccess.CreateInstance();
            int iValue = config.ReadInt32(@"Platforms\XCPonCAN", "EnableEnhancedSet", 0/*Disable this feature by default*/);
            return iValue == 0 ? false : true;
        }

        /// <summary>
        /// Gets the ProtocolLayerLogging.
        /// </summary>
        [SortOrder(-56), LocalizableDisplayName("XCP_PLATFORM_PROTOCOLLOG_DISPLAYNAME", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase"), LocalizableDescription("XCP_PLATFORM_PROTOCOLLOG_DESCRIPTION", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [HelpIDAttribute(50446358)]
        public CalibrationPlatformProtocolLogging ProtocolLayerLogging
        {
            get
            {
                // Always the instance built in the constructor. There is no setter, so changes go
                // through that object's own members.
                return this.protocolLogging;
            }
        }

        /// <summary>
        /// Gets the TimeoutSettings.
        /// </summary>
        [SortOrder(-40), LocalizableDisplayName("XCP_PLATFORM_SETTIMEOUT_DISPLAYNAME", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase"), LocalizableDescription("XCP_PLATFORM_SETTIMEOUT_DESCRIPTION", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [HelpIDAttribute(50446359)]
        public GSI2TimeoutSettings TimeoutSettings
        {
            get
            {
                // Always the instance built in the constructor from the platform. The interface
                // member returns this same object.
                return this.timeoutSettings;
            }
        }

        /// <summary>
        /// Gets the TimeStampSettings.
        /// </summary>
        [Browsable(false)]
        public GSI2TimeStampSettings TimeStampSettings
        {
            get
            {
                // Always the instance built in the constructor. Nothing in this class reads it.
                return this.timestampSettings;
            }
        }

        private string Translate(ByteOrder itfByteOrder)
        {
            string configByteOrder;
            // Maps the ByteOrder enum to the strings Intel and Motorola. Any other value,
            // including an integer cast to ByteOrder that matches neither, throws
            // ArgumentException.
            if (itfByteOrder == ByteOrder.Intel)
            {
                configByteOrder = "Intel";                
            }
            else if (itfByteOrder == ByteOrder.Motorola)
            {
                configByteOrder = "Motorola";                
            }
            else
                throw new System.ArgumentException();
            return configByteOrder;
        }

        private ByteOrder Translate(string internByteOrder)
        {
            ByteOrder interfByteOrder;
            // Inverse mapping. String.Equals compares ordinally and is case-sensitive, so "intel"
            // or "Intel " throws ArgumentException, and a null argument fails on the Equals call
            // itself.
            if (internByteOrder.Equals("Intel"))
            {
                interfByteOrder = ByteOrder.Intel;
            }
            else if (internByteOrder.Equals("Motorola"))
            {
                interfByteOrder = ByteOrder.Motorola;
            }
            else
                throw new System.ArgumentException();
            return interfByteOrder;
        }

        /// <summary>
        /// Gets the  XCPDriverVersion.
        /// </summary>
        [SortOrder(-1), LocalizableDisplayName("XCP_PLATFORM_XCPDRIVERVER_DISPLAYNAME", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase"), LocalizableDescription("XCP_PLATFORM_XCPDRIVERVER_DESCRIPTION", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
        [DependencyInvokeBinding("ConnectionState", ConnectionState.Disconnected)]
        [HelpIDAttribute(50446360)]
        public string XCPDriverVersion
        {
            get
            {
                object value;
                // GetDevicePropertyValue reports through its return value whether the read
                // succeeded. A failed read becomes a COMException carrying the read-error resource
                // text.
                if (!platform.GetDevicePropertyValue("XCPDriverVersion", out value))
                {
                    throw new COMException(PlatformObjects.Common.Resources.CommonResources.IDS_EXCEPT_PROP_READ_ERROR);
                }

                // If the value still equals the default-value resource string, automated callers
                // (platform.IsAutomated) get a COMException saying the property is not available.
                // Other callers receive the default text as the version.
                if (((string)value).Equals(PlatformObjects.Common.Resources.CommonResources.IDS_DEFAULT_VALUE) && platform.IsAutomated)
                {
                    throw new COMException(PlatformObjects.Common.Resources.CommonResources.IDS_EXCEPTION_PROPERTY_NOT_AVAILABLE);
                }

                return (string)value;
            }
        }

    }
}
