// Stand-in for the host's XCP, Ethernet and utility helpers that src/ uses: network adapter and
// transport layer instance selection, memory segments with their control and editor, counter and
// timeout rules, log file paths, address checks, the configuration store and the exception log.
// Not the host's code: written from how src/ calls it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib;
using torneTec.PlatformManagement;
using torneTec.PlatformManagement.Automation;
using torneTec.PlatformObjects.XCP;

namespace torneTec.PlatformObjects
{
    public static class ExceptionHandling
    {
        public enum HResults { S_OK = 0 }
    }
}

namespace torneTec.PlatformObjects.Ethernet
{
    /// <summary>An up IPv4 adapter of this machine.</summary>
    public class NetworkAdapter
    {
        private readonly DeviceExtensionBase platform;

        internal NetworkAdapter(DeviceExtensionBase platform, string name, string ipAddress)
        {
            this.platform = platform;
            Name = name;
            IPAddress = ipAddress;
        }

        public string Name { get; }

        public string IPAddress { get; }

        /// <summary>Makes this adapter the one that the platform uses.</summary>
        public void Select()
        {
            platform.SetPropertyValueToDeviceProperties("NetworkAdapter", IPAddress);
        }
    }

    public class NetworkAdapterSelection : IPmNetworkAdapterSelection
    {
        private readonly DeviceExtensionBase platform;

        public NetworkAdapterSelection(DeviceExtensionBase platform)
        {
            this.platform = platform;
        }

        [Browsable(false)]
        public List<NetworkAdapter> AvailableNetworkAdapters
        {
            get
            {
                List<NetworkAdapter> adapters = new List<NetworkAdapter>();
                foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (networkInterface.OperationalStatus != OperationalStatus.Up && networkInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                        continue;
                    foreach (UnicastIPAddressInformation address in networkInterface.GetIPProperties().UnicastAddresses)
                    {
                        if (address.Address.AddressFamily == AddressFamily.InterNetwork)
                            adapters.Add(new NetworkAdapter(platform, networkInterface.Name, address.Address.ToString()));
                    }
                }
                return adapters;
            }
        }

        /// <summary>The IP address of the selected adapter.</summary>
        public string SelectedAdapter
        {
            get { return (string)platform.GetPropertyValueFromDeviceProperty("NetworkAdapter"); }
        }

        public override string ToString()
        {
            return SelectedAdapter;
        }
    }

    public static class IpAddressHelper
    {
        /// <summary>True for an IPv4 or IPv6 address or a DNS host name; <paramref name="stored"/>
        /// is the trimmed value.</summary>
        public static bool IsValidIpAddressOrHostName(string value, out string stored)
        {
            stored = (value ?? string.Empty).Trim();
            string candidate = stored;
            return torneTec.PlatformManagement.Foundation.Utils.NetworkClientsHelper.IsValidIpAddress(ref candidate)
                || torneTec.PlatformManagement.Foundation.Utils.NetworkClientsHelper.IsValidHostName(ref candidate);
        }
    }
}

namespace torneTec.PlatformManagement.Foundation.Utils
{
    public static class NetworkClientsHelper
    {
        /// <summary>True for an IPv4 address in dotted form or an IPv6 address; the address is
        /// written back in canonical form.</summary>
        public static bool IsValidIpAddress(ref string address)
        {
            string text = (address ?? string.Empty).Trim();
            IPAddress parsed;
            bool dottedIPv4 = text.Split('.').Length == 4 && text.All(c => char.IsDigit(c) || c == '.');
            if ((dottedIPv4 || text.Contains(":")) && System.Net.IPAddress.TryParse(text, out parsed))
            {
                address = parsed.ToString();
                return true;
            }
            return false;
        }

        public static bool IsValidHostName(ref string hostName)
        {
            string text = (hostName ?? string.Empty).Trim();
            if (text.Length > 0 && Uri.CheckHostName(text) == UriHostNameType.Dns)
            {
                hostName = text;
                return true;
            }
            return false;
        }
    }
}

namespace torneTec.PlatformManagement
{
    public interface IConfigurationAccess
    {
        int ReadInt32(string path, string key, int defaultValue);
    }

    /// <summary>The host's configuration store: an INI file ([path] sections, key=value lines)
    /// named by the environment variable TORNETEC_CONFIGURATION.</summary>
    public class ConfigurationAccess : IConfigurationAccess
    {
        public const string FileVariable = "TORNETEC_CONFIGURATION";

        public static IConfigurationAccess CreateInstance()
        {
            return new ConfigurationAccess();
        }

        public int ReadInt32(string path, string key, int defaultValue)
        {
            string file = Environment.GetEnvironmentVariable(FileVariable);
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                return defaultValue;
            }
            string section = null;
            foreach (string rawLine in File.ReadAllLines(file))
            {
                string line = rawLine.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2);
                    continue;
                }
                int separator = line.IndexOf('=');
                int value;
                if (separator > 0 && string.Equals(section, path, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(line.Substring(0, separator).Trim(), key, StringComparison.OrdinalIgnoreCase)
                    && int.TryParse(line.Substring(separator + 1).Trim(), out value))
                {
                    return value;
                }
            }
            return defaultValue;
        }
    }
}

namespace torneTec.ExceptionLogger
{
    public interface IUnexpectedExceptionLogger
    {
        void Error(Exception exception);
    }

    public static class UnexpectedExceptionLogFactory
    {
        public static IUnexpectedExceptionLogger CreateLogger()
        {
            return new StandardErrorLogger();
        }

        private class StandardErrorLogger : IUnexpectedExceptionLogger
        {
            public void Error(Exception exception)
            {
                Console.Error.WriteLine(exception);
            }
        }
    }
}

