namespace torneTec.PlatformObjects.Properties {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources {
        
        private static System.Resources.ResourceManager resourceMan;
        
        private static System.Globalization.CultureInfo resourceCulture;
        
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("torneTec.PlatformObjects.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string Cat_EthernetSettings {
            get {
                return ResourceManager.GetString("Cat_EthernetSettings", resourceCulture);
            }
        }

        internal static string Cat_GSI2EthernetSettings {
            get {
                return ResourceManager.GetString("Cat_GSI2EthernetSettings", resourceCulture);
            }
        }
        
        internal static string Cat_GSI2InstanceSelection {
            get {
                return ResourceManager.GetString("Cat_GSI2InstanceSelection", resourceCulture);
            }
        }
        
        internal static string Cat_GSI2Settings {
            get {
                return ResourceManager.GetString("Cat_GSI2Settings", resourceCulture);
            }
        }
        
        internal static string Cat_NetworkAdapterSelection {
            get {
                return ResourceManager.GetString("Cat_NetworkAdapterSelection", resourceCulture);
            }
        }
        
        internal static string Cat_TLLogging {
            get {
                return ResourceManager.GetString("Cat_TLLogging", resourceCulture);
            }
        }
        
        internal static string Cat_TranportLayerSettings {
            get {
                return ResourceManager.GetString("Cat_TranportLayerSettings", resourceCulture);
            }
        }
        
        internal static string COMMS_THREAD_PRIO_descr {
            get {
                return ResourceManager.GetString("COMMS_THREAD_PRIO_descr", resourceCulture);
            }
        }
        
        internal static string COMMS_THREAD_PRIO_name {
            get {
                return ResourceManager.GetString("COMMS_THREAD_PRIO_name", resourceCulture);
            }
        }
        
        internal static string ETH_MSG_BUF_SIZ_descr {
            get {
                return ResourceManager.GetString("ETH_MSG_BUF_SIZ_descr", resourceCulture);
            }
        }
        
        internal static string ETH_MSG_BUF_SIZ_name {
            get {
                return ResourceManager.GetString("ETH_MSG_BUF_SIZ_name", resourceCulture);
            }
        }
        
        internal static string ETH_PROTOCOL_descr {
            get {
                return ResourceManager.GetString("ETH_PROTOCOL_descr", resourceCulture);
            }
        }
        
        internal static string ETH_PROTOCOL_name {
            get {
                return ResourceManager.GetString("ETH_PROTOCOL_name", resourceCulture);
            }
        }
        
        internal static string ETH_RX_BUF_SIZ_descr {
            get {
                return ResourceManager.GetString("ETH_RX_BUF_SIZ_descr", resourceCulture);
            }
        }
        
        internal static string ETH_RX_BUF_SIZ_name {
            get {
                return ResourceManager.GetString("ETH_RX_BUF_SIZ_name", resourceCulture);
            }
        }
        
        internal static string ETH_TX_BUF_SIZ_descr {
            get {
                return ResourceManager.GetString("ETH_TX_BUF_SIZ_descr", resourceCulture);
            }
        }
        
        internal static string ETH_TX_BUF_SIZ_name {
            get {
                return ResourceManager.GetString("ETH_TX_BUF_SIZ_name", resourceCulture);
            }
        }
        
        internal static string GSI2_CONFIG_CHECK_DTATE_descr {
            get {
                return ResourceManager.GetString("GSI2_CONFIG_CHECK_DTATE_descr", resourceCulture);
            }
        }
        
        internal static string GSI2_CONFIG_CHECK_DTATE_name {
            get {
                return ResourceManager.GetString("GSI2_CONFIG_CHECK_DTATE_name", resourceCulture);
            }
        }
        
        internal static string IDS_DESCRIPTION_PREFERRED_INTERNET_PROTOCOL {
            get {
                return ResourceManager.GetString("IDS_DESCRIPTION_PREFERRED_INTERNET_PROTOCOL", resourceCulture);
            }
        }
        
        internal static string IDS_DISPLAY_NAME_PREFERRED_INTERNET_PROTOCOL {
            get {
                return ResourceManager.GetString("IDS_DISPLAY_NAME_PREFERRED_INTERNET_PROTOCOL", resourceCulture);
            }
        }
        
