/*
 * Exposes three timeout values, T1, T2 and T7 (attributed as milliseconds), of a GSI2 platform to
 * both a property grid and COM automation. Automation callers enter through the explicit interface
 * members, which hop to the STA thread when needed, refuse writes while the AppDomain
 * configuration lock is set, and then delegate to the public properties. The public getters read
 * the platform's device properties "TimeoutT1", "TimeoutT2" and "TimeoutT7" and cast them to int.
 * The public setters check the connection state, let the device verify or correct the value, store
 * it, and raise PropertyChanged.
 */
namespace torneTec.PlatformObjects.GSI2
{
    using System;
    using System.ComponentModel;
    using torneTec.Common.Automation;
    using torneTec.PlatformManagement.Automation;
    using torneTec.PlatformObjects;
    using torneTec.PlatformObjects.XCP;
    using torneTec.Visualization.PropertyGrid;

    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ComDefaultInterface(typeof(IPmXCPTimeoutSettings))]
    [System.Runtime.InteropServices.Guid("A6CD1D61-FE20-48CA-95D1-F744D0EF11AD")]
    public class GSI2TimeoutSettings : IPmXCPTimeoutSettings, INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// The platform
        /// </summary>
        private GSI2Platform platform;

        /// <summary>
        /// Invoker that marshals automation calls to the STA thread
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="GSI2TimeoutSettings"/> class.
        /// </summary>
        /// <param name="platform">The platform.</param>
        public GSI2TimeoutSettings(GSI2Platform platform)
        {
            // The platform is the only state this object holds; every read and write goes through
            // its device properties and its Device, so nothing is cached here.
            this.platform = platform;
        }

        #endregion

        #region IPmXCPTimeoutSettings Members

        /// <summary>
        /// Gets or sets the value for timeout 1 (T1).
        /// </summary>
        /// <value>
        /// The t1.
        /// </value>
        int IPmXCPTimeoutSettings.T1
        {
            get
            {
                // When called off the STA thread, the same interface getter is re-entered through
                // the invoker, where InvokeRequired is false, so the local path below runs on the
                // right thread.
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<int> invoker = () => ((IPmXCPTimeoutSettings)this).T1;
                    return this.m_STAInvoker.Call(invoker);
                }

                // The public getter runs inside an AutomationFlag scope that is disposed as soon
                // as the value is returned.
                using (new AutomationFlag(true))
                {
                    return this.T1;
                }
            }

            set
            {
                // Setters marshal the same way as the getters; the value is passed to the invoker
                // as an argument instead of being captured.
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<int> invoker = newValue => ((IPmXCPTimeoutSettings)this).T1 = newValue;
                    this.m_STAInvoker.Call(invoker, value);
                    // Returning here matters: without it the write would run a second time on the
                    // calling thread.
                    return;
                }

                using (new AutomationFlag(true))
                {
                    // Changing the configuration is not allowed while it is locked
                    object[] allowedInfo = AppDomain.CurrentDomain.GetData("torneTec.PlatformManagement.Automation.ConfigurationAllowed") as object[];
                    // The lock only applies when the AppDomain data is exactly a two-element array
                    // whose first element is the bool false; a null entry, another length or a
                    // non-bool first element leaves writes allowed.
                    if (null != allowedInfo && 2 == allowedInfo.Length && allowedInfo[0] is bool && false == (bool)allowedInfo[0])
                    {
                        string message = allowedInfo[1] as string;
                        // A locked configuration with a non-string or null message does not throw,
                        // and the write goes ahead.
                        if (null != message)
                        {
                            throw new InvalidOperationException(message);
                        }
                    }

                    // Delegates to the public setter, so the connection-state check, device
                    // verification and change notification also apply to automation writes.
                    this.T1 = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the value for timeout 2 (T2).
        /// </summary>
        /// <value>
        /// The t2.
        /// </value>
        int IPmXCPTimeoutSettings.T2
        {
            get
            {
                // Same marshalling pattern as T1, re-entering the interface getter on the STA
                // thread.
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<int> invoker = () => ((IPmXCPTimeoutSettings)this).T2;
                    return this.m_STAInvoker.Call(invoker);
                }

                using (new AutomationFlag(true))
                {
                    return this.T2;
                }
            }

            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<int> invoker = newValue => ((IPmXCPTimeoutSettings)this).T2 = newValue;
                    this.m_STAInvoker.Call(invoker, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    // Changing the configuration is not allowed while it is locked
                    object[] allowedInfo = AppDomain.CurrentDomain.GetData("torneTec.PlatformManagement.Automation.ConfigurationAllowed") as object[];
                    // Same lock test as for T1; the array must have two elements with false at
                    // index 0 and a string at index 1 to block the write.
                    if (null != allowedInfo && 2 == allowedInfo.Length && allowedInfo[0] is bool && false == (bool)allowedInfo[0])
                    {
                        string message = allowedInfo[1] as string;
                        if (null != message)
                        {
                            throw new InvalidOperationException(message);
                        }
                    }

                    // The public T2 setter performs the verification and storing.
                    this.T2 = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the value for timeout 7 (T7).
        /// </summary>
        /// <value>
        /// The t7.
        /// </value>
        int IPmXCPTimeoutSettings.T7
        {
            get
            {
                // Same marshalling pattern as T1 and T2.
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<int> invoker = () => ((IPmXCPTimeoutSettings)this).T7;
                    return this.m_STAInvoker.Call(invoker);
                }

                using (new AutomationFlag(true))
                {
                    return this.T7;
                }
            }

            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<int> invoker = newValue => ((IPmXCPTimeoutSettings)this).T7 = newValue;
                    this.m_STAInvoker.Call(invoker, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    // Changing the configuration is not allowed while it is locked
                    object[] allowedInfo = AppDomain.CurrentDomain.GetData("torneTec.PlatformManagement.Automation.ConfigurationAllowed") as object[];
                    // Same lock test as for T1 and T2.
                    if (null != allowedInfo && 2 == allowedInfo.Length && allowedInfo[0] is bool && false == (bool)allowedInfo[0])
                    {
                        string message = allowedInfo[1] as string;
                        if (null != message)
                        {
                            throw new InvalidOperationException(message);
                        }
                    }

                    // The public T7 setter performs the verification and storing.
                    this.T7 = value;
                }
            }
        }

        #endregion

        #region Interface Properties

        /// <summary>
        /// Gets the connection state.
        /// </summary>
        /// <value>
        /// The connection state.
        /// </value>
        [Browsable(false)]
        public ConnectionState ConnectionState
        {
            get
            {
                // Starts from cstDisconnected so that a failing platform lookup still yields a
                // defined state.
                ConnectionState state = ConnectionState.cstDisconnected;

                // Any exception from the platform is swallowed here, so this getter never throws
                // and reports cstDisconnected in that case.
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
        /// Gets the value for timeout 1 (T1).
        /// </summary>
        [SortOrder(-1)]
        [LocalizableDisplayName("XCP_PLATFORM_TIMEOUT_1_DISPLAYNAME",
          "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
        [LocalizableDescription("XCP_PLATFORM_TIMEOUT_1_DESCRIPTION",
            "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
        [DependencyInvokeBinding("ConnectionState", torneTec.PlatformManagement.Automation.ConnectionState.cstDisconnected)]
        [Unit("ms")]
        [torneTec.Visualization.HelpID(0x301C00D)]
        public int T1
        {
            get
            {
                // The cast to int throws if the stored device property is not a boxed int.
                return (int)this.platform.GetPropertyValueFromDeviceProperty("TimeoutT1");
            }

            set
            {
                // The disconnected check is skipped when XCPTimeoutSettings allows timeouts to be
                // changed after connecting; otherwise the platform's own check decides whether a
                // connected device blocks the write.
                if (!XCPTimeoutSettings.IsTimeoutsModificationAfterConnectAllowed(this.platform))
                {
                    this.platform.CheckDeviceStateDisconnected();
                }

                // newValueToSet starts as the requested value and may be replaced by the device's
                // correction; correctedValue stays null when the device accepts the value as is.
                object newValueToSet = value;
                object correctedValue = null;
                // valueVerified becomes false only when verification throws outside automation,
                // which skips the store below.
                bool valueVerified = true;

                // The cast of Device sits inside the try, so a Device that does not implement
                // IXcpPlatformBase is handled like a failed verification.
                try
                {
                    ((torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib.XCP.IXcpPlatformBase)this.platform.Device).VerifyPropertyValue(0x01000007, newValueToSet, ref correctedValue);
                }
                catch (System.Exception ex)
                {
                    // Automation callers get the original exception rethrown with its stack trace
                    // kept; interactive callers get no exception and the old value stays stored.
                    if (this.platform.IsAutomated)
                    {
                        // reset expected by automation
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex).Throw();
                    }
                    else
                    {
                        valueVerified = false;
                    }
                }

                if (valueVerified)
                {
                    // A non-null correction means the device rejected the exact value; for
                    // example, if 5 is requested and the device proposes 10, interactive use
                    // stores 10, while automation gets an ArgumentException and nothing is stored.
                    if (correctedValue != null)
                    {
                        if (this.platform.IsAutomated)
                        {
                            throw new ArgumentException();
                        }
                        else
                        {
                            newValueToSet = correctedValue;
                        }
                    }

                    // Stores the value under the device property name that the getter reads.
                    this.platform.SetPropertyValueToDeviceProperties("TimeoutT1", newValueToSet);
                }

                // The event is raised even when verification failed and nothing was stored, so
                // listeners are notified although the value may be unchanged.
                if (null != this.PropertyChanged)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("T1"));
                }
            }
        }

        /// <summary>
        /// Gets the value for timeout 2 (T2).
        /// </summary>
        [SortOrder(-2)]
        [LocalizableDisplayName("XCP_PLATFORM_TIMEOUT_2_DISPLAYNAME",
          "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
        [LocalizableDescription("XCP_PLATFORM_TIMEOUT_2_DESCRIPTION",
            "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
        [DependencyInvokeBinding("ConnectionState", torneTec.PlatformManagement.Automation.ConnectionState.cstDisconnected)]
        [Unit("ms")]
        [torneTec.Visualization.HelpID(0x301C00E)]
        public int T2
        {
            get
            {
                return (int)this.platform.GetPropertyValueFromDeviceProperty("TimeoutT2");
            }

            set
            {
                // Same connection-state rule as for T1.
                if (!XCPTimeoutSettings.IsTimeoutsModificationAfterConnectAllowed(this.platform))
                {
                    this.platform.CheckDeviceStateDisconnected();
                }

                object newValueToSet = value;
                object correctedValue = null;
                bool valueVerified = true;

                // Same verification as T1, with T2's property ID.
                try
                {
                    ((torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib.XCP.IXcpPlatformBase)this.platform.Device).VerifyPropertyValue(0x01000008, newValueToSet, ref correctedValue);
                }
                catch (System.Exception ex)
                {
                    // Rethrow for automation, silent skip otherwise, as for T1.
                    if (this.platform.IsAutomated)
                    {
                        // reset expected by automation
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex).Throw();
                    }
                    else
                    {
                        valueVerified = false;
                    }
                }

                if (valueVerified)
                {
                    // As for T1: a correction is applied interactively but turned into an
                    // ArgumentException under automation.
                    if (correctedValue != null)
                    {
                        if (this.platform.IsAutomated)
                        {
                            throw new ArgumentException();
                        }
                        else
                        {
                            newValueToSet = correctedValue;
                        }
                    }

                    // Stored under "TimeoutT2", the key the T2 getter reads.
                    this.platform.SetPropertyValueToDeviceProperties("TimeoutT2", newValueToSet);
                }

                // Raised regardless of whether the value was stored.
                if (null != this.PropertyChanged)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("T2"));
                }
            }
        }

        /// <summary>
        /// Gets the timeout for T7.
        /// </summary>
        [SortOrder(-3)]
        [LocalizableDisplayName("XCP_PLATFORM_TIMEOUT_7_DISPLAYNAME",
          "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
        [LocalizableDescription("XCP_PLATFORM_TIMEOUT_7_DESCRIPTION",
            "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
        [DependencyInvokeBinding("ConnectionState", torneTec.PlatformManagement.Automation.ConnectionState.cstDisconnected)]
        [Unit("ms")]
        [torneTec.Visualization.HelpID(0x301C00F)]
        public int T7
        {
            get
            {
                // Reads "TimeoutT7"; the cast throws if that property does not hold a boxed int.
                return (int)this.platform.GetPropertyValueFromDeviceProperty("TimeoutT7");
            }

            set
            {
                // Same connection-state rule as for T1 and T2.
                if (!XCPTimeoutSettings.IsTimeoutsModificationAfterConnectAllowed(this.platform))
                {
                    this.platform.CheckDeviceStateDisconnected();
                }

                object newValueToSet = value;
                object correctedValue = null;
                bool valueVerified = true;

                // Same verification as T1, with T7's property ID.
                try
                {
                    ((torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib.XCP.IXcpPlatformBase)this.platform.Device).VerifyPropertyValue(0x01000009, newValueToSet, ref correctedValue);
                }
                catch (System.Exception ex)
                {
                    // Rethrow for automation, silent skip otherwise.
                    if (this.platform.IsAutomated)
                    {
                        // reset expected by automation
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex).Throw();
                    }
                    else
                    {
                        valueVerified = false;
                    }
                }

                if (valueVerified)
                {
                    // A device correction is accepted interactively and refused with an
                    // ArgumentException under automation.
                    if (correctedValue != null)
                    {
                        if (this.platform.IsAutomated)
                        {
                            throw new ArgumentException();
                        }
                        else
                        {
                            newValueToSet = correctedValue;
                        }
                    }

                    // Stored under "TimeoutT7", the key the T7 getter reads.
                    this.platform.SetPropertyValueToDeviceProperties("TimeoutT7", newValueToSet);
                }

                // Raised even when the store was skipped after a failed verification.
                if (null != this.PropertyChanged)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("T7"));
                }
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when [property changed].
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