namespace torneTec.PlatformBase
{
    public static class LogFilePathConverter
    {
        /// <summary>The directory that transport layer log files go to by default.</summary>
        public static readonly string DefaultPath = Path.Combine(Path.GetTempPath(), "TransportLayerLogs");

        /// <summary>The text that stands for the default directory.</summary>
        public const string DefaultPathVariable = "%DEFAULT_LOG_DIR%";
    }
}

namespace torneTec.PlatformObjects.Common
{
    public class CalibrationPlatformProtocolLogging : IPmCalibrationPlatformProtocolLogging
    {
        private readonly DeviceExtensionBase platform;

        public CalibrationPlatformProtocolLogging(DeviceExtensionBase platform)
        {
            this.platform = platform;
        }
    }
}

namespace torneTec.PlatformObjects.XCP
{
    public static class EcuImageExtensions
    {
        public static readonly string[] Extensions = { ".hex", ".s19", ".mot" };
    }

    /// <summary>A memory segment as the platform shows it.</summary>
    public class PmMemorySegment
    {
        public PmMemorySegment(string name, uint address, int size)
        {
            Name = name;
            Address = address;
            Size = size;
        }

        public string Name { get; }
        public uint Address { get; }
        public int Size { get; }
    }

    public class PmMemorySegments : IPmMemorySegments
    {
        private readonly DeviceExtensionBase platform;
        private readonly List<PmMemorySegment> segments = new List<PmMemorySegment>();

        public PmMemorySegments(DeviceExtensionBase platform)
        {
            this.platform = platform;
        }

        public IList<PmMemorySegment> Segments
        {
            get { return segments; }
        }

        /// <summary>Reads the segments that the device holds.</summary>
        public void UpdateMemorySegmentsCollection()
        {
            segments.Clear();
            foreach (DeviceMemorySegment segment in ((GSI2Device)platform.Device).MemorySegments)
            {
                segments.Add(new PmMemorySegment(segment.Name, segment.Address, segment.WorkingPage.Length));
            }
        }

        public override string ToString()
        {
            return segments.Count + " segments";
        }
    }

    public class XCPInstance
    {
        public XCPInstance(int transportLayerInstance)
        {
            TransportLayerInstance = transportLayerInstance;
        }

        public int TransportLayerInstance { get; }

        public override string ToString()
        {
            return TransportLayerInstance.ToString();
        }
    }

    public class XCPCounterSettingsInternal : INotifyPropertyChanged
    {
        private readonly DeviceExtensionBase platform;

        public XCPCounterSettingsInternal(DeviceExtensionBase platform)
        {
            this.platform = platform;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool PacketCounterValidation
        {
            get { return 0 != (int)platform.GetPropertyValueFromDeviceProperty("PacketCounterValidation"); }
            set
            {
                platform.CheckDeviceStateDisconnected();
                platform.SetPropertyValueToDeviceProperties("PacketCounterValidation", value ? 1 : 0);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PacketCounterValidation)));
            }
        }
    }

    public static class XCPTimeoutSettings
    {
        /// <summary>Whether the host's configuration lets timeouts change while connected (off by default).</summary>
        public static bool IsTimeoutsModificationAfterConnectAllowed(DeviceExtensionBase platform)
        {
            return 0 != ConfigurationAccess.CreateInstance().ReadInt32(@"Platforms\XCP", "TimeoutsModificationAfterConnect", 0);
        }
    }
}

namespace torneTec.PlatformObjects.XCP.TLConfig
{
    public class XCPInstanceSelection : IPmXCPInstanceSelection
    {
        private readonly DeviceExtensionBase platform;

        public XCPInstanceSelection(DeviceExtensionBase platform)
        {
            this.platform = platform;
        }

        public XCPInstance SelectedInstance
        {
            get { return new XCPInstance(((GSI2Device)platform.Device).TransportLayerInstance); }
        }

        public override string ToString()
        {
            return SelectedInstance.ToString();
        }
    }
}

namespace torneTec.PlatformObjects.Controls
{
    /// <summary>Lists the platform's memory segments.</summary>
    public class MemorySegmentsControl : UserControl
    {
        private readonly ListView list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };

        public MemorySegmentsControl()
        {
            list.Columns.Add("Name", 160);
            list.Columns.Add("Address", 100);
            list.Columns.Add("Size", 80);
            Controls.Add(list);
        }

        public void InitData(PmMemorySegments memorySegments)
        {
            list.Items.Clear();
            foreach (PmMemorySegment segment in memorySegments.Segments)
            {
                list.Items.Add(new ListViewItem(new[] { segment.Name, "0x" + segment.Address.ToString("X8"), segment.Size.ToString() }));
            }
        }
    }
}

namespace torneTec.PlatformObjects.UITypeEditors
{
    /// <summary>Shows the memory segments in a dialog.</summary>
    public class MemorySegmentsTypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            PmMemorySegments segments = value as PmMemorySegments;
            if (segments != null)
            {
                using (Form dialog = new Form { Text = "Memory segments", Width = 420, Height = 240 })
                {
                    torneTec.PlatformObjects.Controls.MemorySegmentsControl control = new torneTec.PlatformObjects.Controls.MemorySegmentsControl { Dock = DockStyle.Fill };
                    control.InitData(segments);
                    dialog.Controls.Add(control);
                    IWindowsFormsEditorService editorService = provider?.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
                    if (editorService != null)
                        editorService.ShowDialog(dialog);
                    else
                        dialog.ShowDialog();
                }
            }
            return value;
        }
    }

    /// <summary>Picks the log files directory in a folder dialog.</summary>
    public class LogFilesDirectoryDialogUIEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog { SelectedPath = value as string ?? string.Empty })
            {
                return dialog.ShowDialog() == DialogResult.OK ? dialog.SelectedPath : value;
            }
        }
    }
}
