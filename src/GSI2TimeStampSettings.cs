/*
 * Exposes an XCP device's time-stamp settings (resolution, size, ticks and on/off) both to COM
 * automation and to a property grid, and keeps no values of its own. Every value is read from and
 * written to the owning GSI2Platform's device properties. The explicit interface members are the
 * automation entry points: they marshal onto the STA thread, set an automation flag, honour an
 * AppDomain "ConfigurationAllowed" gate and then delegate to the public properties. The public
 * properties translate between the device-side TimeStampResolution/TimeStampSize enums and the
 * XCP-facing enums, require a disconnected device before writing, and raise PropertyChanged.
 * Size's xtssNone value is not stored as a size; it switches time stamps off through
 * UseTimeStamps.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using torneTec.Common;
using torneTec.Common.Automation;
using torneTec.Common.InterfaceDefinitions;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib.XCP;
using torneTec.Common.InterfaceDefinitions.InternalDeviceEnumsLib;
using torneTec.PlatformManagement.Automation;
using torneTec.Visualization;
using torneTec.Visualization.PropertyGrid;

namespace torneTec.PlatformObjects.GSI2
{
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IPmXCPTimeStampSettings))]
    [Guid("1CBE7E38-E078-42AD-9F43-8A487F127C08")]
    public class GSI2TimeStampSettings : IPmXCPTimeStampSettings, INotifyPropertyChanged, IRestrictEnumeration
    {
        /// <summary>
        /// The platform is the only store for these settings, and every getter reads it again on
        /// each call. It is never checked for null. A null platform would first fail inside a
        /// getter or setter, except in ConnectionState, which swallows the error.
        /// </summary>
        private GSI2Platform platform;

        /// <summary>
        /// Each explicit interface accessor asks this invoker whether the call must be marshalled.
        /// If so, it hands the invoker a lambda that calls the same accessor again, and that
        /// repeated call is expected to take the direct path.
        /// </summary>
        private readonly STAInvoker m_STAInvoker = new STAInvoker();

        public GSI2TimeStampSettings(GSI2Platform basePlatform)
        {
            platform = basePlatform;
        }

        [Browsable(false)]
        public ConnectionState ConnectionState
        {
            get
            {
                // Starts as Disconnected, and any exception from the platform (including a null
                // platform) is swallowed. The getter therefore never throws and reports
                // Disconnected on failure. The DependencyInvokeBinding attributes below refer to
                // this property by name.
                var result = ConnectionState.Disconnected;
                try
                {
                    result = platform.ConnectionState;
                }
                catch (Exception)
                {
                    // Do nothing
                }

                return result;
            }
        }

        /// <summary>
        /// Handles a change notice for a platform property name and always returns 0. Only the
        /// exact, case-sensitive name "XcpTSSize" raises a change, and it raises it for
        /// UseTimeStamps, because Size and UseTimeStamps are linked through xtssNone. With no
        /// subscribers, the name is never examined, so a null name passes silently. With
        /// subscribers, a null name throws NullReferenceException.
        /// </summary>
        internal int UpdateProperty(string propertyName)
        {
            if (PropertyChanged != null && propertyName.Equals("XcpTSSize"))
            {
                PropertyChanged(this, new PropertyChangedEventArgs("UseTimeStamps"));
            }

            return 0;
        }

        /// <summary>
        /// Automation entry for Resolution. It marshals if needed and otherwise reads or writes the
        /// public Resolution inside an automation-flag scope.
        /// </summary>
        XCPTimeStampResolution IPmXCPTimeStampSettings.Resolution
        {
            get
            {
                // When marshalling is required, the lambda casts to the interface so that it
                // re-enters this same explicit accessor on the invoker's thread, not the public
                // property, and so it still gets the automation flag.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<XCPTimeStampResolution> getProperty
                        = () => ((IPmXCPTimeStampSettings)this).Resolution;
                    return m_STAInvoker.Call(getProperty);
                }
                // The using block disposes the flag when the property access ends, also when it
                // throws.
                using (new AutomationFlag(true))
                {
                    return Resolution;
                }
            }

            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<XCPTimeStampResolution> setProperty
                        = newValue => ((IPmXCPTimeStampSettings)this).Resolution = newValue;
                    m_STAInvoker.Call(setProperty, value);
                    return;
                }
                using (new AutomationFlag(true))
                {
                    // The gate is an optional AppDomain slot holding a two-element object array
                    // {bool allowed, string reason}. A write is refused only when the slot exists,
                    // has exactly two items, the first is false and the second is a string; the
                    // string then becomes the exception message. For example, {false, "busy"}
                    // throws "busy", while {false, null}, a missing slot or a wrong length lets
                    // the write through.
                    object[] configurationState = AppDomain.CurrentDomain.GetData(
                        "torneTec.PlatformManagement.Automation.ConfigurationAllowed") as object[];
                    if (configurationState != null && configurationState.Length == 2
                        && configurationState[0] is bool allowed && !allowed
                        && configurationState[1] is string reason)
                    {
                        throw new InvalidOperationException(reason);
                    }
                    // The public setter adds its own disconnected-state check, translation and
                    // change notification.
                    Resolution = value;
                }
            }
        }

        /// <summary>
        /// Automation entry for Size. It works the same way as Resolution: it marshals, sets the
        /// automation flag, checks the configuration gate and then uses the public Size.
        /// </summary>
        XCPTimeStampSize IPmXCPTimeStampSettings.Size
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<XCPTimeStampSize> getProperty
                        = () => ((IPmXCPTimeStampSettings)this).Size;
                    return m_STAInvoker.Call(getProperty);
                }
                using (new AutomationFlag(true))
                {
                    return Size;
                }
            }

            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<XCPTimeStampSize> setProperty
                        = newValue => ((IPmXCPTimeStampSettings)this).Size = newValue;
                    m_STAInvoker.Call(setProperty, value);
                    return;
                }
                using (new AutomationFlag(true))
                {
                    // Same configuration gate as in the Resolution setter. The exception is thrown
                    // before any platform call.
                    object[] configurationState = AppDomain.CurrentDomain.GetData(
                        "torneTec.PlatformManagement.Automation.ConfigurationAllowed") as object[];
                    if (configurationState != null && configurationState.Length == 2
                        && configurationState[0] is bool allowed && !allowed
                        && configurationState[1] is string reason)
                    {
                        throw new InvalidOperationException(reason);
                    }
                    Size = value;
                }
            }
        }

        /// <summary>
        /// Automation entry for Ticks. In an automated context, the public Ticks setter turns a
        /// failed or corrected verification into an exception.
        /// </summary>
        int IPmXCPTimeStampSettings.Ticks
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<int> getProperty = () => ((IPmXCPTimeStampSettings)this).Ticks;
                    return m_STAInvoker.Call(getProperty);
                }
                using (new AutomationFlag(true))
                {
                    return Ticks;
                }
            }

            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<int> setProperty
                        = newValue => ((IPmXCPTimeStampSettings)this).Ticks = newValue;
                    m_STAInvoker.Call(setProperty, value);
                    return;
                }
                using (new AutomationFlag(true))
                {
                    // Same configuration gate as in the Resolution setter.
                    object[] configurationState = AppDomain.CurrentDomain.GetData(
                        "torneTec.PlatformManagement.Automation.ConfigurationAllowed") as object[];
                    if (configurationState != null && configurationState.Length == 2
                        && configurationState[0] is bool allowed && !allowed
                        && configurationState[1] is string reason)
                    {
                        throw new InvalidOperationException(reason);
                    }
                    Ticks = value;
                }
            }
        }

        /// <summary>
        /// Automation entry for UseTimeStamps. It marshals, sets the automation flag and applies
        /// the gate like the other three.
        /// </summary>
        bool IPmXCPTimeStampSettings.UseTimeStamps
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> getProperty = () => ((IPmXCPTimeStampSettings)this).UseTimeStamps;
                    return m_STAInvoker.Call(getProperty);
                }
                using (new AutomationFlag(true))
                {
                    return UseTimeStamps;
                }
            }

            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<bool> setProperty
                        = newValue => ((IPmXCPTimeStampSettings)this).UseTimeStamps = newValue;
                    m_STAInvoker.Call(setProperty, value);
                    return;
                }
                using (new AutomationFlag(true))
                {
                    // Same configuration gate as in the Resolution setter.
                    object[] configurationState = AppDomain.CurrentDomain.GetData(
                        "torneTec.PlatformManagement.Automation.ConfigurationAllowed") as object[];
                    if (configurationState != null && configurationState.Length == 2
                        && configurationState[0] is bool allowed && !allowed
                        && configurationState[1] is string reason)
                    {
                        throw new InvalidOperationException(reason);
                    }
                    UseTimeStamps = value;
                }
            }
        }

        /// <summary>
        /// Maps the device-side resolution onto the XCP enum one to one across thirteen values; for
        /// example, tsrMicroSecond10 becomes xrtsrTens_Of_Microseconds. The milliseconds
        /// initializer is never what gets returned for an unlisted value, because the default
        /// branch throws.
        /// </summary>
        private XCPTimeStampResolution Translate(TimeStampResolution tsr)
        {
            XCPTimeStampResolution xcpTsr = XCPTimeStampResolution.xrtsrMilliseconds;
            switch (tsr)
            {
                case TimeStampResolution.tsrFemtoSeconds:
                    {
                        xcpTsr = XCPTimeStampResolution.xrtsrFemtoSeconds;
                        break;
                    }
                case TimeStampResolution.tsrPicoSeconds:
                    {
                        xcpTsr = XCPTimeStampResolution.xrtsrPicoSeconds;
                        break;
                    }
                case TimeStampResolution.tsrNanoSeconds:
                    {
                        xcpTsr = XCPTimeStampResolution.xrtsrNanoSeconds;
                        break;
                    }
                case TimeStampResolution.tsrTimerTicks:
                    {
                        xcpTsr = XCPTimeStampResolution.xrtsrTicks;
                        break;
                    }
                case TimeStampResolution.tsrSecond:
                    {
                        xcpTsr = XCPTimeStampResolution.xrtsrSeconds;
                        break;
                    }
                case TimeStampResolution.tsrMiliSecond:
                    {
                        xcpTsr = XCPTimeStampResolution.xrtsrMilliseconds;
                        break;
                    }
                case TimeStampResolution.tsrMicroSecond:
                    {
                        xcpTsr = XCPTimeStampResolution.xrtsrMicroseconds;
                        break;
                    }
                    case TimeStampResolution.tsrMicroSecond10:
                    {
                        xcpTsr = XCPTimeStampResolution.xrtsrTens_Of_Microseconds;
                        break;
                    }
                    case TimeStampResolution.tsrMicroSecond100:
                    {
                        xcpTsr = XCPTimeStampResolution.xrtsrHundreds_Of_Microseconds;
                        break;
                    }
                case TimeStampResolution.tsrNanoSeconds10:
                    {
                        xcpTsr = XCPTimeStampResolution.xrtsrTens_Of_Nanoseconds;
                        break;
                    }
                case TimeStampResolution.tsrNanoSeconds100:
                    {
                        xcpTsr = XCPTimeStampResolution.xrtsrHundreds_Of_Nanoseconds;
                        break;
                    }
                case TimeStampResolution.tsrPicoSeconds10:
                    {
                        xcpTsr = XCPTimeStampResolution.xrtsrTens_Of_Picoseconds;
                        break;
                    }
                case TimeStampResolution.tsrPicoSeconds100:
                    {
                        xcpTsr = XCPTimeStampResolution.xrtsrHundreds_Of_Picoseconds;
                        break;
                    }
                default:
                    {
                        // A value with no case here throws an ArgumentException without a message,
                        // and the Resolution getter passes it straight on.
                        throw new ArgumentException();
                    }
            }

            return xcpTsr;
        }

        /// <summary>
        /// Inverse of the mapping above, used by the Resolution setter before storing. Each listed
        /// XCP value returns to the same device value it came from.
        /// </summary>
        private TimeStampResolution Translate(XCPTimeStampResolution xcpTsr)
        {
            TimeStampResolution tsr = TimeStampResolution.tsrMiliSecond;
            switch (xcpTsr)
            {
                case XCPTimeStampResolution.xrtsrFemtoSeconds:
                    {
                        tsr = TimeStampResolution.tsrFemtoSeconds;
                        break;
                    }

                case XCPTimeStampResolution.xrtsrPicoSeconds:
                    {
                        tsr = TimeStampResolution.tsrPicoSeconds;
                        break;
                    }

                case XCPTimeStampResolution.xrtsrNanoSeconds:
                    {
                        tsr = TimeStampResolution.tsrNanoSeconds;
                        break;
                    }

                case XCPTimeStampResolution.xrtsrTicks:
                    {
                        tsr = TimeStampResolution.tsrTimerTicks;
                        break;
                    }

                case XCPTimeStampResolution.xrtsrSeconds:
                    {
                        tsr = TimeStampResolution.tsrSecond;
                        break;
                    }

                case XCPTimeStampResolution.xrtsrMilliseconds:
                    {
                        tsr = TimeStampResolution.tsrMiliSecond;
                        break;
                    }

                case XCPTimeStampResolution.xrtsrMicroseconds:
                    {
                        tsr = TimeStampResolution.tsrMicroSecond;
                        break;
                    }

                    case XCPTimeStampResolution.xrtsrTens_Of_Microseconds:
                    {
                        tsr = TimeStampResolution.tsrMicroSecond10;
                        break;
                    }
                    case XCPTimeStampResolution.xrtsrHundreds_Of_Microseconds:
                    {
                        tsr = TimeStampResolution.tsrMicroSecond100;
                        break;
                    }

                case XCPTimeStampResolution.xrtsrTens_Of_Nanoseconds:
                    {
                        tsr = TimeStampResolution.tsrNanoSeconds10;
                        break;
                    }

                case XCPTimeStampResolution.xrtsrHundreds_Of_Nanoseconds:
                    {
                        tsr = TimeStampResolution.tsrNanoSeconds100;
                        break;
                    }

                case XCPTimeStampResolution.xrtsrTens_Of_Picoseconds:
                    {
                        tsr = TimeStampResolution.tsrPicoSeconds10;
                        break;
                    }

                case XCPTimeStampResolution.xrtsrHundreds_Of_Picoseconds:
                    {
                        tsr = TimeStampResolution.tsrPicoSeconds100;
                        break;
                    }

                default:
                    {
                        throw new ArgumentException();
                    }
            }

            return tsr;
        }

        /// <summary>
        /// Only sizes 1, 2 and 4 are mapped. tsNone has no case and would throw, so the Size getter
        /// replaces tsNone before it calls this.
        /// </summary>
        private XCPTimeStampSize Translate(TimeStampSize tssiz)
        {
            XCPTimeStampSize xcpTsSiz;
            switch (tssiz)
            {
                case TimeStampSize.tsSize1:
                    {
                        xcpTsSiz = XCPTimeStampSize.xtssSize1;
                        break;
                    }
                case TimeStampSize.tsSize2:
                    {
                        xcpTsSiz = XCPTimeStampSize.xtssSize2;
                        break;
                    }
                case TimeStampSize.tsSize4:
                    {
                        xcpTsSiz = XCPTimeStampSize.xtssSize4;
                        break;
                    }
                default:
                    {
                        throw new ArgumentException();
                    }
            }

            return xcpTsSiz;
        }

        /// <summary>
        /// Inverse size mapping. xtssNone would throw here, so the Size setter handles xtssNone
        /// before it reaches this call.
        /// </summary>
        private TimeStampSize Translate(XCPTimeStampSize xcpTsSiz)
        {
            TimeStampSize tssiz;
            switch (xcpTsSiz)
            {
                case XCPTimeStampSize.xtssSize1:
                    {
                        tssiz = TimeStampSize.tsSize1;
                        break;
                    }
                case XCPTimeStampSize.xtssSize2:
                    {
                        tssiz = TimeStampSize.tsSize2;
                        break;
                    }
                case XCPTimeStampSize.xtssSize4:
                    {
                        tssiz = TimeStampSize.tsSize4;
                        break;
                    }
                default:
                    {
                        throw new ArgumentException();
                    }
            }

            return tssiz;
        }

        #region IRestrictEnumeration Members

        /// <summary>
        /// Answers whether an enum value may be offered for a property; the Size property carries
        /// the RestrictedEnumUITypeEditor attribute. Only "Size" is handled, and any other property
        /// name throws an ArgumentException with the shared internal-value message.
        /// </summary>
        public bool IsValidEnumValue(string interfaceProperty, Type enumType, object value)
        {
            OnlineCalibrationBehavior ocb = (OnlineCalibrationBehavior)value;
            if (interfaceProperty == "Size")
            {
                return IsSelectableCmd("XcpTSSize", value);
            }
            else
            {
                throw new ArgumentException(
                    torneTec.PlatformObjects.Common.Resources.CommonResources.
                    IDS_EXCEPT_PROP_INVALID_INTERNAL_VALUE);
            }
        }

        /// <summary>
        /// Every XCP size except xtssNone is selectable. The grid thus offers only real sizes, and
        /// turning time stamps off is left to UseTimeStamps. The command must be a boxed
        /// XCPTimeStampSize or an InvalidCastException follows.
        /// </summary>
        private bool IsSelectableCmd(string platformPropertyName, object command)
        {
            return (XCPTimeStampSize)command != XCPTimeStampSize.xtssNone;
        }

        #endregion

        #region IPmXCPTimeStampSettings Members

        /// <summary>
        /// Sorted before Size and after Ticks in the grid. The DependencyBinding GUID matches the
        /// DependencyMaster on UseTimeStamps, which ties this property to that switch.
        /// </summary>
        [SortOrder(-3)]
        [LocalizableDisplayName("XCP_PLATFORM_XCPTSRES_DISPLAYNAME",
            "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
        [LocalizableDescription("XCP_PLATFORM_XCPTSRES_DESCRIPTION",
            "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
        [DependencyInvokeBinding("ConnectionState", ConnectionState.Disconnected)]
        [DependencyBinding("7B3FDC83-F33F-4ee1-8F8E-4B873C745354", true)]
        [HelpIDAttribute(50446345)]
        public XCPTimeStampResolution Resolution
        {
            get
            {
                // Reads the raw device value on every call and converts it. An unmapped stored
                // value surfaces as the ArgumentException from Translate.
                TimeStampResolution tsr = (TimeStampResolution)platform.GetPropertyValueFromDeviceProperty("XcpTSResolution");
                return Translate(tsr);
            }

            set
            {
                // Runs before the translation and the write, so nothing is stored or announced
                // unless this check passes.
                platform.CheckDeviceStateDisconnected();
                TimeStampResolution tsr = Translate(value);
                // The change is announced only after the device property has been written, so
                // handlers that read Resolution see the new value.
                platform.SetPropertyValueToDeviceProperties("XcpTSResolution", tsr);
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Resolution"));
                }
            }
        }

        [SortOrder(-2)]
        [LocalizableDisplayName("XCP_PLATFORM_XCPTSSIZE_DISPLAYNAME",
            "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
        [LocalizableDescription("XCP_PLATFORM_XCPTSSIZE_DESCRIPTION",
            "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
        [DependencyInvokeBinding("ConnectionState", ConnectionState.Disconnected)]
        [DependencyBinding("7B3FDC83-F33F-4ee1-8F8E-4B873C745354", true)]
        [Editor(typeof(RestrictedEnumUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [HelpIDAttribute(50446346)]
        public XCPTimeStampSize Size
        {
            get
            {
                // The device can hold tsNone, which has no XCP size. A read repairs it by writing
                // tsSize1 back, so this getter can change device state. For example, a stored
                // tsNone becomes tsSize1 and the getter returns xtssSize1.
                var tsSize = (TimeStampSize)platform.GetPropertyValueFromDeviceProperty("XcpTSSize");
                // Handle the special case "xtssNone".
                if (tsSize == TimeStampSize.tsNone)
                {
                    tsSize = TimeStampSize.tsSize1;
                    // This write uses SetDevicePropertyValue, which reports success as a bool,
                    // unlike the setter's write call. A false result is turned into a COMException
                    // with the read-error message.
                    var result = platform.SetDevicePropertyValue("XcpTSSize", tsSize);

                    if (!result)
                    {
                        throw new System.Runtime.InteropServices.COMException(
                            torneTec.PlatformObjects.Common.Resources.CommonResources.
                            IDS_EXCEPT_PROP_READ_ERROR);
                    }
                }

                return Translate(tsSize);
            }

            set
            {
                // Checked before the xtssNone branch too, so a connected device cannot have time
                // stamps switched off through Size.
                platform.CheckDeviceStateDisconnected();

                // Handle the special case "xtssNone".
                if (value == XCPTimeStampSize.xtssNone)
                {
                    // Sets the public UseTimeStamps, which checks the state again, stores 0 and
                    // raises a change for UseTimeStamps. The stored size and the Size notification
                    // are left untouched.
                    UseTimeStamps = false;
                    return;
                }

                // Any other value is translated and stored, and then Size is announced.
                TimeStampSize tsSize = Translate(value);
                platform.SetPropertyValueToDeviceProperties("XcpTSSize", tsSize);
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Size"));
                }
            }
        }

        [SortOrder(-4)]
        [LocalizableDisplayName("XCP_PLATFORM_XCPTSTICKS_DISPLAYNAME",
            "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
        [LocalizableDescription("XCP_PLATFORM_XCPTSTICKS_DESCRIPTION",
            "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
        [DependencyInvokeBinding("ConnectionState", ConnectionState.Disconnected)]
        [DependencyBinding("7B3FDC83-F33F-4ee1-8F8E-4B873C745354", true)]
        [HelpIDAttribute(50446347)]
        public int Ticks
        {
            get
            {
                // Unboxes the stored device value as an int, so a stored value of another type
                // throws InvalidCastException.
                return (int)platform.GetPropertyValueFromDeviceProperty("XcpTSTicks");
            }

            set
            {
                // The device verifies the candidate and may put a corrected value into
                // validatedValue. In automation, both a thrown error and a correction become
                // exceptions. Interactively, an error means nothing is stored, and a correction
                // replaces the entered value. For example, if a user enters a value and
                // verification returns a different one, the returned value is stored.
                platform.CheckDeviceStateDisconnected();
                object preValue = value;
                object validatedValue = null;
                bool valueOk = true;
                try
                {
                    ((IXcpPlatformBase)platform.Device).VerifyPropertyValue(
                        0x01000006, preValue, ref validatedValue);
                }
                catch (Exception ex)
                {
                    if (platform.IsAutomated)
                    {
                        // Rethrows the verifier's own exception and keeps its original stack
                        // trace, instead of wrapping it.
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex).Throw();
                    }
                    else
                    {
                        // Interactive callers get no exception. The old value simply stays in
                        // place.
                        valueOk = false;
                    }
                }

                if (valueOk)
                {
                    if (validatedValue != null)
                    {
                        if (platform.IsAutomated)
                        {
                            // An automated caller gets a correction as an error, never as a
                            // silently changed value.
                            throw new ArgumentException();
                        }
                        preValue = validatedValue;
                    }

                    platform.SetPropertyValueToDeviceProperties("XcpTSTicks", preValue);
                }

                // Raised even when nothing was written, so a grid reading Ticks again shows the
                // value actually kept.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Ticks"));
                }
            }
        }

        /// <summary>
        /// Master of the dependency GUID that Resolution, Size and Ticks bind to, and sorted first
        /// among the four.
        /// </summary>
        [SortOrder(-1)]
        [LocalizableDisplayName("XCP_PLATFORM_XCPTIMESTAMPS_DISPLAYNAME",
            "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
        [LocalizableDescription("XCP_PLATFORM_XCPTIMESTAMPS_DESCRIPTION",
            "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
        [DependencyInvokeBinding("ConnectionState", ConnectionState.Disconnected)]
        [DependencyMaster("7B3FDC83-F33F-4ee1-8F8E-4B873C745354")]
        [HelpIDAttribute(50446348)]
        public bool UseTimeStamps
        {
            get
            {
                // Any nonzero stored value counts as enabled. The setter always stores 1 or 0.
                int tsEnabled = (int)platform.GetPropertyValueFromDeviceProperty("XcpTimestampEnabled");
                return (tsEnabled != 0);
            }

            set
            {
                platform.CheckDeviceStateDisconnected();
                // Stored as an int, not a bool, which matches the integer read in the getter.
                int tsEnabled = value ? 1 : 0;
                platform.SetPropertyValueToDeviceProperties("XcpTimestampEnabled", tsEnabled);

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("UseTimeStamps"));
                }
            }
        }

        #endregion

        /// <summary>
        /// Raised by all four setters and by UpdateProperty, on the thread that makes the change.
        /// It is null while there are no subscribers, which is why each raise is guarded.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
