/*
 * Converts IPv4 addresses between dotted strings, four-byte arrays and 32-bit integers, and uses
 * those conversions to answer network questions about the local machine. The subnet test and the
 * adapter mask lookup both parse their strings through IPAddress_StringToUInt32. Any string they
 * receive must therefore have at least four dot-separated parts that parse as bytes, or
 * ArgumentException is thrown. Local adapters come from NetworkInterface enumeration, and local
 * names and addresses come from Dns. A failed reverse lookup becomes an empty string.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;

using torneTec.PlatformBase;
using torneTec.PlatformManagement.Foundation.Utils;

namespace torneTec.PlatformObjects.GSI2
{
    public class GSI2AvailableHardwareHelper
    {
        public const string LocalhostIPAddress = @"127.0.0.1";
        public const string LocalhostSubnetMask = @"255.0.0.0";
        public const string LocalhostName = @"localhost";

        #region Utility functions
        /// <summary>
        /// All four TryParse calls run because the operator is the non-short-circuit &amp;. Parts
        /// after the fourth are ignored, so "10.0.0.1.9" yields 10,0,0,1. Fewer than four parts, or
        /// a part outside 0 to 255 such as "256", throws ArgumentException. A null string throws
        /// NullReferenceException from Split.
        /// </summary>
        public static byte[] IPAddress_StringToByteArray(string ipAddress)
        {
            byte[] result = new byte[4];
            var numbers = ipAddress.Split('.');

            if (result.Length <= numbers.Length)
            {
                bool success = byte.TryParse(numbers[0], out result[0])
                    & byte.TryParse(numbers[1], out result[1])
                    & byte.TryParse(numbers[2], out result[2])
                    & byte.TryParse(numbers[3], out result[3]);
                if (success)
                {
                    return result;
                }
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// Only the first four bytes are formatted. A shorter array throws ArgumentException.
        /// </summary>
        public static string IPAddress_ByteArrayToString(byte[] ipAddressBytes)
        {
            if (4 <= ipAddressBytes.Length)
            {
                return String.Format("{0}.{1}.{2}.{3}", ipAddressBytes[0], ipAddressBytes[1], ipAddressBytes[2], ipAddressBytes[3]);
            }
            throw new ArgumentException();
        }

        public static uint IPAddress_StringToUInt32(string ipAddress)
        {
            byte[] ipAddressBytes = IPAddress_StringToByteArray(ipAddress);
            return BitConverter.ToUInt32(ipAddressBytes, 0);
        }

        public static string IPAddress_UInt32ToString(uint ipAddress)
        {
            byte[] ipAddressBytes = BitConverter.GetBytes(ipAddress);
            return IPAddress_ByteArrayToString(ipAddressBytes);
        }



        /// <summary>
        /// Identifies the subnet mask associated to a given IP address (of a network card).
        /// 
        /// Returns the localhost subnet mask (255.0.0.0) if it is in the loopback subnet,
        /// 0.0.0.0 if not found.
        /// </summary>
        /// <param name="networkAdapterIPAddress">
        /// The IP address of a network card in IPv4 format, e.g 192.168.99.23.
        /// </param>
        /// <returns>
        /// The subnet mask as string, or 0.0.0.0 if no matching up and running network card was found.
        /// </returns>
        public static string GetNetworkAdapterSubnetMask(string networkAdapterIPAddress)
        {
            if (IsSameSubnet(LocalhostIPAddress, LocalhostSubnetMask, networkAdapterIPAddress, LocalhostSubnetMask))
            {
                return GSI2AvailableHardwareHelper.LocalhostSubnetMask;
            }

            // Only adapters that are Up and support IPv4 are searched. The first IPv4 unicast
            // address equal to the input decides the result.
            foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (OperationalStatus.Up == networkInterface.OperationalStatus && networkInterface.Supports(NetworkInterfaceComponent.IPv4))
                {
                    foreach (var addrInformation in networkInterface.GetIPProperties().UnicastAddresses)
                        if (AddressFamily.InterNetwork == addrInformation.Address.AddressFamily
                            && addrInformation.Address != null && addrInformation.IPv4Mask != null
                            && IPAddress_StringToUInt32(networkAdapterIPAddress) == IPAddress_StringToUInt32(addrInformation.Address.ToString())
                            )
                        {
                            return addrInformation.IPv4Mask.ToString();
                        }
                }
            }

            return "0.0.0.0";
        }

        public static bool IsSameSubnet(uint ipAddress_1, uint subnetMask_1, uint ipAddress_2, uint subnetMask_2)
        {
            return (ipAddress_1 & subnetMask_1) == (ipAddress_2 & subnetMask_2);
        }

        public static bool IsSameSubnet(string ipAddress_1, string subnetMask_1, string ipAddress_2, string subnetMask_2)
        {
            uint u32ipAddress_1 = IPAddress_StringToUInt32(ipAddress_1);
            uint u32subnetMask_1 = IPAddress_StringToUInt32(subnetMask_1);
            uint u32ipAddress_2 = IPAddress_StringToUInt32(ipAddress_2);
            uint u32subnetMask_2 = IPAddress_StringToUInt32(subnetMask_2);
            return IsSameSubnet(u32ipAddress_1,u32subnetMask_1,u32ipAddress_2,u32subnetMask_2);
        }

        /// <summary>
        /// The validity helpers take ipAddress by ref, so every later comparison uses whatever
        /// string they leave in it.
        /// </summary>
        public static bool IsLocalHostIPAddress(string ipAddress)
        {
            string localAddress = Dns.GetHostName();
            if (NetworkClientsHelper.IsValidIpAddress(ref ipAddress))
            {
                // check if IP is within the loopback subnet
                if (IsSameSubnet(LocalhostIPAddress, LocalhostSubnetMask, ipAddress, LocalhostSubnetMask))
                {
                    return true;
                }

                // Get IP addresses of local host names
                IPAddress[] hostIPs = Dns.GetHostAddresses(localAddress);
                // look for match with server IP(s)
                foreach (IPAddress hostIP in hostIPs)
                {
                    // This is an exact string match against each address the machine's host name
                    // resolves to, so the input must equal IPAddress.ToString() output.
                    if (hostIP.ToString() == ipAddress)
                    {
                        return true;
                    }
                }
            }
            else if (NetworkClientsHelper.IsValidHostName(ref ipAddress))
            {
                // On this branch, host names are compared case-insensitively with "localhost" and
                // with the machine's own name; no DNS lookup is made.
                if (String.Equals(LocalhostName, ipAddress, System.StringComparison.OrdinalIgnoreCase)
                   || String.Equals(localAddress, ipAddress, System.StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The uint must be built in the same byte order as IPAddress_StringToUInt32, because it is
        /// turned back into a string with BitConverter.GetBytes.
        /// </summary>
        public static bool IsLocalHostIPAddress(uint ipAddress)
        {
            return IsLocalHostIPAddress(IPAddress_UInt32ToString(ipAddress));
        }

        public static string IpAddressToHostName(string ipAddress)
        {
            // This is a reverse DNS lookup. Every exception is swallowed, so unresolvable and
            // malformed input both yield String.Empty.
            try { return Dns.GetHostEntry(ipAddress).HostName; } catch (Exception) { }
            return String.Empty;
        }

        public static string IpAddressToHostName(uint ipAddress)
        {
            return IpAddressToHostName(IPAddress_UInt32ToString(ipAddress));
        }
        #endregion Utility functions
    }
}
