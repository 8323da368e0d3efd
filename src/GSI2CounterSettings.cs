/*
 * Takes the counter behaviour from XCPCounterSettingsInternal and adds a COM-visible explicit
 * implementation of IPmXCPonEthernetCounterSettings.PacketCounterValidation. That member marshals
 * onto the STA thread when needed, runs under an AutomationFlag, and before a write checks the
 * AppDomain configuration gate, then delegates to the inherited property.
 */
using torneTec.PlatformObjects.XCP;
using torneTec.PlatformBase;
using torneTec.PlatformManagement.Automation;
using System;
using System.Runtime.InteropServices;
using AutomationFlag = torneTec.Common.Automation.AutomationFlag;
using STAInvoker = torneTec.Common.Automation.STAInvoker;

namespace torneTec.PlatformObjects.GSI2
{

	[ComVisible(true)]
	[ComDefaultInterface(typeof(IPmXCPonEthernetCounterSettings))]
	[Guid("7EDA139A-940D-4DF5-AF77-736027F382AC")]
	public class GSI2CounterSettings : XCPCounterSettingsInternal, IPmXCPonEthernetCounterSettings
	{
        #region Member Variables

		STAInvoker m_STAInvoker = new STAInvoker();

        #endregion // Member Variables

        #region constructor
        /// <summary>
        /// All state except the invoker is kept by the base class, which receives the platform.
        /// </summary>
        public GSI2CounterSettings(DeviceExtensionBase platform):base(platform)
		{
		}
		#endregion // constructor

        #region IPmXCPonEthernetCounterSettings Members

        bool IPmXCPonEthernetCounterSettings.PacketCounterValidation
        {
            get
            {
                // Off the STA thread the delegate re-enters this explicit member. There
                // InvokeRequired is false, so the direct path runs.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> invokeCall = delegate
                    {
                        return ((IPmXCPonEthernetCounterSettings)this).PacketCounterValidation;
                    };

                    return m_STAInvoker.Call<bool>(invokeCall);
                }

                using (new AutomationFlag(true))
                {
                    return this.PacketCounterValidation;
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<bool> invokeCall = delegate(bool setVal)
                    {
                        ((IPmXCPonEthernetCounterSettings)this).PacketCounterValidation = setVal;
                    };

                    m_STAInvoker.Call<bool>(invokeCall, value);
                    // Returning here keeps the value from also being written on the calling
                    // thread.
                    return;
                }

                using (new AutomationFlag(true))
                {
                    // Ensure that automation client may write values:
                    object[] data = AppDomain.CurrentDomain.GetData("torneTec.PlatformManagement.Automation.ConfigurationAllowed") as object[];
                    // The write is refused only when the data holds exactly two items, false first
                    // and a string message second. Any other shape allows it.
                    if (data != null && data.Length == 2 && data[0] is bool)
                    {
                        if (!((bool)data[0]))
                        {
                            string exceptionMessage = data[1] as string;
                            if (exceptionMessage != null)
                            {
                                throw new System.InvalidOperationException(exceptionMessage);
                            }
                        }
                    }

                    // Resolves to the inherited public property, not to this explicit member, so
                    // the call does not recurse.
                    this.PacketCounterValidation = value;
                }
            }
        }

        #endregion // IPmXCPonEthernetCounterSettings Members
    }
}
