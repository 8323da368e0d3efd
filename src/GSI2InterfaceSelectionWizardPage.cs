using System;
using System.Windows.Forms;
using torneTec.PlatformObjects.GSI2.Interfaces;

namespace torneTec.PlatformObjects.GSI2
{
    /// <summary>
    /// The first page of the configure wizard: the selection of the GSI2 interface port that the
    /// platform uses. The checked port is applied when the wizard validates the page.
    /// </summary>
    public class GSI2InterfaceSelectionWizardPage : UserControl
    {
        private GSI2Platform platform;
        private GSI2InterfaceSelectionControl selectionControl;

        public GSI2InterfaceSelectionWizardPage(GSI2Platform platform)
        {
            this.platform = platform;
            selectionControl = new GSI2InterfaceSelectionControl();
            selectionControl.Dock = DockStyle.Fill;
            Controls.Add(selectionControl);
            Name = "GSI2InterfaceSelectionWizardPage";
            Size = new System.Drawing.Size(520, 260);
            selectionControl.InitData(platform.HardwareInfoProvider, CreateCurrentSelection(platform));
        }

        /// <summary>
        /// The platform's current interface: its protocol, ECU address and port.
        /// </summary>
        internal static IGSI2HardwareInterfaceInfo CreateCurrentSelection(GSI2Platform platform)
        {
            return new GSI2HardwareInterfaceInfo
            {
                Protocol = platform.EthernetSettings.EthernetProtocol,
                IPAddress = platform.GSI2EthernetSettings.ECUIPAddress,
                Port = platform.GSI2EthernetSettings.ECUPort,
                SubnetMask = string.Empty,
                Name = string.Empty,
                SerialNumber = string.Empty
            };
        }

        protected override void OnValidated(EventArgs e)
        {
            platform.SetGSI2InterfaceSelection(selectionControl.GetSelectedInterface());
            base.OnValidated(e);
        }
    }
}
