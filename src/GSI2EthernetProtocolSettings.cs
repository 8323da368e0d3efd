/*
 * Exposes the GSI2 Ethernet transport protocol, kept on the device extension as the string "TCP"
 * or "UDP" under "EthProtocol". The public property converts between those strings and
 * EthernetProtocol. It throws COMException when the platform reports a failed read or write and
 * ArgumentException for any other value; a write first checks the disconnected state and raises
 * PropertyChanged once it succeeds. The explicit IPmEthernetSettings member is the automation
 * path: it marshals onto the STA thread through STAInvoker, runs under an AutomationFlag and
 * checks the AppDomain configuration gate before writing.
 */
using torneTec.PlatformManagement.Automation;
using torneTec.Visualization;
using torneTec.Visualization.PropertyGrid;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using AutomationFlag = torneTec.Common.Automation.AutomationFlag;
using STAInvoker = torneTec.Common.Automation.STAInvoker;

namespace torneTec.PlatformObjects.GSI2
{
	[ComVisible(true)]
	[ComDefaultInterface(typeof(IPmEthernetSettings))]
	[Guid("B8056D72-1AEE-428C-98D9-D795172FB6E0")]
	public class GSI2EthernetProtocolSettings : IPmEthernetSettings, INotifyPropertyChanged
	{
        #region Member Variables

		STAInvoker m_STAInvoker = new STAInvoker();

        #endregion // Member Variables

        #region constructor
        /// <summary>
        /// Used for every property read and write and for ConnectionState.
        /// </summary>
        private DeviceExtensionBase platform;

		public GSI2EthernetProtocolSettings(DeviceExtensionBase platform)
		{
			this.platform = platform;
		}
		#endregion

		#region IPmEthernetSettings Members
		[SortOrder(-1)]
		[LocalizableDisplayName("ETH_PROTOCOL_name", "torneTec.PlatformObjects.Properties.Resources",
			"torneTec.Platform.GSI2DeviceExtension")]
		[LocalizableDescription("ETH_PROTOCOL_descr", "torneTec.PlatformObjects.Properties.Resources",
			"torneTec.Platform.GSI2DeviceExtension")]
		[DependencyInvokeBinding("ConnectionState", ConnectionState.Disconnected)]
		[HelpID(50446344)]
		public EthernetProtocol EthernetProtocol
		{
			get
			{
				object vntValue;

				// A false result from the platform means the read failed; the value is then not
				// used.
				if (false == platform.GetDevicePropertyValue("EthProtocol", out vntValue))
				{
					throw new COMException(torneTec.PlatformObjects.Common.Resources.CommonResources.IDS_EXCEPT_PROP_READ_ERROR);
				}

				// A non-string value makes this cast throw InvalidCastException. A null string
				// matches no case and falls to default.
				switch ((string)vntValue)
				{
					case "TCP":
						return EthernetProtocol.TCP;
					case "UDP":
						return EthernetProtocol.UDP;
					default:
						throw new ArgumentException();
				}
			}
			set
			{
				// Checked before conversion, so the device property is only written after this
				// call returns.
				platform.CheckDeviceStateDisconnected();

				object vntValue;

				switch (value)
				{
					case EthernetProtocol.UDP:
						vntValue = "UDP";
						break;
					case EthernetProtocol.TCP:
						vntValue = "TCP";
						break;
					default:
						throw new ArgumentException();
				}

				// On a failed write the exception leaves before PropertyChanged, so listeners are
				// notified only of stored values.
				if (false == platform.SetDevicePropertyValue("EthProtocol", vntValue))
				{
					throw new COMException(torneTec.PlatformObjects.Common.Resources.CommonResources.IDS_EXCEPT_PROP_WRITE_ERROR);
				}

				if (null != PropertyChanged)
				{
					PropertyChanged(this, new PropertyChangedEventArgs("EthernetProtocol"));
				}
			}
		}

        [Browsable(false)]
        public ConnectionState ConnectionState
        {
            get
            {
                // Falls back to Disconnected when reading the platform's state throws.
                ConnectionState state = ConnectionState.Disconnected;

                try
                {
                    state = this.platform.ConnectionState;
                }
                catch (Exception)
                {
                    //suppress errors while getting connection state
                }

                return state;
            }
        }

        EthernetProtocol IPmEthernetSettings.EthernetProtocol
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<EthernetProtocol> invokeCall = delegate
                    {
                        return ((IPmEthernetSettings)this).EthernetProtocol;
                    };

                    return m_STAInvoker.Call<EthernetProtocol>(invokeCall);
                }

                using (new AutomationFlag(true))
                {
                    return this.EthernetProtocol;
                }
            }
            set
            {
                // Re-enters this explicit setter on the STA thread, and the return below keeps it
                // from running twice.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<EthernetProtocol> invokeCall = delegate(EthernetProtocol setVal)
                    {
                        ((IPmEthernetSettings)this).EthernetProtocol = setVal;
                    };

                    m_STAInvoker.Call<EthernetProtocol>(invokeCall, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    // Ensure that automation client may write values:
                    object[] data = AppDomain.CurrentDomain.GetData("torneTec.PlatformManagement.Automation.ConfigurationAllowed") as object[];
                    // The write is blocked only by a two-element array of false and a string
                    // message. Any other content lets it through.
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

                    // Goes to the public setter, which checks the disconnected state, converts and
                    // writes the value.
                    this.EthernetProtocol = value;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
