/*
 * Exposes a GSI2Platform's transport-layer logging settings twice: as explicit
 * IPmCalibrationPlatformTransportLayerLogging members for COM automation, and as attributed public
 * properties for a property grid. Each explicit member re-dispatches itself through STAInvoker
 * when required and runs under an AutomationFlag. On writes it checks the AppDomain
 * "ConfigurationAllowed" gate, then calls the matching public property. The public properties read
 * and write device properties on the platform. Communication and Configuration share the one
 * string "TLLogLevel", while the directory and size live in "TlLogDir" and "TlLogMaxSize". Writing
 * setters start with the platform's disconnected-state check and raise PropertyChanged at the end.
 */
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

using torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib.XCP;

using torneTec.PlatformBase;
using torneTec.PlatformManagement.Automation;
using torneTec.PlatformManagement.Foundation.Utils;

using torneTec.Visualization;
using torneTec.Visualization.PropertyGrid;
using torneTec.PlatformObjects.Common.Resources;
using torneTec.PlatformObjects.UITypeEditors;
using torneTec.Common.Automation;



namespace torneTec.PlatformObjects.GSI2
{
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IPmCalibrationPlatformTransportLayerLogging))]
    [Guid("B3E279AA-4F2F-4E04-A653-2EFCB1FA812B")]
    public class GSI2TransportLayerLogging : IPmCalibrationPlatformTransportLayerLogging, INotifyPropertyChanged
    {
        /// <summary>
        /// Each explicit interface member asks this invoker whether a re-dispatch is needed, and if
        /// so hands it a delegate that calls the same member again.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();
        /// <summary>
        /// Every value this class shows is read from and written to this platform; the class keeps
        /// no copy of any setting.
        /// </summary>
        private GSI2Platform platform;

        /// <summary>
        /// The platform is not checked here. A null platform surfaces as an exception on first
        /// property access, except in ConnectionState, which swallows it.
        /// </summary>
        public GSI2TransportLayerLogging(GSI2Platform platform)
        {
            this.platform = platform;
        }

        #region IPmCalibrationPlatformTransportLayerLogging Members

        TransportLayerCommunicationLogging IPmCalibrationPlatformTransportLayerLogging.Communication
        {
            get
            {
                // The delegate calls this same interface getter, and the value that run returns
                // through the invoker is passed back unchanged.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<TransportLayerCommunicationLogging> method = delegate { return ((IPmCalibrationPlatformTransportLayerLogging)this).Communication; };
                    return m_STAInvoker.Call<TransportLayerCommunicationLogging>(method);
                }
                // Without braces the using covers only the return, so the flag object is disposed
                // right after Communication is read, even when the read throws.
                using (new AutomationFlag(true))
                    return Communication;
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<TransportLayerCommunicationLogging> method = delegate { ((IPmCalibrationPlatformTransportLayerLogging)this).Communication = value; };
                    m_STAInvoker.Call<TransportLayerCommunicationLogging>(method, value);
                    return;
                }
                using (new AutomationFlag(true))
                {
                    // The write is refused only when the AppDomain data is a two-element array
                    // whose first item is false and whose second item is a non-null string; that
                    // string becomes the InvalidOperationException message. For example, {false,
                    // "reason"} throws, while {false, null}, a missing entry or an array of
                    // another length lets the write proceed.
                    object[] result = AppDomain.CurrentDomain.GetData("torneTec.PlatformManagement.Automation.ConfigurationAllowed") as object[];
                    if (result != null)
                    {
                        if (result.Length == 2 && result[0] is bool)
                        {
                            if (!(bool)result[0])
                            {
                                string configurationInvalidReason = result[1] as string;
                                if (configurationInvalidReason != null)
                                {
                                    throw new System.InvalidOperationException(configurationInvalidReason);
                                }
                            }
                        }
                    }
                    // The public setter adds the disconnected check and the device write, and it
                    // may also cascade into Configuration.
                    Communication = value;
                }
            }
        }

        /// <summary>
        /// Uses the same dispatch, flag and ConfigurationAllowed gate as Communication, over the
        /// same TLLogLevel value.
        /// </summary>
        TransportLayerConfigurationLogging IPmCalibrationPlatformTransportLayerLogging.Configuration
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<TransportLayerConfigurationLogging> method = delegate { return ((IPmCalibrationPlatformTransportLayerLogging)this).Configuration; };
                    return m_STAInvoker.Call<TransportLayerConfigurationLogging>(method);
                }
                using (new AutomationFlag(true))
                    return Configuration;
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<TransportLayerConfigurationLogging> method = delegate { ((IPmCalibrationPlatformTransportLayerLogging)this).Configuration = value; };
                    m_STAInvoker.Call<TransportLayerConfigurationLogging>(method, value);
                    return;
                }
                using (new AutomationFlag(true))
                {
                    object[] result = AppDomain.CurrentDomain.GetData("torneTec.PlatformManagement.Automation.ConfigurationAllowed") as object[];
                    if (result != null)
                    {
                        if (result.Length == 2 && result[0] is bool)
                        {
                            if (!(bool)result[0])
                            {
                                string configurationInvalidReason = result[1] as string;
                                if (configurationInvalidReason != null)
                                {
                                    throw new System.InvalidOperationException(configurationInvalidReason);
                                }
                            }
                        }
                    }
                    // The public setter may cascade into Communication when logging is
                    // deactivated.
                    Configuration = value;
                }
            }
        }

        /// <summary>
        /// Uses the same dispatch and gate; the public setter then normalises default paths and
        /// lets the device verify the directory.
        /// </summary>
        string IPmCalibrationPlatformTransportLayerLogging.LogFilesDirectoryName
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<String> method = delegate { return ((IPmCalibrationPlatformTransportLayerLogging)this).LogFilesDirectoryName; };
                    return m_STAInvoker.Call<string>(method);
                }
                using (new AutomationFlag(true))
                    return LogFilesDirectoryName;
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<string> method = delegate { ((IPmCalibrationPlatformTransportLayerLogging)this).LogFilesDirectoryName = value; };
                    m_STAInvoker.Call<string>(method, value);
                    return;
                }
                using (new AutomationFlag(true))
                {
                    object[] result = AppDomain.CurrentDomain.GetData("torneTec.PlatformManagement.Automation.ConfigurationAllowed") as object[];
                    if (result != null)
                    {
                        if (result.Length == 2 && result[0] is bool)
                        {
                            if (!(bool)result[0])
                            {
                                string configurationInvalidReason = result[1] as string;
                                if (configurationInvalidReason != null)
                                {
                                    throw new System.InvalidOperationException(configurationInvalidReason);
                                }
                            }
                        }
                    }
                    LogFilesDirectoryName = value;
                }
            }
        }

        /// <summary>
        /// This value is in bytes; the property grid shows it in megabytes through
        /// MaxFileSizeForGrid.
        /// </summary>
        int IPmCalibrationPlatformTransportLayerLogging.MaximumFileSize
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<int> method = delegate { return ((IPmCalibrationPlatformTransportLayerLogging)this).MaximumFileSize; };
                    return m_STAInvoker.Call<int>(method);
                }
                using (new AutomationFlag(true))
                    return MaximumFileSize;
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<int> method = delegate { ((IPmCalibrationPlatformTransportLayerLogging)this).MaximumFileSize = value; };
                    m_STAInvoker.Call<int>(method, value);
                    return;
                }
                using (new AutomationFlag(true))
                {
                    object[] result = AppDomain.CurrentDomain.GetData("torneTec.PlatformManagement.Automation.ConfigurationAllowed") as object[];
                    if (result != null)
                    {
                        if (result.Length == 2 && result[0] is bool)
                        {
                            if (!(bool)result[0])
                            {
                                string configurationInvalidReason = result[1] as string;
                                if (configurationInvalidReason != null)
                                {
                                    throw new System.InvalidOperationException(configurationInvalidReason);
                                }
                            }
                        }
                    }
                    MaximumFileSize = value;
                }
            }
        }
        #endregion

        #region IPmCalibrationPlatformTransportLayerLoggingEx member
        /// <summary>
        /// The propertyName argument is ignored: both the directory and MaxFileSizeForGrid are
        /// always raised. Always returns 0.
        /// </summary>
        public int OnSingleDevicePropertyChanged(string propertyName)
        {
            // Listeners of Communication and Configuration are not notified here, even though
            // those values come from the device too.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(LogFilesDirectoryName)));
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(MaxFileSizeForGrid)));
            }
            return 0;
        }
        #endregion

        #region Utility stuff
        /// <summary>
        /// Turns a false result from a device property call into an ArgumentException with no
        /// message.
        /// </summary>
        private void EvalBool(bool ok)
        {
            if (!ok)
            {
                throw new System.ArgumentException();
            }
        }

        /// <summary>
        /// Levels are nested: LEVEL_0 logs nothing, LEVEL_1 only configuration and LEVEL_2 both, so
        /// communication logging is on only at LEVEL_2. A null or unknown string reaches the
        /// default case and throws.
        /// </summary>
        private TransportLayerCommunicationLogging TranslateComms(string logLevelString)
        {
            TransportLayerCommunicationLogging result;
            switch(logLevelString)
            {
                case "LEVEL_0":
                    result = TransportLayerCommunicationLogging.Deactivated;
                    break;
                case "LEVEL_1":
                    result = TransportLayerCommunicationLogging.Deactivated;
                    break;
                case "LEVEL_2":
                    result = TransportLayerCommunicationLogging.Activated;
                    break;
                default:
                    throw new System.ArgumentException("Invalid transport layer communication logging level: " + logLevelString);                    
            }
            return result;
        }

        /// <summary>
        /// Turning communication off must keep configuration logging, so this reads the current
        /// Configuration from the device. For example, with the device at LEVEL_2, Deactivated
        /// encodes as LEVEL_1, and with the device at LEVEL_0 it encodes as LEVEL_0.
        /// </summary>
        private string TranslateComms(TransportLayerCommunicationLogging commsLog)
        {
            string result;
            switch(commsLog)
            {
                case TransportLayerCommunicationLogging.Deactivated:
                    if(TransportLayerConfigurationLogging.Activated == this.Configuration)
                    {
                        result = "LEVEL_1";
                    }
                    else
                    {
                        result = "LEVEL_0";
                    }
                    break;
                case TransportLayerCommunicationLogging.Activated:
                    result = "LEVEL_2";
                    break;
                default:
                    throw new System.ArgumentException("Invalid transport layer communication logging level: " + commsLog.ToString());
            }
            return result;
        }

        /// <summary>
        /// Configuration logging is on at both LEVEL_1 and LEVEL_2 because LEVEL_2 includes it.
        /// </summary>
        private TransportLayerConfigurationLogging TranslateCfg(string logLevelString)
        {
            TransportLayerConfigurationLogging result;
            switch (logLevelString)
            {
                case "LEVEL_0":
                    result = TransportLayerConfigurationLogging.Deactivated;
                    break;
                case "LEVEL_1":
                    result = TransportLayerConfigurationLogging.Activated;
                    break;
                case "LEVEL_2":
                    result = TransportLayerConfigurationLogging.Activated;
                    break;
                default:
                    throw new System.ArgumentException("Invalid transport layer communication logging level: " + logLevelString);
            }
            return result;
        }

        /// <summary>
        /// Activated reads the current Communication so that an active communication log survives:
        /// LEVEL_2 stays LEVEL_2, otherwise LEVEL_1. Deactivated always writes LEVEL_0, which also
        /// switches communication logging off at the device.
        /// </summary>
        private string TranslateCfg(TransportLayerConfigurationLogging cfgLog)
        {
            string result;
            switch(cfgLog)
            {
                case TransportLayerConfigurationLogging.Deactivated:
                    result = "LEVEL_0";
                    break;
                case TransportLayerConfigurationLogging.Activated:
                    if (TransportLayerCommunicationLogging.Activated == this.Communication)
                    {
                        result = "LEVEL_2";
                    }
                    else
                    {
                        result = "LEVEL_1";
                    }
                    break;
                default:
                    throw new System.ArgumentException("Invalid transport layer communication logging level: " + cfgLog.ToString());
            }
            return result;
        }
        #endregion

        #region public members
        #region public members - helpers
        [Browsable(false)]
        public ConnectionState ConnectionState
        {
            get
            {
                // Disconnected is the fallback whenever the platform cannot report a state.
                ConnectionState result = ConnectionState.Disconnected;
                try
                {
                    // Any exception, including one from a null platform, leaves the result at
                    // Disconnected.
                    result = this.platform.ConnectionState;
                }
                catch (Exception)
                {
                    // Do nothing but suppress the exception
                }
                return result;
            }
        }
        #endregion public members - helpers

        #region public members - IPmCalibrationPlatformTransportLayerLogging
        [SortOrder(-2)]
        [LocalizableDisplayName("XCP_PLATFORM_PROTLOG_COMM_DISPLAYNAME", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
        [LocalizableDescription("XCP_PLATFORM_PROTLOG_COMM_DESCRIPTION", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
        [DependencyInvokeBinding("ConnectionState", ConnectionState.Disconnected)]
        [HelpID(50446340)]
        public TransportLayerCommunicationLogging Communication
        {
            get
            {
                object result = null;
                // A false read throws COMException. The value is cast to string, so a non-string
                // device value throws InvalidCastException, and an unknown level throws
                // ArgumentException in TranslateComms.
                if (false == this.platform.GetDevicePropertyValue("TLLogLevel", out result))
                    throw new System.Runtime.InteropServices.COMException(CommonResources.IDS_EXCEPT_PROP_READ_ERROR);
                return this.TranslateComms((string)result);
            }
            set
            {
                // The state check comes first because TranslateComms itself reads the device
                // through Configuration.
                this.platform.CheckDeviceStateDisconnected();
                string logLevelString = this.TranslateComms(value);
                if (false == this.platform.SetDevicePropertyValue("TLLogLevel", logLevelString))
                    throw new System.Runtime.InteropServices.COMException(CommonResources.IDS_EXCEPT_PROP_WRITE_ERROR);
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(Communication)));
                }
                // Activating communication then sets Configuration to Activated. TranslateCfg sees
                // Communication already Activated and rewrites LEVEL_2 unchanged, but this also
                // raises the Configuration change. The recursion stops there, because
                // Configuration cascades only on Deactivated.
                if (TransportLayerCommunicationLogging.Activated == value)
                {
                    Configuration = TransportLayerConfigurationLogging.Activated;
                }
            }
        }

        [SortOrder(-1)]
        [LocalizableDisplayName("XCP_PLATFORM_PROTLOG_CONF_DISPLAYNAME", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
        [LocalizableDescription("XCP_PLATFORM_PROTLOG_CONF_DESCRIPTION", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
        [DependencyInvokeBinding("ConnectionState", ConnectionState.Disconnected)]
        [HelpID(50446341)]
        public TransportLayerConfigurationLogging Configuration
        {
            get
            {
                object result = null;
                // Reads the same TLLogLevel as Communication, so both properties always reflect
                // one device value.
                if (false == this.platform.GetDevicePropertyValue("TLLogLevel", out result))
                    throw new System.Runtime.InteropServices.COMException(CommonResources.IDS_EXCEPT_PROP_READ_ERROR);
                return this.TranslateCfg((string)result);
            }
            set
            {
                this.platform.CheckDeviceStateDisconnected();
                string logLevelString = this.TranslateCfg(value);
                if (false == this.platform.SetDevicePropertyValue("TLLogLevel", logLevelString))
                    throw new System.Runtime.InteropServices.COMException(CommonResources.IDS_EXCEPT_PROP_WRITE_ERROR);
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(Configuration)));
                }
                // After LEVEL_0 is written, setting Communication to Deactivated reads
                // Configuration as Deactivated and writes LEVEL_0 again. Its main effect is the
                // Communication change event, and it does not recurse because Communication
                // cascades only on Activated.
                if(TransportLayerConfigurationLogging.Deactivated == value)
                {
                    Communication = TransportLayerCommunicationLogging.Deactivated;
                }
            }
        }

        [SortOrder(-4)]
        [LocalizableDisplayName("XCP_PLATFORM_PROTLOG_DIR_DISPLAYNAME", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
        [LocalizableDescription("XCP_PLATFORM_PROTLOG_DIR_DESCRIPTION", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
        [DependencyInvokeBinding("ConnectionState", ConnectionState.Disconnected)]
        [Editor(typeof(LogFilesDirectoryDialogUIEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [HelpID(50446342)]
        public string LogFilesDirectoryName
        {
            get
            {
                object result;
                bool gotValue = this.platform.GetDevicePropertyValue("TlLogDir", out result);
                // A failed read becomes ArgumentException. The value is then cast to string, so a
                // non-string device value throws InvalidCastException.
                this.EvalBool(gotValue);
                return (string)result;
            }
            set
            {
                this.platform.CheckDeviceStateDisconnected();
                // The path counts as default when it contains DefaultPath, ignoring case, when it
                // is empty or whitespace, or when it equals DefaultPathVariable, ignoring case. A
                // null value throws NullReferenceException here.
                bool isDefault = value.ToLowerInvariant().Contains(LogFilePathConverter.DefaultPath.ToLowerInvariant()) || value.Trim().Equals(string.Empty) || value.ToLowerInvariant().Equals(LogFilePathConverter.DefaultPathVariable.ToLowerInvariant());
                // Every default form is stored as DefaultPath itself, so variants like the
                // variable name or an empty string are never written.
                object modifiedValue = isDefault ? LogFilePathConverter.DefaultPath : value;
                object correctedInvalidValue = null;

                bool setValue = true;
                // The device may reject the value by throwing, or accept it while returning a
                // replacement through correctedInvalidValue.
                try
                {
                    (this.platform.Device as IXcpPlatformBase).VerifyPropertyValue(0x0100000C, modifiedValue, ref correctedInvalidValue);
                }
                catch (Exception verifyException)
                {
                    // Automated callers get the device's exception rethrown with its original
                    // stack. Interactive callers get no write at all, and the old directory stays
                    // in place.
                    if (this.platform.IsAutomated)
                    {
                        ExceptionDispatchInfo.Capture(verifyException).Throw();
                    }
                    else
                    {
                        setValue = false;
                    }
                }
                if (setValue)
                {
                    // A corrected value means the input was not usable as given: automation gets
                    // an ArgumentException, while the interactive grid silently writes the
                    // device's corrected value instead.
                    if (null != correctedInvalidValue)
                    {
                        if (this.platform.IsAutomated)
                        {
                            throw new ArgumentException();
                        }
                        else
                        {
                            modifiedValue = correctedInvalidValue;
                        }
                    }
                    // The default flag is written only with the directory that it belongs to.
                    this.EvalBool(this.platform.SetDevicePropertyValue("UseTlLogDirDefault", isDefault ? 0x1 : 0x0));
                    // Each of the two device writes throws ArgumentException through EvalBool on
                    // failure, so a failure after the flag write leaves the flag changed but the
                    // directory not.
                    setValue = platform.SetDevicePropertyValue("TlLogDir", modifiedValue);
                    this.EvalBool(setValue);
                }
                // Raised even when the write was skipped, so a bound grid re-reads whatever the
                // device now holds.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(LogFilesDirectoryName)));
                }
            }
        }

        [SortOrder(-8)]
        [LocalizableDisplayName("XCP_PLATFORM_PROTLOG_MAXSIZ_DISPLAYNAME", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
        [LocalizableDescription("XCP_PLATFORM_PROTLOG_MAXSIZ_DESCRIPTION", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
        [DependencyInvokeBinding("ConnectionState", ConnectionState.Disconnected)]
        [Unit("MB")]
        [HelpID(50446343)]
        public int MaxFileSizeForGrid
        {
            get
            {
                // Integer division truncates: 5,767,168 bytes (5.5 MB) shows as 5.
                return this.MaximumFileSize / 1024 / 1024;
            }
            set
            {
                // This multiplies in int, so values above 2047 MB overflow, which throws rather
                // than writing a wrapped size.
                this.MaximumFileSize = checked(value * 1024 * 1024);
                // The MaximumFileSize setter has already raised this same name, so listeners get
                // it twice.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(MaxFileSizeForGrid)));
                }
            }
        }

        [Browsable(false)]
        public int MaximumFileSize
        {
            get
            {
                object result;
                bool gotValue = this.platform.GetDevicePropertyValue("TlLogMaxSize", out result);
                this.EvalBool(gotValue);
                // A failed read becomes ArgumentException, and a device value that is not a boxed
                // int throws InvalidCastException on unboxing.
                return (int)result;
            }
            set
            {
                this.platform.CheckDeviceStateDisconnected();
                object modifiedValue = value;
                object correctedInvalidValue = null;
                bool setValue = true;
                // Uses the same verify-then-write policy as LogFilesDirectoryName: automation sees
                // device rejections and corrections as exceptions, while interactive use skips the
                // write or writes the corrected size.
                try
                {
                    (this.platform.Device as IXcpPlatformBase).VerifyPropertyValue(0x0100000A, modifiedValue, ref correctedInvalidValue);
                }
                catch (Exception verifyException)
                {
                    if (this.platform.IsAutomated)
                    {
                        ExceptionDispatchInfo.Capture(verifyException).Throw();
                    }
                    else
                    {
                        setValue = false;
                    }
                }
                if (setValue)
                {
                    if (null != correctedInvalidValue)
                    {
                        if (this.platform.IsAutomated)
                        {
                            throw new ArgumentException();
                        }
                        else
                        {
                            modifiedValue = correctedInvalidValue;
                        }
                    }
                    // Writes the verified or corrected size; a failed write throws
                    // ArgumentException through EvalBool.
                    setValue = platform.SetDevicePropertyValue("TlLogMaxSize", modifiedValue);
                    EvalBool(setValue);
                }
                // Raises the grid's MB property name, not MaximumFileSize, because only the MB
                // view is browsable.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(MaxFileSizeForGrid)));
                }
            }
        }
        #endregion public members - IPmCalibrationPlatformTransportLayerLogging
        #endregion public members

        #region INotifiyPropertyChanged implementation
        /// <summary>
        /// Each raise site checks for null first, so having no subscribers is allowed. It is raised
        /// by the public setters and by OnSingleDevicePropertyChanged.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion INotifiyPropertyChanged implementation
    }
}
