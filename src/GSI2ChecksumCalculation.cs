/*
 * Exposes a GSI2 platform's checksum settings to a property grid and to COM automation, keeping
 * them in the device property "SelectedCSAlgorithm" as strings. The public properties read and
 * write that property through the platform and translate between the strings and
 * XCPChecksumCalculationType. The explicit interface members are the automation path: when needed
 * they marshal onto the STA thread via STAInvoker, run under an AutomationFlag, and before a write
 * check an AppDomain gate, then delegate to the public properties. Turning checksum calculation
 * off stores "disabled", and lastSelectedChecksumType holds the algorithm that turning it back on
 * writes again.
 */
using torneTec.PlatformBase;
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
	[ComDefaultInterface(typeof(IPmGSI2ChecksumCalculation))]
	[Guid("8864DFA4-CCBE-44F9-A47E-5CD218719292")]
	public class GSI2ChecksumCalculation : IPmGSI2ChecksumCalculation, INotifyPropertyChanged
	{
        #region Member Variables

		/// <summary>
		/// Each instance has its own invoker; its InvokeRequired decides whether an interface call
		/// is re-run through Call instead of running on the current thread.
		/// </summary>
		STAInvoker m_STAInvoker = new STAInvoker();

        #endregion // Member Variables

        #region Constructor

		private GSI2Platform platform;
		/// <summary>
		/// Algorithm written back when checksum calculation is re-enabled. It starts as EcuDefined,
		/// so enabling before any disable writes "ECU defined".
		/// </summary>
		private XCPChecksumCalculationType lastSelectedChecksumType;

		public GSI2ChecksumCalculation ( GSI2Platform basePlatform )
		{
			platform = basePlatform;
			lastSelectedChecksumType = XCPChecksumCalculationType.EcuDefined;
		}

		#endregion // Constructor

		#region IPmGSI2ChecksumCalculation Members
		[SortOrder(50)]
		[LocalizableDisplayName("XCP_PLATFORM_CSALGORITHM_DISPLAYNAME", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
		[LocalizableDescription("XCP_PLATFORM_CSALGORITHM_DESCRIPTION", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
		[DependencyInvokeBinding("ConnectionState", ConnectionState.Disconnected)]
		[DependencyBinding("55D10372-B3F9-4de5-BD58-1BA3CB835E84", true)]
		[HelpID(50446369)]
		public XCPChecksumCalculationType Algorithm
		{
			get
			{
				// When the stored value is "disabled", Translate returns lastSelectedChecksumType,
				// so this getter still shows the algorithm that re-enabling would restore. Any
				// unknown string throws ArgumentException.
				string csAlgorithm = (string)platform.GetPropertyValueFromDeviceProperty("SelectedCSAlgorithm");

				return Translate(csAlgorithm);
			}
		}

		[SortOrder(30)]
		[LocalizableDisplayName("XCP_PLATFORM_CSMAX_BLK_SIZ_DISPLAYNAME", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
		[LocalizableDescription("XCP_PLATFORM_CSMAX_BLK_SIZ_DESCRIPTION", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
		[DependencyInvokeBinding("ConnectionState", ConnectionState.Disconnected)]
		[DisplayFormatAttribute(DisplayFormat.GroupSeparator)]
		[DependencyBinding("55D10372-B3F9-4de5-BD58-1BA3CB835E84", true)]
		[HelpID(50446370)]
		public int MAX_BLOCK_SIZE
		{
			get
			{
				// The device property must hold a boxed int, or this unboxing cast throws
				// InvalidCastException.
				int nMaxBlockSize = (int)platform.GetPropertyValueFromDeviceProperty("MaxBlockSizeCS");

				return nMaxBlockSize;
			}
		}

		[SortOrder(55)]
		[LocalizableDisplayName("XCP_PLATFORM_CS_USE_CHECKSUM_CALCULATION_DISPLAYNAME", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
		[LocalizableDescription("XCP_PLATFORM_CS_USE_CHECKSUM_CALCULATION_DESCRIPTION", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
		[DependencyInvokeBinding("ConnectionState", ConnectionState.Disconnected)]
		[DependencyMaster("55D10372-B3F9-4de5-BD58-1BA3CB835E84")]
		[HelpID(50446371)]
		public bool UseChecksumCalculation
		{
			get
			{
				string csAlgorithm = (string)platform.GetPropertyValueFromDeviceProperty("SelectedCSAlgorithm");

				// Equals is exact and case-sensitive, so any stored string other than "disabled"
				// counts as enabled.
				return (!(csAlgorithm.Equals("disabled")));
			}

			set
			{
				// Runs before lastSelectedChecksumType or the device property is touched.
				platform.CheckDeviceStateDisconnected();

				//determine new value:
				if (false == value)
				{
					//store last selected type:
					lastSelectedChecksumType = Algorithm;

					//use this selection:
					platform.SetPropertyValueToDeviceProperties("SelectedCSAlgorithm", "disabled");
				}
				else
				{
					// With ADD_22 selected, setting false stores Add22 and writes "disabled", and
					// setting true then writes "ADD_22". Setting false twice keeps Add22, because
					// Algorithm reads "disabled" back as lastSelectedChecksumType itself.
					string csAlgorithm =Translate(lastSelectedChecksumType);

					//use this selection:
					platform.SetPropertyValueToDeviceProperties("SelectedCSAlgorithm", csAlgorithm);
				}

				// raise event - user interface update required
				if (null != PropertyChanged)
				{
					// Raised in both branches, and only under this name, although Algorithm is
					// read from the same device property.
					PropertyChanged(this, new PropertyChangedEventArgs("UseChecksumCalculation"));
				}
			}
		}

        [Browsable(false)]
        public ConnectionState ConnectionState
        {
            get
            {
                // Returns Disconnected whenever reading the platform's state throws, because the
                // catch below swallows the error.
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

        XCPChecksumCalculationType IPmGSI2ChecksumCalculation.Algorithm
        {
            get
            {
                // Off the STA thread, the delegate re-enters this same explicit member through the
                // invoker. There InvokeRequired is false, so the direct path below runs.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<XCPChecksumCalculationType> invokeCall = delegate
                    {
                        return ((IPmGSI2ChecksumCalculation)this).Algorithm;
                    };

                    return m_STAInvoker.Call<XCPChecksumCalculationType>(invokeCall);
                }

                // The using block disposes the flag when the read returns or throws.
                using (new AutomationFlag(true))
                {
                    return this.Algorithm;
                }
            }
        }

        int IPmGSI2ChecksumCalculation.MAX_BLOCK_SIZE
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<int> invokeCall = delegate
                    {
                        return ((IPmGSI2ChecksumCalculation)this).MAX_BLOCK_SIZE;
                    };

                    return m_STAInvoker.Call<int>(invokeCall);
                }

                using (new AutomationFlag(true))
                {
                    return this.MAX_BLOCK_SIZE;
                }
            }
        }

        bool IPmGSI2ChecksumCalculation.UseChecksumCalculation
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> invokeCall = delegate
                    {
                        return ((IPmGSI2ChecksumCalculation)this).UseChecksumCalculation;
                    };

                    return m_STAInvoker.Call<bool>(invokeCall);
                }

                using (new AutomationFlag(true))
                {
                    return this.UseChecksumCalculation;
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<bool> invokeCall = delegate(bool setVal)
                    {
                        ((IPmGSI2ChecksumCalculation)this).UseChecksumCalculation = setVal;
                    };

                    // The early return keeps the setter body from also running on the calling
                    // thread.
                    m_STAInvoker.Call<bool>(invokeCall, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    // Ensure that automation client may write values:
                    object[] data = AppDomain.CurrentDomain.GetData("torneTec.PlatformManagement.Automation.ConfigurationAllowed") as object[];
                    // The write is blocked only when the AppDomain data is a two-element array
                    // holding false and then a string message. A missing entry, another shape or a
                    // non-string message lets the write through.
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

                    // Goes to the public setter, which checks the disconnected state, updates
                    // lastSelectedChecksumType and raises PropertyChanged.
                    this.UseChecksumCalculation = value;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion // IPmGSI2ChecksumCalculation Members

        #region Private Methods
        /// <summary>
        /// Matches stored strings exactly and with case. "disabled" has no enum value of its own
        /// and yields lastSelectedChecksumType. A null argument fails at the first Equals call, and
        /// an unknown string throws ArgumentException.
        /// </summary>
        private XCPChecksumCalculationType Translate(string csAlgorithm)
		{
			XCPChecksumCalculationType checksumAlgorithm;

			if (csAlgorithm.Equals("ECU defined"))
			{
				checksumAlgorithm = XCPChecksumCalculationType.EcuDefined;
			}
			else if (csAlgorithm.Equals("user defined (DLL)"))
			{
				checksumAlgorithm = XCPChecksumCalculationType.UserDefined;
			}
			else if(csAlgorithm.Equals("ADD_11"))
			{
				checksumAlgorithm = XCPChecksumCalculationType.Add11;
			}

			else if(csAlgorithm.Equals("ADD_12"))
			{
				checksumAlgorithm = XCPChecksumCalculationType.Add12;
			}

			else if(csAlgorithm.Equals("ADD_14"))
			{
				checksumAlgorithm = XCPChecksumCalculationType.Add14;
			}

			else if(csAlgorithm.Equals("ADD_22"))
			{
				checksumAlgorithm = XCPChecksumCalculationType.Add22;
			}

			else if(csAlgorithm.Equals("ADD_24"))
			{
				checksumAlgorithm = XCPChecksumCalculationType.Add24;
			}

			else if(csAlgorithm.Equals("ADD_44"))
			{
				checksumAlgorithm = XCPChecksumCalculationType.Add44;
			}

			else if(csAlgorithm.Equals("CRC_16"))
			{
				checksumAlgorithm = XCPChecksumCalculationType.Crc16;
			}

			else if(csAlgorithm.Equals("CRC16_CITT"))
			{
				checksumAlgorithm = XCPChecksumCalculationType.Crc16Citt;
			}

			else if(csAlgorithm.Equals("CRC_32"))
			{
				checksumAlgorithm = XCPChecksumCalculationType.Crc32;
			}

			else if(csAlgorithm.Equals("disabled"))
			{
				// return last selection
				checksumAlgorithm = this.lastSelectedChecksumType;
			}

			else
			{
				throw new ArgumentException("Invalid argument value.");
			}

			return checksumAlgorithm;
		}

		/// <summary>
		/// Inverse of the string overload. The strings must equal those matched above so that a
		/// written value reads back as the same enum. Any enum value without a case throws
		/// ArgumentException.
		/// </summary>
		private string Translate(XCPChecksumCalculationType csType)
		{
			string csAlgorithm;

			switch (csType)
			{
				case XCPChecksumCalculationType.EcuDefined:
					csAlgorithm = "ECU defined";
					break;
				case XCPChecksumCalculationType.UserDefined:
					csAlgorithm = "user defined (DLL)";
					break;
				case XCPChecksumCalculationType.Add11:
					csAlgorithm = "ADD_11";
					break;
				case XCPChecksumCalculationType.Add12:
					csAlgorithm = "ADD_12";
					break;
				case XCPChecksumCalculationType.Add14:
					csAlgorithm = "ADD_14";
					break;
				case XCPChecksumCalculationType.Add22:
					csAlgorithm = "ADD_22";
					break;
				case XCPChecksumCalculationType.Add24:
					csAlgorithm = "ADD_24";
					break;
				case XCPChecksumCalculationType.Add44:
					csAlgorithm = "ADD_44";
					break;
				case XCPChecksumCalculationType.Crc16:
					csAlgorithm = "CRC_16";
					break;
				case XCPChecksumCalculationType.Crc16Citt:
					csAlgorithm = "CRC16_CITT";
					break;
				case XCPChecksumCalculationType.Crc32:
					csAlgorithm = "CRC_32";
					break;
				default:
					throw new ArgumentException("Invalid argument value.");
			}

			return csAlgorithm;
		}
        #endregion // Private Methods
    }
}
