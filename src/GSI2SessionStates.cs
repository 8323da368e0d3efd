/*
 * Exposes five ECU session-state flags, read from the platform's device, to COM automation, to a
 * property grid and as a row of LEDs. COM callers reach the explicit interface getters. These move
 * onto the STA invoker's thread when needed, then read the matching public property inside an
 * AutomationFlag scope. Each public property queries the device afresh on every read and keeps no
 * cache. The LED members map indices 0 to 4 to those same properties for colors and to resource
 * display names for labels. UpdateGridProperty lets the owner raise PropertyChanged.
 */
using System.Runtime.InteropServices;
using torneTec.PlatformManagement.Automation;
using torneTec.Visualization.PropertyGrid;
using System.ComponentModel;
using torneTec.Common.Automation;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib.XCP;
using System.Drawing;
using torneTec.PlatformObjects.XCP.Resources;

namespace torneTec.PlatformObjects.GSI2
{
  [ComVisible(true)]
  [ComDefaultInterface(typeof (IPmXCPSessionStates))]
  [Guid("DCB46D83-DFC2-4625-8DD5-1AE7D0894FBC")]
  public class GSI2SessionStates : IPmXCPSessionStates, INotifyPropertyChanged, ILedDisplay
  {
    /// <summary>
    /// Set only by the constructor; every flag read goes through its Device.
    /// </summary>
    private GSI2Platform platform;

    ECUStateFlag IPmXCPSessionStates.CLEAR_DAQ_REQ
    {
      get
      {
        // When called off the invoker's thread, the same interface getter is run again through
        // Call on that thread and its result is returned. On that second pass InvokeRequired is
        // false, so it falls through to the direct read.
        if (this.m_STAInvoker.InvokeRequired)
          return this.m_STAInvoker.Call((STAInvoker.STACallWrapper<ECUStateFlag>) (() => ((IPmXCPSessionStates) this).CLEAR_DAQ_REQ));
        // The public property is read while an AutomationFlag(true) instance is alive. The using
        // disposes it even if the device call throws.
        using (new AutomationFlag(true))
          return this.CLEAR_DAQ_REQ;
      }
    }

    ECUStateFlag IPmXCPSessionStates.DAQ_RUNNING
    {
      get
      {
        if (this.m_STAInvoker.InvokeRequired)
          return this.m_STAInvoker.Call((STAInvoker.STACallWrapper<ECUStateFlag>) (() => ((IPmXCPSessionStates) this).DAQ_RUNNING));
        using (new AutomationFlag(true))
          return this.DAQ_RUNNING;
      }
    }

    ECUStateFlag IPmXCPSessionStates.RESUME
    {
      get
      {
        if (this.m_STAInvoker.InvokeRequired)
          return this.m_STAInvoker.Call((STAInvoker.STACallWrapper<ECUStateFlag>) (() => ((IPmXCPSessionStates) this).RESUME));
        using (new AutomationFlag(true))
          return this.RESUME;
      }
    }

    ECUStateFlag IPmXCPSessionStates.STORE_CAL_REQ
    {
      get
      {
        if (this.m_STAInvoker.InvokeRequired)
          return this.m_STAInvoker.Call((STAInvoker.STACallWrapper<ECUStateFlag>) (() => ((IPmXCPSessionStates) this).STORE_CAL_REQ));
        using (new AutomationFlag(true))
          return this.STORE_CAL_REQ;
      }
    }

    ECUStateFlag IPmXCPSessionStates.STORE_DAQ_REQ
    {
      get
      {
        if (this.m_STAInvoker.InvokeRequired)
          return this.m_STAInvoker.Call((STAInvoker.STACallWrapper<ECUStateFlag>) (() => ((IPmXCPSessionStates) this).STORE_DAQ_REQ));
        using (new AutomationFlag(true))
          return this.STORE_DAQ_REQ;
      }
    }

    /// <summary>
    /// Shared by all five explicit getters to decide on and perform thread marshalling.
    /// </summary>
    private STAInvoker m_STAInvoker = new STAInvoker();

    public GSI2SessionStates(GSI2Platform platform) => this.platform = platform;

