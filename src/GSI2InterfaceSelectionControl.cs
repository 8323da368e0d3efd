using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using torneTec.PlatformObjects.GSI2.Interfaces;
using torneTec.Common.Types.DataGridTreeView;
using torneTec.PlatformObjects.Properties;
using torneTec.PlatformManagement.Foundation.Utils;
using torneTec.PlatformObjects.Common.Resources;
using torneTec.PlatformObjects.Common.Enums;

namespace torneTec.PlatformObjects.GSI2
{
    /// <summary>
    /// A <see cref="UserControl"/> which supports the selection of a GSI2
    /// hardware interface, e.g. for the PHS U.I.
    /// </summary>
    public class GSI2InterfaceSelectionControl : UserControl
    {
        /// <summary>
        /// Used internally to find available hardware interfaces.
        /// </summary>
        private IGSI2HardwareInfoProvider hardwareInfoProvider = null;

        /// <summary>
        /// Where to store the checked row (a.k.a. GSI 2 interface port).
        /// </summary>
        private DataGridTreeViewNode checkedNode = null;

        /// <summary>
        /// The italic font of the rows that show a selection not found on this machine; one for
        /// each rebuild, disposed at the next one and with this control.
        /// </summary>
        private Font missingNodeFont = null;

        private System.ComponentModel.IContainer components;
        private DataGridTreeView m_SelectionDataTreeView;
        private System.Windows.Forms.Button m_LoadHostNamesButton;
        private System.Windows.Forms.ImageList m_ImageList;

        /// <summary>
        /// Constructs a default instance of <see cref="GSI2InterfaceSelectionControl"/>.
        /// </summary>
        public GSI2InterfaceSelectionControl()
        {
            InitializeComponent();

            // *** Add table colums ***
            int columnIndex = m_SelectionDataTreeView.Columns.Add(new DataGridTreeViewColumn());
            m_SelectionDataTreeView.Columns[columnIndex].Name = Resources.IDS_GSI2InterfaceSelection_ColumnCaption_Name;
            m_SelectionDataTreeView.Columns[columnIndex].HeaderText = Resources.IDS_GSI2InterfaceSelection_ColumnCaption_Name;
            m_SelectionDataTreeView.Columns[columnIndex].FillWeight = 175F;

            columnIndex
                = m_SelectionDataTreeView.Columns.Add(
                    Resources.IDS_GSI2InterfaceSelection_ColumnCaption_IPAddress, Resources.IDS_GSI2InterfaceSelection_ColumnCaption_IPAddress);
            m_SelectionDataTreeView.Columns[columnIndex].FillWeight = 100F;

            columnIndex
               = m_SelectionDataTreeView.Columns.Add(
                   Resources.IDS_GSI2InterfaceSelection_ColumnCaption_HostName, Resources.IDS_GSI2InterfaceSelection_ColumnCaption_HostName);
            m_SelectionDataTreeView.Columns[columnIndex].FillWeight = 100F;

            columnIndex
                = m_SelectionDataTreeView.Columns.Add(
                    Resources.IDS_GSI2InterfaceSelection_ColumnCaption_Protocol, Resources.IDS_GSI2InterfaceSelection_ColumnCaption_Protocol);
            m_SelectionDataTreeView.Columns[columnIndex].FillWeight = 100F;

            columnIndex
                = m_SelectionDataTreeView.Columns.Add(
                    Resources.IDS_GSI2InterfaceSelection_ColumnCaption_SerialNumber,
                    Resources.IDS_GSI2InterfaceSelection_ColumnCaption_SerialNumber);
            m_SelectionDataTreeView.Columns[columnIndex].FillWeight = 100F;

            foreach (DataGridViewColumn column in m_SelectionDataTreeView.Columns)
            {
                column.ReadOnly = true;
                column.SortMode = DataGridViewColumnSortMode.NotSortable;
            }

            // Insertion order must match the Images enum values used for ImageIndex, with the unit
            // icon first and the port icon second.
            m_ImageList.Images.Add(Resources.NodeIcon_GSI2);
            m_ImageList.Images.Add(Resources.NodeIcon_Port);

            // Set the default checked node
            checkedNode = null;
        }