        internal static string IDS_EXCEPT_PREFERRED_INTERNET_PROTOCOL_NOT_WRITEABLE {
            get {
                return ResourceManager.GetString("IDS_EXCEPT_PREFERRED_INTERNET_PROTOCOL_NOT_WRITEABLE", resourceCulture);
            }
        }
        
        internal static string IDS_GSI2InterfaceSelection_CancelButtonText {
            get {
                return ResourceManager.GetString("IDS_GSI2InterfaceSelection_CancelButtonText", resourceCulture);
            }
        }
        
        internal static string IDS_GSI2InterfaceSelection_Caption {
            get {
                return ResourceManager.GetString("IDS_GSI2InterfaceSelection_Caption", resourceCulture);
            }
        }
        
        internal static string IDS_GSI2InterfaceSelection_ColumnCaption_HostName {
            get {
                return ResourceManager.GetString("IDS_GSI2InterfaceSelection_ColumnCaption_HostName", resourceCulture);
            }
        }
        
        internal static string IDS_GSI2InterfaceSelection_ColumnCaption_IPAddress {
            get {
                return ResourceManager.GetString("IDS_GSI2InterfaceSelection_ColumnCaption_IPAddress", resourceCulture);
            }
        }
        
        internal static string IDS_GSI2InterfaceSelection_ColumnCaption_Name {
            get {
                return ResourceManager.GetString("IDS_GSI2InterfaceSelection_ColumnCaption_Name", resourceCulture);
            }
        }
        
        internal static string IDS_GSI2InterfaceSelection_ColumnCaption_Protocol {
            get {
                return ResourceManager.GetString("IDS_GSI2InterfaceSelection_ColumnCaption_Protocol", resourceCulture);
            }
        }
        
        internal static string IDS_GSI2InterfaceSelection_ColumnCaption_SerialNumber {
            get {
                return ResourceManager.GetString("IDS_GSI2InterfaceSelection_ColumnCaption_SerialNumber", resourceCulture);
            }
        }
        
        internal static string IDS_GSI2InterfaceSelection_OKButtonText {
            get {
                return ResourceManager.GetString("IDS_GSI2InterfaceSelection_OKButtonText", resourceCulture);
            }
        }
        
        internal static string IDS_GSI2InterfaceSelection_PortNameText {
            get {
                return ResourceManager.GetString("IDS_GSI2InterfaceSelection_PortNameText", resourceCulture);
            }
        }
        
        internal static string IDS_GSI2InterfaceSelection_SelectedInterfaceText {
            get {
                return ResourceManager.GetString("IDS_GSI2InterfaceSelection_SelectedInterfaceText", resourceCulture);
            }
        }
        
        internal static string IP_ADDRESS_REMOTE_descr {
            get {
                return ResourceManager.GetString("IP_ADDRESS_REMOTE_descr", resourceCulture);
            }
        }
        
        internal static string IP_ADDRESS_REMOTE_name {
            get {
                return ResourceManager.GetString("IP_ADDRESS_REMOTE_name", resourceCulture);
            }
        }
        
        internal static System.Drawing.Icon NodeIcon_GSI2 {
            get {
                object obj = ResourceManager.GetObject("NodeIcon_GSI2", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon NodeIcon_Port {
            get {
                object obj = ResourceManager.GetObject("NodeIcon_Port", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static string PORT_REMOTE_descr {
            get {
                return ResourceManager.GetString("PORT_REMOTE_descr", resourceCulture);
            }
        }
        
        internal static string PORT_REMOTE_name {
            get {
                return ResourceManager.GetString("PORT_REMOTE_name", resourceCulture);
            }
        }
        
        internal static string XCP_START_UNPLUGGED_DESCRIPTION {
            get {
                return ResourceManager.GetString("XCP_START_UNPLUGGED_DESCRIPTION", resourceCulture);
            }
        }
        
        internal static string XCP_START_UNPLUGGED_NAME {
            get {
                return ResourceManager.GetString("XCP_START_UNPLUGGED_NAME", resourceCulture);
            }
        }
    }
}