    /// <summary>
    /// The five flags carry distinct SortOrder values from -6 to -2. This grid order does not match
    /// the LED index order used by GetColor and GetString.
    /// </summary>
    [SortOrder(-4)]
    [LocalizableDisplayName("XCP_PLATFORM_ECUSTATE_CLRDAQ_DISPLAYNAME", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
    [LocalizableDescription("XCP_PLATFORM_ECUSTATE_CLRDAQ_DESCRIPTION", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
    [torneTec.Visualization.HelpID(50446372)]
    public ECUStateFlag CLEAR_DAQ_REQ => (ECUStateFlag) ((IXcpPlatformBase) this.platform.Device).EcuStateClrDaqRequ();

    [SortOrder(-2)]
    [LocalizableDisplayName("XCP_PLATFORM_ECUSTATE_DAQRUN_DISPLAYNAME", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
    [LocalizableDescription("XCP_PLATFORM_ECUSTATE_DAQRUN_DESCRIPTION", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
    [torneTec.Visualization.HelpID(50446373)]
    public ECUStateFlag DAQ_RUNNING => (ECUStateFlag) ((IXcpPlatformBase) this.platform.Device).EcuStateDaqRunning();

    [SortOrder(-3)]
    [LocalizableDisplayName("XCP_PLATFORM_ECUSTATE_RESUME_DISPLAYNAME", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
    [LocalizableDescription("XCP_PLATFORM_ECUSTATE_RESUME_DESCRIPTION", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
    [torneTec.Visualization.HelpID(50446374)]
    public ECUStateFlag RESUME => (ECUStateFlag) ((IXcpPlatformBase) this.platform.Device).EcuStateResume();

    [SortOrder(-5)]
    [LocalizableDisplayName("XCP_PLATFORM_ECUSTATE_STRCAL_DISPLAYNAME", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
    [LocalizableDescription("XCP_PLATFORM_ECUSTATE_STRCAL_DESCRIPTION", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
    [torneTec.Visualization.HelpID(50446375)]
    public ECUStateFlag STORE_CAL_REQ => (ECUStateFlag) ((IXcpPlatformBase) this.platform.Device).EcuStateStoreCalRequ();

    [SortOrder(-6)]
    [LocalizableDisplayName("XCP_PLATFORM_ECUSTATE_STRDAQ_DISPLAYNAME", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
    [LocalizableDescription("XCP_PLATFORM_ECUSTATE_STRDAQ_DESCRIPTION", "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
    [torneTec.Visualization.HelpID(50446376)]
    public ECUStateFlag STORE_DAQ_REQ => (ECUStateFlag) ((IXcpPlatformBase) this.platform.Device).EcuStateStoreDaqRequ();

    [Browsable(false)]
    public int Count => 5;

    public Color GetColor(int index)
    {
      // The index order is DAQ_RUNNING, RESUME, CLEAR_DAQ_REQ, STORE_CAL_REQ, STORE_DAQ_REQ. For
      // example, index 2 reads the clear-DAQ state from the device and returns red if it is
      // Request.
      switch (index)
      {
        case 0:
          return this.GetLedColor(this.DAQ_RUNNING);
        case 1:
          return this.GetLedColor(this.RESUME);
        case 2:
          return this.GetLedColor(this.CLEAR_DAQ_REQ);
        case 3:
          return this.GetLedColor(this.STORE_CAL_REQ);
        case 4:
          return this.GetLedColor(this.STORE_DAQ_REQ);
        default:
          // Out-of-range indices such as -1 or 5 give gray instead of throwing.
          return Color.Gray;
      }
    }

    public string GetString(int index)
    {
      // Labels follow the same index order as GetColor, so each LED lines up with its name. An
      // out-of-range index returns an empty string.
      switch (index)
      {
        case 0:
          return XcpResource.XCP_PLATFORM_ECUSTATE_DAQRUN_DISPLAYNAME;
        case 1:
          return XcpResource.XCP_PLATFORM_ECUSTATE_RESUME_DISPLAYNAME;
        case 2:
          return XcpResource.XCP_PLATFORM_ECUSTATE_CLRDAQ_DISPLAYNAME;
        case 3:
          return XcpResource.XCP_PLATFORM_ECUSTATE_STRCAL_DISPLAYNAME;
        case 4:
          return XcpResource.XCP_PLATFORM_ECUSTATE_STRDAQ_DISPLAYNAME;
        default:
          return string.Empty;
      }
    }

    private Color GetLedColor(ECUStateFlag value)
    {
      // Set is green and Request is red. Any other value, including an undefined one from the
      // cast, is gray.
      switch (value)
      {
        case ECUStateFlag.Set:
          return Color.Green;
        case ECUStateFlag.Request:
          return Color.Red;
        default:
          return Color.Gray;
      }
    }

    public CellAlignment CellAlignment => CellAlignment.ImageLeftFollowingText;

    public ImageTextRelation ImageTextRelation => ImageTextRelation.TextInFrontOfImage;

    public event PropertyChangedEventHandler PropertyChanged;

    public void UpdateGridProperty(string propertyName)
    {
      // Returns quietly when there are no subscribers. Nothing in this class raises the event on
      // its own, so the owner must call this with the name of the changed property.
      if (this.PropertyChanged == null)
        return;
      this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