        /// <summary>
        /// Initializes this <see cref="GSI2InterfaceSelectionControl"/>'s internal state with
        /// the given GSI2 <see cref="IGSI2HardwareInterfaceInfo"/> object.
        /// </summary>
        /// <param name="currentSelection">An object made up for containing an
        /// initial hardware interface as well as possibly multiple other available
        /// hardware interfaces.</param>
        /// <param name="considerHostNames">Indicates whether to consider the current host
        /// names in the initialization or not.</param>
        private void InitData_Internal(IGSI2HardwareInterfaceInfo currentSelection, bool considerHostNames)
        {
            // Rebuilds the whole tree from scratch, so the checked state is reset before the nodes
            // are repopulated.
            checkedNode = null;
            m_SelectionDataTreeView.Nodes.Clear();

            bool isCurrentSelectionDetectable = false;
            if (null != currentSelection)
            {
                String currentIpAddress = currentSelection.IPAddress;
                // Can normalise the address through the ref argument; the normalised form is
                // written back to the selection so the later equality checks match. A value that
                // is not a valid IP address is treated as a host name.
                isCurrentSelectionDetectable = NetworkClientsHelper.IsValidIpAddress(ref currentIpAddress);
                if (isCurrentSelectionDetectable &&
                    (currentSelection.IPAddress != currentIpAddress))
                {
                    currentSelection.IPAddress = currentIpAddress;
                }
            }

            // Queries the hardware again on each rebuild, so nodes reflect the current attachment
            // state.
            List<IGSI2HardwareInterfaceInfo> hardwareList = hardwareInfoProvider.GetAvailableHardware();
            Dictionary<string, string> hostNameDict = new Dictionary<string, string>();
            Dictionary<string, DataGridTreeViewNode> nodeDictForAutomationDevice = new Dictionary<string, DataGridTreeViewNode>();
            Dictionary<string, DataGridTreeViewNode> nodeDictForHostName = new Dictionary<string, DataGridTreeViewNode>();

            foreach (IGSI2HardwareInterfaceInfo hardwareInfo in hardwareList)
            {
                DataGridTreeViewNode interfaceNode = null;
                string hostName = string.Empty;

                // Determine the current host name for the interface if it must be respected
                if (considerHostNames)
                {
                    // Caches lookups per address, because several port entries share one address
                    // and each lookup can be slow.
                    if (!hostNameDict.ContainsKey(hardwareInfo.IPAddress))
                    {
                        hostNameDict[hardwareInfo.IPAddress] = GSI2AvailableHardwareHelper.IpAddressToHostName(hardwareInfo.IPAddress);
                    }
                    hostName = hostNameDict[hardwareInfo.IPAddress];
                }

                // Add the interface node and the respective ports nodes
                if (nodeDictForAutomationDevice.ContainsKey(hardwareInfo.IPAddress))
                {
                    interfaceNode = nodeDictForAutomationDevice[hardwareInfo.IPAddress];
                }
                else
                {
                    interfaceNode = AddInterfaceNode(hardwareInfo, hardwareInfo.IPAddress, hostName);
                    interfaceNode.ImageIndex = (int)Images.GSI2;
                    interfaceNode.ShowCheckBox = false;
                    interfaceNode.Checked = false;
                    interfaceNode.Tag = null;
                    nodeDictForAutomationDevice.Add(hardwareInfo.IPAddress, interfaceNode);

                    // Where several units resolve to the same host name, the first one keeps it.
                    if (string.Empty != hostName && !nodeDictForHostName.ContainsKey(hostName))
                    {
                        nodeDictForHostName.Add(hostName, interfaceNode);
                    }
                }

                DataGridTreeViewNode portNode = AddPortNode(interfaceNode, hardwareInfo);
                portNode.ImageIndex = (int)Images.Port;
                portNode.ShowCheckBox = true;
                portNode.Checked = false;
                portNode.Tag = hardwareInfo;

                if (currentSelection != null)
                {
                    // A selection that is an address matches by IP; one that is a host name
                    // matches only when names were resolved and the resolved name is the same.
                    if ((isCurrentSelectionDetectable && (currentSelection.IPAddress == hardwareInfo.IPAddress))
                        || (!isCurrentSelectionDetectable && (string.Empty != hostName) && (currentSelection.IPAddress == hostName)))
                    {
                        if ((currentSelection.Port == hardwareInfo.Port)
                            && (currentSelection.Protocol == hardwareInfo.Protocol))
                        {
                            portNode.Checked = true;
                            checkedNode = portNode;
                        }
                    }
                }
            }

            // Evaluate currentSelection:
            // - If currentSelection was not found on this machine (--> is not part of hardwareList)
            //   and does not address the local host
            //   --> then add the missing interface and port nodes and select the port node as "checked"...
            if ((null != currentSelection) && (null == checkedNode)
                && !GSI2AvailableHardwareHelper.IsLocalHostIPAddress(currentSelection.IPAddress))
            {
                missingNodeFont?.Dispose();
                missingNodeFont = new Font(m_SelectionDataTreeView.Font, m_SelectionDataTreeView.Font.Style | FontStyle.Italic);

                // missing AutomationDevice: must be _created_ ...
                DataGridTreeViewNode interfaceNode = null;
                if (nodeDictForAutomationDevice.ContainsKey(currentSelection.IPAddress))
                {
                    interfaceNode = nodeDictForAutomationDevice[currentSelection.IPAddress];
                }
                else if (nodeDictForHostName.ContainsKey(currentSelection.IPAddress))
                {
                    interfaceNode = nodeDictForHostName[currentSelection.IPAddress];
                }
                else
                {
                    // Placeholder or empty names are replaced before display; this changes the
                    // caller's selection object.
                    if (Common.Resources.CommonResources.IDS_DEFAULT_VALUE == currentSelection.Name || string.Empty == currentSelection.Name)
                    {
                        currentSelection.Name = Resources.IDS_GSI2InterfaceSelection_SelectedInterfaceText;
                    }
                    if (isCurrentSelectionDetectable)
                    {
                        // The selection goes into the address column or the host-name column,
                        // depending on whether it parsed as an IP address.
                        interfaceNode = InsertInterfaceNode(0, currentSelection, currentSelection.IPAddress, string.Empty);
                    }
                    else
                    {
                        interfaceNode = InsertInterfaceNode(0, currentSelection, string.Empty, currentSelection.IPAddress);
                    }
                    interfaceNode.ImageIndex = (int)Images.GSI2;
                    interfaceNode.ShowCheckBox = false;
                    interfaceNode.Checked = false;
                    interfaceNode.Tag = null;

                    interfaceNode.DefaultCellStyle.Font = missingNodeFont;
                    interfaceNode.DefaultCellStyle.ForeColor = SystemColors.GrayText;
                }

                // ... as well as the missing port node ...
                DataGridTreeViewNode missingPortNode = InsertPortNode(interfaceNode, 0, currentSelection);
                missingPortNode.ImageIndex = (int)Images.Port;
                missingPortNode.ShowCheckBox = true;
                missingPortNode.Checked = true;
                missingPortNode.Tag = currentSelection;

                missingPortNode.DefaultCellStyle.Font = missingNodeFont;
                missingPortNode.DefaultCellStyle.ForeColor = SystemColors.GrayText;

                // Make the missing port node the checked node again
                checkedNode = missingPortNode;
            }

            m_SelectionDataTreeView.ExpandAll();

            if (null != checkedNode)
            {
                // Moving the current cell scrolls the tree so the checked port is visible.
                m_SelectionDataTreeView.CurrentCell = checkedNode.Cells[(int)SelectionDataGridTreeViewColumns.Name];
                checkedNode.Selected = true;
            }
        }

