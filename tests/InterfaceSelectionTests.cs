/*
 * Tests hardware discovery and the interface selection UI that shows it. UseUnits writes a units
 * file and points the DSGSI_UNITS_FILE environment variable at it, so discovery reads those units;
 * tests that skip it get whatever discovery finds without the variable. Dispose clears the
 * variable and deletes the file after each test, and xUnit builds a new instance, with a new
 * platform, for every test. The UI tests find the single DataGridTreeView in a page, check a port
 * row by its port number, and validate the page inside a shown form. They then assert on the
 * platform's Ethernet settings and adapter selection. EditorHost stands in for the property grid,
 * so the ECU port editor can run without a user.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using torneTec.Common.Types.DataGridTreeView;
using torneTec.InterfaceDefinitions.PlatformManagement.Util;
using torneTec.PlatformManagement.Automation;
using torneTec.PlatformObjects;
using torneTec.PlatformObjects.GSI2;
using torneTec.PlatformObjects.GSI2.Interfaces;
using Xunit;

namespace GSI2Tests
{
    /// <summary>Hardware discovery through the native stand-in, and the interface selection that
    /// shows it: the configure wizard's page, the ECU address editor and the general settings.</summary>
    public class InterfaceSelectionTests : IDisposable
    {
        private readonly GSI2Platform platform = new GSI2Platform();
        /// <summary>
        /// Path.GetTempFileName already creates the empty file, so Dispose can delete it whether or
        /// not UseUnits ran.
        /// </summary>
        private readonly string unitsFile = Path.GetTempFileName();

        public void Dispose()
        {
            // Clearing the variable matters because it is process-wide: a test that skips UseUnits
            // would otherwise read a deleted file left over from an earlier test.
            Environment.SetEnvironmentVariable("DSGSI_UNITS_FILE", null);
            File.Delete(unitsFile);
        }

        /// <summary>
        /// Writes one line per argument. As the tests use it, a "unit" line gives two numbers, a
        /// name, an address and a mask, with an optional "refuse" at the end. Each "port" line
        /// after it gives a port number, a protocol and a 0 or 1 flag.
        /// </summary>
        private void UseUnits(params string[] lines)
        {
            File.WriteAllLines(unitsFile, lines);
            Environment.SetEnvironmentVariable("DSGSI_UNITS_FILE", unitsFile);
        }

        /// <summary>
        /// Walks depth first and yields each child before its own descendants, so controls nested
        /// at any depth in panels are found.
        /// </summary>
        private static IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control inner in AllControls(child))
                    yield return inner;
            }
        }

        private static DataGridTreeView Tree(Control parent)
        {
            // Single throws unless exactly one tree exists, so this also checks that the page
            // holds just one.
            return AllControls(parent).OfType<DataGridTreeView>().Single();
        }

        private GSI2InterfaceSelectionWizardPage ConfigurePage()
        {
            // Takes the first page offered for configuration; the cast throws if that page is of
            // another type.
            return (GSI2InterfaceSelectionWizardPage)platform.ProvideWizardPages(WizardPurpose.Configure, 0)[0];
        }

        /// <summary>Shows the page in a wizard whose OK validates it, as the example host does.</summary>
        private static void Validate(Control page)
        {
            // The page is hosted in a shown form, and ValidateChildren with no constraints
            // validates every child. The validation handlers of the page are what apply the
            // checked port. Disposing the form also disposes the page.
            using (Form wizard = new Form())
            {
                wizard.Controls.Add(page);
                wizard.Show();
                wizard.ValidateChildren(ValidationConstraints.None);
            }
        }

        private static DataGridTreeViewNode PortNode(DataGridTreeView tree, int port)
        {
            // Rows whose Tag is not hardware info are skipped. Single fails the test if no port
            // row, or more than one, has that port.
            return tree.Rows.Cast<DataGridTreeViewNode>().Single(node => node.Tag is IGSI2HardwareInterfaceInfo info && info.Port == port);
        }

        [Fact]
        public void DiscoveryListsOneEntryPerPortSortedByAddressAndPort()
        {
            // Five units are listed, but only three should come back: the one with 900 as its
            // second field and the one marked refuse are left out. The result is sorted by
            // address, then port, whatever the file order. For example, 5556 is written before
            // 5555 in the file but comes after it.
            UseUnits(
                "unit 853 7001 Bench 192.168.50.5 255.255.0.0",
                "port 5556 TCP 0",
                "port 5555 UDP 1",
                "unit 853 7002 Rig 10.40.3.17 255.0.0.0",
                "port 30000 TCP 1",
                "unit 853 7005 Desk 127.0.8.2 255.0.0.0",
                "port 4002 UDP 1",
                "unit 900 7003 OtherKind 127.0.0.4 255.0.0.0",
                "port 4000 UDP 1",
                "unit 853 7004 Busy 127.0.0.5 255.0.0.0 refuse",
                "port 4001 UDP 1");

            List<IGSI2HardwareInterfaceInfo> hardware = platform.HardwareInfoProvider.GetAvailableHardware();

            Assert.Equal(new[] { "10.40.3.17:30000", "127.0.8.2:4002", "192.168.50.5:5555", "192.168.50.5:5556" }, hardware.Select(info => info.IPAddress + ":" + info.Port));
            IGSI2HardwareInterfaceInfo tcpPort = hardware[3];
            Assert.Equal(EthernetProtocol.TCP, tcpPort.Protocol);
            Assert.Equal("255.255.0.0", tcpPort.SubnetMask);
            Assert.False(tcpPort.PortAvailable);
            Assert.Equal("Bench", tcpPort.Name);
            Assert.Equal("7001", tcpPort.SerialNumber);
            Assert.Equal(EthernetProtocol.UDP, hardware[2].Protocol);
            Assert.True(hardware[2].PortAvailable);
        }

        [Fact]
        public void DiscoveryRetriesWithTheCountThatTheUnitsNeed()
        {
            UseUnits(Enumerable.Range(1, 7).SelectMany(unit => new[] { $"unit 853 {unit} Unit{unit} 127.0.1.{unit} 255.0.0.0", "port 5555 UDP 1" }).ToArray());

            List<IGSI2HardwareInterfaceInfo> hardware = platform.HardwareInfoProvider.GetAvailableHardware();

            Assert.Equal(Enumerable.Range(1, 7).Select(unit => "Unit" + unit), hardware.Select(info => info.Name));
        }

        [Fact]
        public void WizardPageAppliesTheCheckedPortWhenValidated()
        {
            // No units file is set here. Port 5555 starts checked because it is the platform's
            // current ECU port.
            GSI2InterfaceSelectionWizardPage page = ConfigurePage();
            DataGridTreeView tree = Tree(page);
            Assert.True(PortNode(tree, 5555).Checked);

            PortNode(tree, 30000).Checked = true;
            // The checked TCP port 30000 reaches the settings through validation, together with
            // its unit's address and the adapter that serves it.
            Validate(page);

            Assert.Equal(EthernetProtocol.TCP, platform.EthernetSettings.EthernetProtocol);
            Assert.Equal("127.0.0.3", platform.GSI2EthernetSettings.ECUIPAddress);
            Assert.Equal(30000, platform.GSI2EthernetSettings.ECUPort);
            Assert.Equal("127.0.0.1", platform.NetworkAdapterSelection.SelectedAdapter);
        }

        [Fact]
        public void CheckingAPortUnchecksTheOtherAndUncheckingLeavesNoSelection()
        {
            GSI2InterfaceSelectionWizardPage page = ConfigurePage();
            DataGridTreeView tree = Tree(page);
            // Checking one port row unchecks the other, so at most one port is selected at a time.
            PortNode(tree, 30000).Checked = true;
            Assert.False(PortNode(tree, 5555).Checked);
            Assert.Equal(30000, AllControls(page).OfType<GSI2InterfaceSelectionControl>().Single().GetSelectedInterface().Port);

            PortNode(tree, 30000).Checked = false;
            Validate(page);

            Assert.Equal("127.0.0.2", platform.GSI2EthernetSettings.ECUIPAddress);
            Assert.Equal(5555, platform.GSI2EthernetSettings.ECUPort);
        }

        [Fact]
        public void UnitInTheSubnetOfAnAdapterSelectsThatAdapter()
        {
            UnicastIPAddressInformation adapter = NetworkInterface.GetAllNetworkInterfaces()
                .Where(networkInterface => networkInterface.OperationalStatus == OperationalStatus.Up && networkInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(networkInterface => networkInterface.GetIPProperties().UnicastAddresses)
                .FirstOrDefault(address => address.Address.AddressFamily == AddressFamily.InterNetwork && !System.Net.IPAddress.IsLoopback(address.Address));
            if (adapter == null)
            {
                Console.WriteLine("This machine has no up, non-loopback IPv4 adapter: the loopback adapter is checked instead.");
            }
            byte[] address = adapter == null ? new byte[] { 127, 0, 0, 1 } : adapter.Address.GetAddressBytes();
            byte[] mask = adapter == null ? new byte[] { 255, 0, 0, 0 } : adapter.IPv4Mask.GetAddressBytes();
            byte[] unit = (byte[])address.Clone();
            unit[3] = (byte)((address[3] & mask[3]) | ((address[3] + 1) & ~mask[3]));
            UseUnits($"unit 853 7006 Lab {new System.Net.IPAddress(unit)} {new System.Net.IPAddress(mask)}", "port 5600 UDP 1");

            GSI2InterfaceSelectionWizardPage page = ConfigurePage();
            PortNode(Tree(page), 5600).Checked = true;
            Validate(page);

            // The adapter whose subnet holds the unit must be chosen, so its own address is
            // expected, not the unit's.
            Assert.Equal(new System.Net.IPAddress(address).ToString(), platform.NetworkAdapterSelection.SelectedAdapter);
        }

        [Fact]
        public void CurrentInterfaceThatNoUnitHasIsAddedAtTheTopAndChecked()
        {
            platform.GSI2EthernetSettings.ECUIPAddress = "192.0.2.10";
            GSI2InterfaceSelectionWizardPage page = ConfigurePage();
            DataGridTreeView tree = Tree(page);

            DataGridTreeViewNode unit = tree.Nodes[0];
            Assert.Equal("Selected interface", unit.Cells[0].Value);
            Assert.True(unit.DefaultCellStyle.Font.Italic);
            Assert.Equal(SystemColors.GrayText, unit.DefaultCellStyle.ForeColor);
            Assert.True(unit.Nodes[0].Checked);
            // Index counts rows: the added unit is row 0, so its port is row 1. The seven rows
            // include the added unit and its port.
            Assert.Equal(1, unit.Nodes[0].Index);
            Assert.Equal(7, tree.Rows.Count);
        }

        [Fact]
        public void EditorAppliesTheCheckedPortOnOkOnly()
        {
            // The ECUPort property must name this editor for the grid to use it. EditorHost acts
            // as both the context and the dialog service.
            PropertyDescriptor portProperty = TypeDescriptor.GetProperties(platform.GSI2EthernetSettings)["ECUPort"];
            Assert.IsType<GSI2InterfaceSelectionUIEditor>(portProperty.GetEditor(typeof(System.Drawing.Design.UITypeEditor)));
            GSI2InterfaceSelectionUIEditor editor = new GSI2InterfaceSelectionUIEditor();

            EditorHost cancel = new EditorHost(platform.GSI2EthernetSettings, portProperty, DialogResult.Cancel);
            // On Cancel, the value passed in comes back unchanged and the ECU address is not
            // touched, even though port 30000 was checked in the dialog.
            Assert.Equal(5555, editor.EditValue(cancel, cancel, 5555));
            Assert.Equal("GSI2 interface selection", cancel.Caption);
            Assert.Equal("127.0.0.2", platform.GSI2EthernetSettings.ECUIPAddress);

            EditorHost ok = new EditorHost(platform.GSI2EthernetSettings, portProperty, DialogResult.OK);
            // On OK, the checked port is returned, and the ECU address of its unit is written into
            // the edited settings object.
            Assert.Equal(30000, editor.EditValue(ok, ok, 5555));
            Assert.Equal("127.0.0.3", platform.GSI2EthernetSettings.ECUIPAddress);
        }

        [Fact]
        public void StartUnpluggedIsWrittenOnlyWhileDisconnected()
        {
            // The same settings object is read through the automation interface, while the display
            // name is read through the grid-facing property.
            IPmXCPonEthernetGeneralSettings general = ((IPmGSI2Platform)platform).GeneralSettings;
            Assert.Equal("Start unplugged", TypeDescriptor.GetProperties(platform.GeneralSettings)["StartUnplugged"].DisplayName);
            general.StartUnplugged = true;
            Assert.True(general.StartUnplugged);

            ((IPmGSI2Platform)platform).Connect();
            // While connected, the automation setter throws a COMException, and the value stays
            // true.
            Assert.Throws<COMException>(() => general.StartUnplugged = false);
            Assert.True(platform.GeneralSettings.StartUnplugged);
        }

        /// <summary>What the property grid hands an editor: the context and the dialog service,
        /// whose user checks port 30000 and answers with the given button.</summary>
        private class EditorHost : ITypeDescriptorContext, IWindowsFormsEditorService
        {
            /// <summary>
            /// The fixed button that ShowDialog returns, so no dialog is ever shown to a user.
            /// </summary>
            private readonly DialogResult answer;

            public EditorHost(object instance, PropertyDescriptor property, DialogResult answer)
            {
                Instance = instance;
                PropertyDescriptor = property;
                this.answer = answer;
            }

            public string Caption { get; private set; }
            public object Instance { get; }
            public PropertyDescriptor PropertyDescriptor { get; }
            public IContainer Container { get { return null; } }

            public object GetService(Type serviceType)
            {
                // Serves only the dialog service, as itself; any other service request gets null.
                return serviceType == typeof(IWindowsFormsEditorService) ? this : null;
            }

            public DialogResult ShowDialog(Form dialog)
            {
                // Records the caption for the test, then checks port 30000 in the dialog's tree as
                // a user would before answering.
                Caption = dialog.Text;
                PortNode(Tree(dialog), 30000).Checked = true;
                return answer;
            }

            /// <summary>
            /// Always allows the component change, and the notification that follows does nothing.
            /// </summary>
            public bool OnComponentChanging() { return true; }
            public void OnComponentChanged() { }
            public void CloseDropDown() { }
            public void DropDownControl(Control control) { }
        }
    }
}
