using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Reflection;

using torneTec.PlatformManagement.Automation;
using torneTec.PlatformObjects.Common.Resources;
using torneTec.PlatformObjects.Ethernet;
using torneTec.PlatformObjects.Properties;
using torneTec.Visualization;
using torneTec.Visualization.PropertyGrid;
using torneTec.Common.Automation;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib.XCP;

namespace torneTec.PlatformObjects.GSI2
{
	/// <summary>
	/// Implementation of IPmXCPonEthernetSettings interface of a GSI2 platform object
	/// </summary>
	[Guid("098588DA-C811-4DA2-AA7E-F3292442B56A")]
	[ComVisible(true)]
	[ComDefaultInterface(typeof(IPmXCPonEthernetSettings))]
	public class GSI2EthernetSettings : IPmXCPonEthernetSettings, INotifyPropertyChanged
	{
		// STAInvoker for the whole object
		private STAInvoker m_STAInvoker = new STAInvoker();

		/// <summary>
		/// Platform corresponding to this Platform Settings object
		/// </summary>
		private GSI2Platform platform;

		/// <summary>
		/// The constructor of GSI2EthernetSettings
		/// </summary>
		/// <param name="platform">
		/// The platform object that correspondents to this object.
		/// </param>
		public GSI2EthernetSettings(GSI2Platform platform)
		{
			// Store the platform
			this.platform = platform;
		}

		/// <summary>
		/// Gets the platform object, this object belongs to.
		/// </summary>
		/// <returns>Returns an object of type GSI2Platform</returns>
		public GSI2Platform GetPlatform()
		{
			return this.platform;
		}

		#region IPmXCPonEthernetSettings interface (STA Invokers)