        /// <summary>
        /// Initializes this <see cref="GSI2InterfaceSelectionControl"/>'s internal state with
        /// the given GSI2 <see cref="IGSI2HardwareInterfaceInfo"/> object.
        /// </summary>
        /// <param name="hardwareInfoProvider">A provider for available hardware interfaces
        /// (i.e. <see cref="IGSI2HardwareInterfaceInfo"/> objects).</param>
        /// <param name="currentSelection">An object made up for containing an
        /// initial hardware interface as well as possibly multiple other available
        /// hardware interfaces.</param>
        public void InitData(IGSI2HardwareInfoProvider hardwareInfoProvider, IGSI2HardwareInterfaceInfo currentSelection)
        {
            // Throws ArgumentException, not ArgumentNullException, on null.
            this.hardwareInfoProvider
                = hardwareInfoProvider ?? throw new ArgumentException("hardwareInfoProvider");

            InitData_Internal(currentSelection, false);
        }

        /// <summary>
        /// Fetches the host names for the known network devices and supplement the information.
        /// </summary>
        /// <param name="sender">Unused.</param>
        /// <param name="e">Unused.</param>
        private void LoadHostNamesButton_Click(object sender, EventArgs e)
        {
            // The rebuild can block on name resolution, so a wait cursor is shown for its
            // duration.
            Cursor oldCursor = Cursor;
            Cursor = Cursors.WaitCursor;

            // Passes the current check through the rebuild so the selection survives it.
            InitData_Internal(GetSelectedInterface(), true);

            Cursor = oldCursor;
        }

