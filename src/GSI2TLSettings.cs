/*
 * Exposes a GSI2 platform's transport-layer settings in two ways: to COM automation clients
 * through explicit IPmGSI2TransportLayerSettings members, and to a property grid through
 * attributed public properties. Each automation accessor first reroutes itself through the STA
 * invoker when that is needed. Otherwise it checks an AppDomain-wide configuration gate on writes
 * inside an AutomationFlag scope and forwards to the matching public property. The thread priority
 * and buffer size properties keep no state of their own: they read and write named device
 * properties on the shared GSI2Platform, and buffer sizes are verified with the device before they
 * are written. KB-based grid properties wrap the byte-based buffer sizes, and change notifications
 * use the grid names so the displayed values refresh.
 */
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

using torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib.XCP;
using torneTec.PlatformManagement.Automation;
using torneTec.PlatformObjects.Common;
using torneTec.Visualization;
using torneTec.Visualization.PropertyGrid;
using torneTec.Common.Automation;

namespace torneTec.PlatformObjects.GSI2
{
    /// <summary>
    /// COM-creatable class whose default interface is IPmGSI2TransportLayerSettings; the fixed Guid
    /// is its class identifier, so changing it breaks clients that registered or cached the old
    /// one.
    /// </summary>
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IPmGSI2TransportLayerSettings))]
    [Guid("003D9A00-9661-4CB5-9E4C-4235AB665434")]
    public class GSI2TLSettings : IPmGSI2TransportLayerSettings, INotifyPropertyChanged
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public GSI2TLSettings(GSI2Platform platform)
        {
            // The platform is stored without a null check and also handed to the logging and
            // counter objects, so all three share the same platform.
            this.platform = platform;
            // Logging and counter settings are created once here; their getters return these same
            // instances for the life of this object.
            this.tlLogging = new GSI2TransportLayerLogging(platform);
            this.counterSettings = new GSI2CounterSettings(platform);
        }

        /// <summary>
        /// Maps the device's priority string to the enum; only the three exact, case-sensitive
        /// names are accepted, and any other text, including null, falls to default and throws
        /// ArgumentException.
        /// </summary>
        private XCPThreadPriority TranslatePriority(string threadPriority)
        {
            XCPThreadPriority result;

            switch (threadPriority)
            {
                case "THREAD_PRIORITY_NORMAL":
                    result = XCPThreadPriority.XcpNormalPriority;
                    break;
                case "THREAD_PRIORITY_ABOVE_NORMAL":
                    result = XCPThreadPriority.XcpAboveNormalPriority;
                    break;
                case "THREAD_PRIORITY_HIGHEST":
                    result = XCPThreadPriority.XcpHighestPriority;
                    break;
                default:
                    throw new ArgumentException();
            }

            return result;
        }

        /// <summary>
        /// Inverse of the string overload, used before writing to the device; an enum value outside
        /// the three named members throws ArgumentException instead of writing an unknown name.
        /// </summary>
        private String TranslatePriority(XCPThreadPriority threadPriority)
        {
            String result = String.Empty;

            switch (threadPriority)
            {
                case XCPThreadPriority.XcpNormalPriority:
                    result = "THREAD_PRIORITY_NORMAL";
                    break;
                case XCPThreadPriority.XcpAboveNormalPriority:
                    result = "THREAD_PRIORITY_ABOVE_NORMAL";
                    break;
                case XCPThreadPriority.XcpHighestPriority:
                    result = "THREAD_PRIORITY_HIGHEST";
                    break;
                default:
                    throw new ArgumentException();
            }

            return result;
        }

        #region IPmGSI2TransportLayerSettings Members - new versions of properties with ComVisible = 1  


        /// <summary>
        /// Pattern shared by every explicit member below: if the invoker reports that a hand-off is
        /// needed, the call is rerun through it; otherwise the public property is called inside an
        /// AutomationFlag scope.
        /// </summary>
        XCPThreadPriority IPmGSI2TransportLayerSettings.CommunicationThreadPriority
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // The delegate is bound by the accessor's metadata name, which for an explicit
                    // interface member includes the full interface name; if the interface or its
                    // namespace is renamed, CreateDelegate throws ArgumentException at run time
                    // rather than failing to compile.
                    STAInvoker.STACallWrapper<XCPThreadPriority> wrapper = (STAInvoker.STACallWrapper<XCPThreadPriority>)
                        Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<XCPThreadPriority>), this, "torneTec.PlatformManagement.Automation.IPmGSI2TransportLayerSettings.get_CommunicationThreadPriority");
                    return m_STAInvoker.Call<XCPThreadPriority>(wrapper);
                }

                // The using block disposes the flag even when the property getter throws, so its
                // scope covers exactly this one forwarded call.
                using (new AutomationFlag(true))
                {
                    return CommunicationThreadPriority;
                }
            }
            set
            {
                // The setter reroutes the same way, passing value along so the rerun call receives
                // the same argument.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<XCPThreadPriority> wrapper = (STAInvoker.STACallWrapperVoid<XCPThreadPriority>)
                        Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<XCPThreadPriority>), this, "torneTec.PlatformManagement.Automation.IPmGSI2TransportLayerSettings.set_CommunicationThreadPriority");
                    m_STAInvoker.Call<XCPThreadPriority>(wrapper, value);
                    return;
                }

                using (new AutomationFlag(true))
                {   // check if platform has been created by configuration object and configuration is allowed
                    // The gate is an object[] stored in the AppDomain under this key. The check
                    // below throws InvalidOperationException, with element 1 as the message, only
                    // when the array has exactly two elements, element 0 is the bool false and
                    // element 1 is a string. A missing key, any other shape or a true flag lets
                    // the write proceed.
                    object[] configAllowed = AppDomain.CurrentDomain.GetData("torneTec.PlatformManagement.Automation.ConfigurationAllowed") as object[];
#pragma warning disable IDE0046, IDE0083
                    // Example: { false, "text" } blocks the write with "text" as the message,
                    // while { true, "text" } or a one-element { false } lets the value through.
                    if (!(configAllowed == null || configAllowed.Length != 2 || !(configAllowed[0] is bool) || (bool)configAllowed[0]))
                    {
                        if (configAllowed[1] is string detailText)
                            throw new InvalidOperationException(detailText);
                    }
#pragma warning restore IDE0046, IDE0083

                    // Forwarding to the public setter gives automation writes the same state
                    // check, translation and device write as grid edits.
                    CommunicationThreadPriority = value;
                }
            }
        }

        /// <summary>
        /// Read-only; the concrete GSI2CounterSettings instance is returned through the
        /// XCP-on-Ethernet counter interface.
        /// </summary>
        IPmXCPonEthernetCounterSettings IPmGSI2TransportLayerSettings.CounterSettings
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IPmXCPonEthernetCounterSettings> wrapper = (STAInvoker.STACallWrapper<IPmXCPonEthernetCounterSettings>)
                        Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IPmXCPonEthernetCounterSettings>), this, "torneTec.PlatformManagement.Automation.IPmGSI2TransportLayerSettings.get_CounterSettings");
                    return m_STAInvoker.Call<IPmXCPonEthernetCounterSettings>(wrapper);
                }

                using (new AutomationFlag(true))
                {
                    return CounterSettings;
                }
            }
        }

        /// <summary>
        /// Automation sees the raw byte value here, not the KB value the grid shows.
        /// </summary>
        int IPmGSI2TransportLayerSettings.EthernetReceiveBufferSize
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<int> wrapper = (STAInvoker.STACallWrapper<int>)
                        Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<int>), this, "torneTec.PlatformManagement.Automation.IPmGSI2TransportLayerSettings.get_EthernetReceiveBufferSize");
                    return m_STAInvoker.Call<int>(wrapper);
                }

                using (new AutomationFlag(true))
                {
                    return EthernetReceiveBufferSize;
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<int> wrapper = (STAInvoker.STACallWrapperVoid<int>)
                        Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<int>), this, "torneTec.PlatformManagement.Automation.IPmGSI2TransportLayerSettings.set_EthernetReceiveBufferSize");
                    m_STAInvoker.Call<int>(wrapper, value);
                    return;
                }

                using (new AutomationFlag(true))
                {   // check if platform has been created by configuration object and configuration is allowed
                    object[] configAllowed = AppDomain.CurrentDomain.GetData("torneTec.PlatformManagement.Automation.ConfigurationAllowed") as object[];
#pragma warning disable IDE0046, IDE0083
                    if (!(configAllowed == null || configAllowed.Length != 2 || !(configAllowed[0] is bool) || (bool)configAllowed[0]))
                    {
                        if (configAllowed[1] is string detailText)
                            throw new InvalidOperationException(detailText);
                    }
#pragma warning restore IDE0046, IDE0083

                    // Bytes are passed straight through; no KB conversion happens on the
                    // automation path.
                    EthernetReceiveBufferSize = value;
                }
            }
        }

        int IPmGSI2TransportLayerSettings.EthernetSendBufferSize
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<int> wrapper = (STAInvoker.STACallWrapper<int>)
                        Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<int>), this, "torneTec.PlatformManagement.Automation.IPmGSI2TransportLayerSettings.get_EthernetSendBufferSize");
                    return m_STAInvoker.Call<int>(wrapper);
                }

                using (new AutomationFlag(true))
                {
                    return EthernetSendBufferSize;
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<int> wrapper = (STAInvoker.STACallWrapperVoid<int>)
                        Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<int>), this, "torneTec.PlatformManagement.Automation.IPmGSI2TransportLayerSettings.set_EthernetSendBufferSize");
                    m_STAInvoker.Call<int>(wrapper, value);
                    return;
                }

                using (new AutomationFlag(true))
                {   // check if platform has been created by configuration object and configuration is allowed
                    object[] configAllowed = AppDomain.CurrentDomain.GetData("torneTec.PlatformManagement.Automation.ConfigurationAllowed") as object[];
#pragma warning disable IDE0046, IDE0083
                    if (!(configAllowed == null || configAllowed.Length != 2 || !(configAllowed[0] is bool) || (bool)configAllowed[0]))
                    {
                        if (configAllowed[1] is string detailText)
                            throw new InvalidOperationException(detailText);
                    }
#pragma warning restore IDE0046, IDE0083

                    EthernetSendBufferSize = value;
                }
            }
        }

        /// <summary>
        /// Message buffer size has no KB wrapper, so automation and the grid see the same number.
        /// </summary>
        int IPmGSI2TransportLayerSettings.MessageBufferSize
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<int> wrapper = (STAInvoker.STACallWrapper<int>)
                        Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<int>), this, "torneTec.PlatformManagement.Automation.IPmGSI2TransportLayerSettings.get_MessageBufferSize");
                    return m_STAInvoker.Call<int>(wrapper);
                }

                using (new AutomationFlag(true))
                {
                    return MessageBufferSize;
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<int> wrapper = (STAInvoker.STACallWrapperVoid<int>)
                        Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<int>), this, "torneTec.PlatformManagement.Automation.IPmGSI2TransportLayerSettings.set_MessageBufferSize");
                    m_STAInvoker.Call<int>(wrapper, value);
                    return;
                }

                using (new AutomationFlag(true))
                {   // check if platform has been created by configuration object and configuration is allowed
                    object[] configAllowed = AppDomain.CurrentDomain.GetData("torneTec.PlatformManagement.Automation.ConfigurationAllowed") as object[];
#pragma warning disable IDE0046, IDE0083
                    if (!(configAllowed == null || configAllowed.Length != 2 || !(configAllowed[0] is bool) || (bool)configAllowed[0]))
                    {
                        if (configAllowed[1] is string detailText)
                            throw new InvalidOperationException(detailText);
                    }
#pragma warning restore IDE0046, IDE0083

                    MessageBufferSize = value;
                }
            }
        }

        /// <summary>
        /// Returns the single logging instance made in the constructor, typed as the calibration
        /// platform logging interface.
        /// </summary>
        IPmCalibrationPlatformTransportLayerLogging IPmGSI2TransportLayerSettings.TransportLayerLogging
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IPmCalibrationPlatformTransportLayerLogging> wrapper = (STAInvoker.STACallWrapper<IPmCalibrationPlatformTransportLayerLogging>)
                        Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IPmCalibrationPlatformTransportLayerLogging>), this, "torneTec.PlatformManagement.Automation.IPmGSI2TransportLayerSettings.get_TransportLayerLogging");
                    return m_STAInvoker.Call<IPmCalibrationPlatformTransportLayerLogging>(wrapper);
                }

                using (new AutomationFlag(true))
                {
                    return TransportLayerLogging;
                }
            }
        }
        #endregion

        /// <summary>
        /// Created per settings object and used by every explicit accessor, both to decide whether
        /// to reroute and to perform the rerouted call.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        // Used to check device state (connected or not)
        [Browsable(false)]
        public ConnectionState ConnectionState
        {
            get
            {
                // Any exception from the platform is swallowed and reported as csDisconnected, so
                // reading this never throws; the DependencyInvokeBinding attributes on the
                // editable properties name this property and the csDisconnected value.
                ConnectionState state = ConnectionState.csDisconnected;
                try
                {
                    state = platform.ConnectionState;
                }
                catch (Exception)
                { }

                return state;
            }
        }

        /// <summary>
        /// Raises PropertyChanged for a fixed set of names whatever propertyName holds, so
        /// listeners re-read all of them. Buffer sizes are announced under their grid names because
        /// the raw byte properties are hidden from the grid. Always returns 0.
        /// </summary>
        internal int OnSingleDevicePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs("CommunicationThreadPriority"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("EthernetReceiveBufferSizeForGrid"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("EthernetSendBufferSizeForGrid"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("InterpolateTimeStampValues"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("MessageBufferSize"));
            }
            return 0;
        }

        #region Properties

        /// <summary>
        /// gets / sets the transport layer thread priority
        /// </summary>
        [SortOrder(-24)]
        [LocalizableDisplayName("COMMS_THREAD_PRIO_name", "torneTec.PlatformObjects.Properties.Resources", "torneTec.Platform.GSI2DeviceExtension")]
        [LocalizableDescription("COMMS_THREAD_PRIO_descr", "torneTec.PlatformObjects.Properties.Resources", "torneTec.Platform.GSI2DeviceExtension")]
        [DependencyInvokeBinding("ConnectionState", ConnectionState.csDisconnected)]
        [HelpID(50446363)]
        public XCPThreadPriority CommunicationThreadPriority
        {
            get
            {
                Object value;
                // The value is expected as a string; a non-string fails the cast with
                // InvalidCastException, and a null passes the cast and then throws in
                // TranslatePriority.
                if (!platform.GetDevicePropertyValue("XcpTLThreadPrio", out value))
                {
                    throw new COMException(torneTec.PlatformObjects.Common.Resources.CommonResources.IDS_EXCEPT_PROP_READ_ERROR);
                }
                return TranslatePriority((String)value);
            }

            set
            {
                // The state check comes first, ahead of translation and the device write.
                platform.CheckDeviceStateDisconnected();

                // An enum value with no mapped name throws here, before anything is written.
                Object propValue = TranslatePriority(value);

                if (!platform.SetDevicePropertyValue("XcpTLThreadPrio", propValue))
                {
                    throw new COMException(torneTec.PlatformObjects.Common.Resources.CommonResources.IDS_EXCEPT_PROP_WRITE_ERROR);
                }

                if (this.PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("CommunicationThreadPriority"));
            }
        }

        /// <summary>
        /// gets / sets Ethernet receive buffer size for grid in KB
        /// </summary>
        [SortOrder(-1)]
        [LocalizableDisplayName("ETH_RX_BUF_SIZ_name", "torneTec.PlatformObjects.Properties.Resources", "torneTec.Platform.GSI2DeviceExtension")]
        [LocalizableDescription("ETH_RX_BUF_SIZ_descr", "torneTec.PlatformObjects.Properties.Resources", "torneTec.Platform.GSI2DeviceExtension")]
        [DependencyInvokeBinding("ConnectionState", ConnectionState.csDisconnected)]
        [Unit("KB")]
        [HelpID(50446364)]
        public int EthernetReceiveBufferSizeForGrid
        {
            get
            {
                // Integer division truncates: 65536 bytes show as 64, but 1500 bytes show as 1,
                // and writing that 1 back stores 1024 rather than 1500.
                return this.EthernetReceiveBufferSize / 1024;
            }

            set
            {
                // Grid input is in KB and converted to bytes, so 64 becomes 65536. Very large
                // inputs overflow int, which throws before verification sees them.
                EthernetReceiveBufferSize = checked(value * 1024);
                if (this.PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("EthernetReceiveBufferSizeForGrid"));
            }
        }

        /// <summary>
        /// gets / sets Ethernet receive buffer size
        /// </summary>
        [Browsable(false)]
        public int EthernetReceiveBufferSize
        {
            get
            {
                Object value;
                if (!platform.GetDevicePropertyValue("RecvBufSiz", out value))
                {
                    throw new COMException(torneTec.PlatformObjects.Common.Resources.CommonResources.IDS_EXCEPT_PROP_READ_ERROR);
                }
                // Unboxing needs the stored object to be exactly an int; a boxed long or uint
                // throws InvalidCastException, and null throws NullReferenceException.
                return (int)value;
            }

            set
            {
                // The state check runs first, ahead of verification and the write.
                platform.CheckDeviceStateDisconnected();
                Object propValue = value;
                Object oCorrectedValue = null;
                // success records whether verification finished without throwing; it decides
                // whether the write happens at all.
                bool success = true;

                // The device verifies the value under its numeric property id, which is separate
                // from the string key used for the write. The code treats a non-null
                // oCorrectedValue coming back as a correction the device wants instead.
                try
                {
                    ((IXcpPlatformBase)this.platform.Device).VerifyPropertyValue((uint)XCP_DEV_PROP_ID.ID_ETH_RECVBUFSIZ, propValue, ref oCorrectedValue);
                }
                catch (Exception ex)
                {
                    // Automated callers get the verification exception rethrown with its original
                    // stack trace; for interactive callers it is swallowed and the write is
                    // skipped.
                    if (platform.IsAutomated)
                        ExceptionDispatchInfo.Capture(ex).Throw();
                    success = false;
                }

                if (success)
                {
                    // Automated callers must send a value the device accepts unchanged, so any
                    // correction becomes ArgumentException. For interactive callers the corrected
                    // value is written instead: if verification hands back a different size, that
                    // size is what lands in RecvBufSiz.
                    if (oCorrectedValue != null)
                    {
                        if (platform.IsAutomated)
                            throw new ArgumentException();
                        else
                            propValue = oCorrectedValue;
                    }

                    // A failed write throws for every caller, unlike a failed verification, which
                    // interactive callers never see.
                    success = platform.SetDevicePropertyValue("RecvBufSiz", propValue);

                    if (!success)
                    {
                        throw new COMException(torneTec.PlatformObjects.Common.Resources.CommonResources.IDS_EXCEPT_PROP_WRITE_ERROR);
                    }
                }

                // Raised on every path that reaches here, including a skipped write, so the grid
                // re-reads and shows whatever value the device still holds.
                if (this.PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("EthernetReceiveBufferSizeForGrid"));
            }
        }

        /// <summary>
        /// gets / sets Ethernet send buffer size for grid in KB
        /// </summary>
        [SortOrder(-6)]
        [LocalizableDisplayName("ETH_TX_BUF_SIZ_name", "torneTec.PlatformObjects.Properties.Resources", "torneTec.Platform.GSI2DeviceExtension")]
        [LocalizableDescription("ETH_TX_BUF_SIZ_descr", "torneTec.PlatformObjects.Properties.Resources", "torneTec.Platform.GSI2DeviceExtension")]
        [DependencyInvokeBinding("ConnectionState", ConnectionState.csDisconnected)]
        [Unit("KB")]
        [HelpID(50446365)]
        public int EthernetSendBufferSizeForGrid
        {
            get
            {
                // Same truncating conversion as the receive size: 8192 bytes show as 8.
                return this.EthernetSendBufferSize / 1024;
            }

            set
            {
                // 2097151 KB is the largest accepted input; 2097152 overflows and throws
                // OverflowException, and so does any input below -2097152.
                EthernetSendBufferSize = checked(value * 1024);
                if (this.PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("EthernetSendBufferSizeForGrid"));
            }
        }

        /// <summary>
        /// gets / sets Ethernet send buffer size
        /// </summary>
        [Browsable(false)]
        public int EthernetSendBufferSize
        {
            get
            {
                Object value;
                if (!platform.GetDevicePropertyValue("SendBufSiz", out value))
                {
                    throw new COMException(torneTec.PlatformObjects.Common.Resources.CommonResources.IDS_EXCEPT_PROP_READ_ERROR);
                }
                // Same exact-int unboxing rule as the receive size.
                return (int)value;
            }

            set
            {
                platform.CheckDeviceStateDisconnected();
                Object propValue = value;
                Object oCorrectedValue = null;
                bool success = true;

                // Verification uses the send-buffer id. The rest matches the receive setter:
                // automated callers get the exception rethrown and have corrections rejected,
                // while interactive callers have the write skipped or the correction applied.
                try
                {
                    ((IXcpPlatformBase)this.platform.Device).VerifyPropertyValue((uint)XCP_DEV_PROP_ID.ID_ETH_SENDBUFSIZ, propValue, ref oCorrectedValue);
                }
                catch (Exception ex)
                {
                    if (platform.IsAutomated)
                        ExceptionDispatchInfo.Capture(ex).Throw();
                    success = false;
                }

                if (success)
                {
                    if (oCorrectedValue != null)
                    {
                        if (platform.IsAutomated)
                            throw new ArgumentException();
                        else
                            propValue = oCorrectedValue;
                    }

                    success = platform.SetDevicePropertyValue("SendBufSiz", propValue);
                    if (!success)
                    {
                        throw new COMException(torneTec.PlatformObjects.Common.Resources.CommonResources.IDS_EXCEPT_PROP_WRITE_ERROR);
                    }
                }

                // As with the receive size, the notification uses the grid name and is raised even
                // when verification failed.
                if (this.PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("EthernetSendBufferSizeForGrid"));
            }
        }

        /// <summary>
        /// gets / sets the transport layer message buffer size
        /// </summary>
        [SortOrder(-12)]
        [LocalizableDisplayName("ETH_MSG_BUF_SIZ_name", "torneTec.PlatformObjects.Properties.Resources", "torneTec.Platform.GSI2DeviceExtension")]
        [LocalizableDescription("ETH_MSG_BUF_SIZ_descr", "torneTec.PlatformObjects.Properties.Resources", "torneTec.Platform.GSI2DeviceExtension")]
        [DependencyInvokeBinding("ConnectionState", ConnectionState.csDisconnected)]
        [HelpID(50446366)]
        public int MessageBufferSize
        {

            get
            {
                Object value;
                // Stored under the key RingBufSiz and verified under ID_RINGBUFSIZ; the number is
                // used as is, with no KB conversion in this class.
                if (!platform.GetDevicePropertyValue("RingBufSiz", out value))
                {
                    throw new COMException(torneTec.PlatformObjects.Common.Resources.CommonResources.IDS_EXCEPT_PROP_READ_ERROR);
                }
                return (int)value;
            }

            set
            {
                platform.CheckDeviceStateDisconnected();
                Object propValue = value;
                Object oCorrectedValue = null;
                bool success = true;

                // Same verify, correct and write sequence as the two Ethernet sizes.
                try
                {
                    ((IXcpPlatformBase)this.platform.Device).VerifyPropertyValue((uint)XCP_DEV_PROP_ID.ID_RINGBUFSIZ, propValue, ref oCorrectedValue);
                }
                catch (Exception ex)
                {
                    if (platform.IsAutomated)
                        ExceptionDispatchInfo.Capture(ex).Throw();
                    success = false;
                }

                if (success)
                {
                    if (oCorrectedValue != null)
                    {
                        if (platform.IsAutomated)
                            throw new ArgumentException();
                        else
                            propValue = oCorrectedValue;
                    }

                    success = platform.SetDevicePropertyValue("RingBufSiz", propValue);

                    if (!success)
                    {
                        throw new COMException(torneTec.PlatformObjects.Common.Resources.CommonResources.IDS_EXCEPT_PROP_WRITE_ERROR);
                    }
                }

                // Announced under its own name, since this property is shown in the grid directly.
                if (this.PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("MessageBufferSize"));
            }
        }

        /// <summary>
    	/// gets the transport layer logging properties
    	/// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [SortOrder(-60)]
        [LocalizableDisplayName("IDS_DISPLAY_NAME_TL_LOGGING", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
        [LocalizableDescription("IDS_DESCRIPTION_TL_LOGGING", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
        [HelpID(50446367)]
        public GSI2TransportLayerLogging TransportLayerLogging
        {
            get
            {
                // Always the constructor's instance; ExpandableObjectConverter lets the grid
                // expand its sub-properties in place.
                return tlLogging;
            }
        }

        /// <summary>
        /// Raised by the setters and by OnSingleDevicePropertyChanged, each of which checks for
        /// subscribers before raising.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// gets the transport layer counter settings properties
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [SortOrder(-55)]
        [LocalizableDisplayName("IDS_DISPLAY_NAME_COUNTER_SETTINGS", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
        [LocalizableDescription("IDS_DESCRIPTION_COUNTER_SETTINGS", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
        [HelpID(50446368)]
        public GSI2CounterSettings CounterSettings
        {
            get
            {
                // Always the instance made in the constructor, expandable in the grid like the
                // logging settings.
                return counterSettings;
            }
        }
        #endregion

        #region fields
        /// <summary>
        /// Shared device access point: every property read and write goes through it, and its
        /// IsAutomated flag chooses between strict and lenient handling of verification results.
        /// </summary>
        private GSI2Platform platform;
        /// <summary>
        /// Child settings objects created in the constructor and never replaced.
        /// </summary>
        GSI2TransportLayerLogging tlLogging;
        GSI2CounterSettings counterSettings;
        #endregion
    }
}