		#region Attributes
		string IPmXCPonEthernetSettings.ECUIPAddress
		{
			get
			{
				if (m_STAInvoker.InvokeRequired)
				{
					// Rebinds this same explicit interface getter by its full metadata name so the
					// STAInvoker can run it on its own thread. Renaming the interface or its
					// namespace breaks this at runtime, not at compile time.
					STAInvoker.STACallWrapper<string> CallWrapper = (STAInvoker.STACallWrapper<string>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<string>), this, "torneTec.PlatformManagement.Automation.IPmXCPonEthernetSettings.get_ECUIPAddress");
					return m_STAInvoker.Call<string>(CallWrapper);
				}
				else
				{
					using (new AutomationFlag(true))
					return ECUIPAddress;
				}
			}
			set
			{
				if (m_STAInvoker.InvokeRequired)
				{
					// Same rebinding for the setter. The delegate re-enters this setter on the STA
					// thread, where InvokeRequired is false.
					STAInvoker.STACallWrapperVoid<string> CallWrapper = (STAInvoker.STACallWrapperVoid<string>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<string>), this, "torneTec.PlatformManagement.Automation.IPmXCPonEthernetSettings.set_ECUIPAddress");
					m_STAInvoker.Call(CallWrapper, value);
				}
				else
				{
					using (new AutomationFlag(true))
					{
						// An optional two-element AppDomain slot can veto automation writes:
						// element 0 == false blocks the write, and element 1 is the message. If
						// the slot is missing, has a different shape, or has a null message, the
						// write goes ahead.
						object[] automationcontrol = AppDomain.CurrentDomain.GetData("torneTec.PlatformManagement.Automation.ConfigurationAllowed") as object[];
						if ((automationcontrol != null) && (automationcontrol.Length == 2))
						{
							if ((automationcontrol[0] is bool) && ((bool)automationcontrol[0] == false))
							{
								string exceptionstring = automationcontrol[1] as string;
								if (exceptionstring != null)
									throw new InvalidOperationException(exceptionstring);
							}
						}
						// Goes through the public setter, so the connection-state check and
						// address validation still apply. The AutomationFlag makes
						// platform.IsAutomated select the exception-throwing paths.
						ECUIPAddress = value;
					}
				}
			}
		}

		int IPmXCPonEthernetSettings.ECUPort
		{
			get
			{
				if (m_STAInvoker.InvokeRequired)
				{
					STAInvoker.STACallWrapper<int> CallWrapper = (STAInvoker.STACallWrapper<int>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<int>), this, "torneTec.PlatformManagement.Automation.IPmXCPonEthernetSettings.get_ECUPort");
					return m_STAInvoker.Call<int>(CallWrapper);
				}
				else
				{
					using (new AutomationFlag(true))
					return ECUPort;
				}
			}
			set
			{
				if (m_STAInvoker.InvokeRequired)
				{
					STAInvoker.STACallWrapperVoid<int> CallWrapper = (STAInvoker.STACallWrapperVoid<int>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<int>), this, "torneTec.PlatformManagement.Automation.IPmXCPonEthernetSettings.set_ECUPort");
					m_STAInvoker.Call(CallWrapper, value);
				}
				else
				{
					using (new AutomationFlag(true))
					{
						// Same configuration veto as for the address.
						object[] automationcontrol = AppDomain.CurrentDomain.GetData("torneTec.PlatformManagement.Automation.ConfigurationAllowed") as object[];
						if ((automationcontrol != null) && (automationcontrol.Length == 2))
						{
							if ((automationcontrol[0] is bool) && ((bool)automationcontrol[0] == false))
							{
								string exceptionstring = automationcontrol[1] as string;
								if (exceptionstring != null)
									throw new InvalidOperationException(exceptionstring);
							}
						}
						ECUPort = value;
					}
				}
			}
		}
		#endregion Attributes
		#endregion IPmXCPonEthernetSettings interface (STA Invokers)


		#region Further members of GSI2EthernetSettings
		/// <summary>
		/// The ConnectionState indicates the actual state of the
		/// logical device object.
		/// </summary>
		[Browsable(false)]
		public ConnectionState ConnectionState
		{
			get
			{
				// Any failure while reading the platform's state is treated as disconnected, so
				// grid bindings and PreferredInternetProtocolIsEditable never throw from here.
				ConnectionState result = ConnectionState.DefinitelyDisconnected;
				try
				{
					result = this.platform.ConnectionState;
				}
				catch (Exception)
				{
				}

				return result;
			}
		}

		#endregion
		#region IPMDevice interface

		#region Attributes
		/// <summary>
		/// Call this method on changing a GSI2 device property.
		/// This allows immediate access to the current property values.
		/// </summary>
		/// <param name="propertyName">name of the changed GSI2 device property</param>
		/// <returns>S_OK</returns>
		internal int OnSingleDevicePropertyChanged(string propertyName)
		{
			// force firing the PropertyChanged event
			if (this.PropertyChanged != null)
			{
				// All three properties are raised together because a single device change can
				// affect each of them, and PreferredInternetProtocol's editability depends on the
				// address.
				this.PropertyChanged(this, new PropertyChangedEventArgs("ECUIPAddress"));
				this.PropertyChanged(this, new PropertyChangedEventArgs("ECUPort"));
				this.PropertyChanged(this, new PropertyChangedEventArgs("PreferredInternetProtocol"));
			}			
			return (int)ExceptionHandling.HResults.S_OK;
		}
		#endregion Attributes

		#endregion IPMDevice interface

		#region Additional GSI2EthernetSettings interface
		#region Attributes
		/// <summary>
		/// <para>Property <see cref="IPmXCPonEthernetSettings::ECUIPAddress"/></para>
		/// <para>
		/// Gets or sets the IP address or host name of the ES. 
		/// It should be specified as a string in dotted decimal notation (for example "192.168.0.1") 
		/// or as plain-text DNS name!
		/// </para>
		/// </summary>
		[LocalizableDisplayNameAttribute("IP_ADDRESS_REMOTE_name", "torneTec.PlatformObjects.Properties.Resources", "torneTec.Platform.GSI2DeviceExtension")]
		[LocalizableDescriptionAttribute("IP_ADDRESS_REMOTE_descr", "torneTec.PlatformObjects.Properties.Resources", "torneTec.Platform.GSI2DeviceExtension")]
		[Editor(typeof(GSI2InterfaceSelectionUIEditor), typeof(UITypeEditor))]
		[DependencyInvokeBindingAttribute("ConnectionState", ConnectionState.DefinitelyDisconnected)]
		[SortOrder(-1)]
		[HelpID(50446361)]
		public string ECUIPAddress
		{
			get
			{
				object value;
				if (this.platform.GetDevicePropertyValue("ECUIPAddress", out value) == false)
					throw new COMException(CommonResources.IDS_EXCEPT_PROP_READ_ERROR);
				// The device store must hold a string under this key. Any other type throws
				// InvalidCastException here.
				return (string)value;
			}
			set
			{
				// might throw a COMException
				this.platform.CheckDeviceStateDisconnected();

				// check the given value to be a valid host name or IP address
				string validatedAddress;
				// validatedAddress receives the value that gets stored, not the raw input. An invalid
				// value from an interactive edit is dropped without an error, and the grid still
				// gets notified.
				if (IpAddressHelper.IsValidIpAddressOrHostName(value, out validatedAddress))
				{
					// set the new IP address or host name
					if (this.platform.SetDevicePropertyValue("ECUIPAddress", validatedAddress) == false)
						throw new COMException(CommonResources.IDS_EXCEPT_PROP_WRITE_ERROR);
				}
				else if (this.platform.IsAutomated)
				{
					// throw ArgumentException for python backwards compatibility
					throw new ArgumentException();
				}

				// This is raised even when nothing was written, so a grid that showed a rejected
				// entry falls back to the stored address.
				if (this.PropertyChanged != null)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs("ECUIPAddress"));
				}
			}
		}

		/// <summary>
		/// <para>Property <see cref="IPmXCPonEthernetSettings::ECUPort"/></para>
		/// <para>Get or set the TCP port number of the ES.</para>
		/// </summary>
		[LocalizableDisplayNameAttribute("PORT_REMOTE_name", "torneTec.PlatformObjects.Properties.Resources", "torneTec.Platform.GSI2DeviceExtension")]
		[LocalizableDescriptionAttribute("PORT_REMOTE_descr", "torneTec.PlatformObjects.Properties.Resources", "torneTec.Platform.GSI2DeviceExtension")]
		[Editor(typeof(GSI2InterfaceSelectionUIEditor), typeof(UITypeEditor))]
		[DependencyInvokeBindingAttribute("ConnectionState", ConnectionState.DefinitelyDisconnected)]
		[SortOrder(-6)]
		[HelpID(50446362)]
		public int ECUPort
		{
			get
			{
				object value;
				if (this.platform.GetDevicePropertyValue("ECUPort", out value) == false)
					throw new COMException(CommonResources.IDS_EXCEPT_PROP_READ_ERROR);
				// The device store must hold a boxed int. A different numeric type would throw on
				// this unbox.
				return (int)value;
			}
			set
			{
				// might throw a COMException
				this.platform.CheckDeviceStateDisconnected();

				// The port is boxed once so the same object can be sent for checking and then
				// written, unless the device hands back a corrected value.
				object newValue = value;
				// verify the given value
				object correctedValue = null;
				bool doSetProperty = true;
				try
				{
					((IXcpPlatformBase)this.platform.Device).VerifyPropertyValue(0x02000005, newValue, ref correctedValue);
				}
				catch (Exception exc)
				{
					if (this.platform.IsAutomated)
					{
						// Automation callers get the device's own exception, rethrown with its
						// original stack trace. Interactive edits fail silently instead and keep
						// the old port.
						ExceptionDispatchInfo.Capture(exc).Throw();
					}
					else
					{
						// In an interactive edit a rejected port is not written, but
						// PropertyChanged is still raised below, so the grid re-reads the value it
						// already holds.
						doSetProperty = false;
					}
				}
				// the given value was ok
				if (doSetProperty)
				{
					// the given value wasn't ok but the device corrected it
					if (correctedValue != null)
					{
						// throw ArgumentException for python backwards compatibility
						if (this.platform.IsAutomated)
							throw new ArgumentException();
						else
							newValue = correctedValue;
					}
					// set the new TCP port
					doSetProperty = this.platform.SetDevicePropertyValue("ECUPort", newValue);
					// A write that fails after the value has passed checking is reported as a
					// write error, whatever the caller is.
					if (doSetProperty == false)
						throw new COMException(CommonResources.IDS_EXCEPT_PROP_WRITE_ERROR);
				}
			
				if (this.PropertyChanged != null)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs("ECUPort"));
				}
			}
		}

		/// <summary>
		/// Gets or sets the preferred internet protocol to be used. Determine if this property is editable with
		/// the <see cref="PreferredInternetProtocolIsEditable"/> property
		/// </summary>
		[LocalizableDisplayNameAttribute("IDS_DISPLAY_NAME_PREFERRED_INTERNET_PROTOCOL", "torneTec.PlatformObjects.Properties.Resources", "torneTec.Platform.GSI2DeviceExtension")]
		[LocalizableDescriptionAttribute("IDS_DESCRIPTION_PREFERRED_INTERNET_PROTOCOL", "torneTec.PlatformObjects.Properties.Resources", "torneTec.Platform.GSI2DeviceExtension")]
		[DependencyInvokeBinding("PreferredInternetProtocolIsEditable", true)]
		[SortOrder(-13)]
		public InternetProtocol PreferredInternetProtocol
		{
			get
			{
				object o;
				if (!this.platform.GetDevicePropertyValue("PreferredInternetProtocol", out o))
					throw new ArgumentException();

				return (InternetProtocol)o;
			}

			set
			{
				// Checked before the range check, so while connected, or when the address is an IP
				// literal, every value is refused with InvalidOperationException.
				if (!PreferredInternetProtocolIsEditable)
					// maybe because it is not initialized or the selected host name cannot be resolved for IPv6
					throw new InvalidOperationException(Resources.IDS_EXCEPT_PREFERRED_INTERNET_PROTOCOL_NOT_WRITEABLE);

				// Casts from integers that are not named members of InternetProtocol are rejected
				// here instead of being passed to the device.
				if (!Enum.IsDefined(typeof(InternetProtocol), value))
					throw new ArgumentOutOfRangeException();

				// Stored as its underlying int, which the getter's direct cast back to
				// InternetProtocol depends on.
				if (!platform.SetDevicePropertyValue("PreferredInternetProtocol", (int)value))
					throw new ArgumentException();

				if (PropertyChanged != null)
					PropertyChanged(this, new PropertyChangedEventArgs("PreferredInternetProtocol"));
			}
		}

		/// <summary>
		/// Gets a value indicating if the PreferredInternetProtocol can be modified
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public bool PreferredInternetProtocolIsEditable
		{
			get
			{
				// if the ECU host name cannot be resolved, it is likely that we won't get any valid IP address -> prevent the user for changing it
				System.UriHostNameType hostNameType = System.Uri.CheckHostName(this.ECUIPAddress);
				return (this.ConnectionState == ConnectionState.DefinitelyDisconnected && hostNameType == System.UriHostNameType.Dns); // in other cases do not allow to change this property, like if we have an IP address instead
			}
		}
		#endregion Attributes
		#endregion Additional GSI2EthernetSettings interface
		#region INotifyPropertyChanged Members

		/// <summary>
		/// see INotifyPropertyChanged doc
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		#endregion
	} // GSI2EthernetSettings
}