        /// <summary>
        /// Returns the selected GSI2 hardware interface.
        /// </summary>
        /// <returns>The selected interface or null of nothing has been selected so far.</returns>
        public IGSI2HardwareInterfaceInfo GetSelectedInterface()
        {
            // The Tag of a port node holds its IGSI2HardwareInterfaceInfo, while unit nodes carry
            // a null Tag.
            if (null != checkedNode)
            {
                // The port node has the interface info associated with it
                return (IGSI2HardwareInterfaceInfo)checkedNode.Tag;
            }

            return null;
        }

        /// <summary>
        /// It controls the change of checkbox within the <see cref="DataGridTreeView"/> control.
        /// </summary>
        /// <param name="sender">Unused.</param>
        /// <param name="e">The event arguments.</param>
        private void SelectionDataTreeView_AfterCheck(object sender, DataGridTreeViewNodeEventArgs e)
        {
            // One port is selected: checking a port unchecks the one checked before, and
            // unchecking the checked port leaves no selection.
            if (e.Node.Checked)
            {
                DataGridTreeViewNode previousNode = checkedNode;
                checkedNode = e.Node;
                if (null != previousNode && previousNode != e.Node)
                {
                    previousNode.Checked = false;
                }
            }
            else if (e.Node == checkedNode)
            {
                checkedNode = null;
            }
        }

        private DataGridTreeViewNode AddInterfaceNode(IGSI2HardwareInterfaceInfo hardwareInfo, string ipAddress, string hostName)
        {
            // The Protocol cell stays null for unit rows; placeholders stand in for an empty
            // address or host name.
            return m_SelectionDataTreeView.Nodes.Add(
                            new object[] {
                                hardwareInfo.Name,
                                string.Empty == ipAddress ? Common.Resources.CommonResources.IDS_DEFAULT_VALUE : ipAddress,
                                string.Empty == hostName ? Common.Resources.CommonResources.IDS_DEFAULT_VALUE : hostName,
                                null,
                                hardwareInfo.SerialNumber
                            });
        }

        private DataGridTreeViewNode InsertInterfaceNode(int index, IGSI2HardwareInterfaceInfo hardwareInfo, string ipAddress, string hostName)
        {
            return m_SelectionDataTreeView.Nodes.Insert(index,
                            new object[] {
                                hardwareInfo.Name,
                                string.Empty == ipAddress ? Common.Resources.CommonResources.IDS_DEFAULT_VALUE : ipAddress,
                                string.Empty == hostName ? Common.Resources.CommonResources.IDS_DEFAULT_VALUE : hostName,
                                null,
                                hardwareInfo.SerialNumber
                            });
        }

        private DataGridTreeViewNode AddPortNode(DataGridTreeViewNode interfaceNode, IGSI2HardwareInterfaceInfo hardwareInfo)
        {
            // Port rows fill only the name and Protocol cells; the address, host and serial come
            // from the parent unit row.
            return interfaceNode.Nodes.Add(
                                new object[] {
                                    string.Format("{0}: {1}", Resources.IDS_GSI2InterfaceSelection_PortNameText, hardwareInfo.Port),
                                    null,
                                    null,
                                    hardwareInfo.Protocol,
                                    null
                                });
        }

        private DataGridTreeViewNode InsertPortNode(DataGridTreeViewNode interfaceNode, int index, IGSI2HardwareInterfaceInfo hardwareInfo)
        {
            return interfaceNode.Nodes.Insert(index,
                                new object[] {
                                    string.Format("{0}: {1}", Resources.IDS_GSI2InterfaceSelection_PortNameText, hardwareInfo.Port),
                                    null,
                                    null,
                                    hardwareInfo.Protocol,
                                    null
                                });
        }

        /// <summary>
        /// Realizes cleanup of used resources prior to removal of this control instance.
        /// </summary>
        /// <param name="disposing">Flag: set to '<c>true</c>' if the <see cref="IDisposable.Dispose()"/>
        /// method was called; or set to '<c>false</c>' if this method was called
        /// during finalization</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes of this control's member objects that implement the IDisposable
            // interface.
            // N.B. Only access this control's contained child controls in here if the
            // disposing= is true!
            if (disposing && (null != components))
            {
                components.Dispose();
            }
            if (disposing)
            {
                missingNodeFont?.Dispose();
            }

            // delegate to the base class...
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out this control's sub-<see cref="Control">Controls</see>.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            m_SelectionDataTreeView = new DataGridTreeView();
            m_LoadHostNamesButton = new System.Windows.Forms.Button();
            m_ImageList = new System.Windows.Forms.ImageList(components);
            ((System.ComponentModel.ISupportInitialize)(m_SelectionDataTreeView)).BeginInit();
            SuspendLayout();
            // 
            // m_SelectionDataTreeView
            //
            m_SelectionDataTreeView.Anchor
                = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
                | System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Bottom;
            m_SelectionDataTreeView.BackgroundColor = SystemColors.Window;
            m_SelectionDataTreeView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            m_SelectionDataTreeView.CheckBoxes = true;
            m_SelectionDataTreeView.CheckMode = DataGridTreeViewCheckMode.MultiSelfPropagation;
            m_SelectionDataTreeView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            m_SelectionDataTreeView.ImageList = m_ImageList;
            m_SelectionDataTreeView.LineColor = SystemColors.ControlDark;
            m_SelectionDataTreeView.Location = new System.Drawing.Point(0, 0);
            m_SelectionDataTreeView.MultiSelect = false;
            m_SelectionDataTreeView.Name = "m_SelectionDataTreeView";
            m_SelectionDataTreeView.ReadOnly = true;
            m_SelectionDataTreeView.RootCustomCheckMode = default(DataGridTreeViewNodeCustomCheckMode);
            m_SelectionDataTreeView.RowHeadersVisible = false;
            m_SelectionDataTreeView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            m_SelectionDataTreeView.Size = new System.Drawing.Size(150, 118);
            m_SelectionDataTreeView.StandardTab = true;
            m_SelectionDataTreeView.TabIndex = 0;
            m_SelectionDataTreeView.AfterCheck += new EventHandler<DataGridTreeViewNodeEventArgs>(this.SelectionDataTreeView_AfterCheck);
            // 
            // m_LoadHostNamesButton
            //
            m_LoadHostNamesButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            m_LoadHostNamesButton.Location = new System.Drawing.Point(0, 124);
            m_LoadHostNamesButton.Name = "m_LoadHostNamesButton";
            m_LoadHostNamesButton.Size = new System.Drawing.Size(115, 23);
            m_LoadHostNamesButton.TabIndex = 1;
            m_LoadHostNamesButton.Text = "Get host names";
            m_LoadHostNamesButton.UseVisualStyleBackColor = true;
            m_LoadHostNamesButton.Click += new EventHandler(this.LoadHostNamesButton_Click);
            // 
            // m_ImageList
            //
            m_ImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            m_ImageList.ImageSize = new System.Drawing.Size(16, 16);
            m_ImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // GSI2InterfaceSelectionControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(m_SelectionDataTreeView);
            Controls.Add(m_LoadHostNamesButton);
            Name = "GSI2InterfaceSelectionControl";
            ((System.ComponentModel.ISupportInitialize)(m_SelectionDataTreeView)).EndInit();
            ResumeLayout(false);
        }
    }
}
