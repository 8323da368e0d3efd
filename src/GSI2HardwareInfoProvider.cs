using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using torneTec.PlatformObjects.GSI2.Interfaces;
using torneTec.PlatformObjects.Properties;
using torneTec.PlatformManagement.Automation;
using torneTec.ExceptionLogger;

namespace torneTec.PlatformObjects.GSI2
{
    /// <summary>
    /// Class containing mechanisms to obtain a list of available
    /// GSI2 hardware that is supported by PHS on the local machine.
    /// </summary>
    public class GSI2HardwareInfoProvider : IGSI2HardwareInfoProvider
    {
        /// <summary>
        /// Native libraries are resolved by file name alone, so they must be on the process's DLL
        /// search path at the time of the first call.
        /// </summary>
        private const string DsGSIErrorDLL   = "DsGSIError.dll";
        private const string DsGSIUtilDLL    = "DsGSIUtil.dll";
        private const string DsGSIAccessDLL = "DsGSIAccess.dll";

        /// <summary>
        /// Passed to findDevices as the ds_number filter, so that only units of this device number
        /// are listed.
        /// </summary>
        private const int DsNumberGSI2 = 853;
        /// <summary>
        /// Error code from getLastError that means the caller's buffer was too small and the needed
        /// size was written back through the ref argument.
        /// </summary>
        private const int DsGSIErrBufferTooSmall = 4358;

        private const uint RtEthInstanceInfoMeasurement = 0x10001120;

        private const byte CfgXcpConfigTypeUdp  = 0;
        private const byte CfgXcpConfigTypeTCP  = 1;


        /// <summary>
        /// Field order and sizes must match the native record exactly, because entries are read by
        /// stepping through the buffer in Marshal.SizeOf strides.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DsGSIDeviceList
        {
            public int      ds_number;                                // device number
            public int      serial_number;                            // device serial number
            public int      version;                                  // device version
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string   board_name;                               // board name or "unknown"
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string   system_name;                              // system name of connected unit
            public int      interface_type;                           // Interface Type (e.g. CIF)
            public uint     ip_address;                               // IP-Address of the Device
            public uint     subnet_mask;                              // Subnet part for the above IP
        };

        /// <summary>
        /// Only four instance slots are marshalled, so the loop that reads instance_info stops at
        /// its length whatever count says.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct dci_gsi2_rt_eth_info_t
        {
            /// <summary>
            /// Taken as the loop bound when reading instance_info, up to the array length.
            /// </summary>
            public byte  count;                                   // number of available ethernet interface instances
            public byte  reserved;
            public ushort size_of_instance;                        // for version ckeck e.g. DCI version is more recent than this one
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public dci_gsi2_rt_eth_instance_info_t[] instance_info;                       // instance specific information
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct dci_gsi2_rt_eth_instance_info_t
        {
            public ushort port;                                    // port number (for XCP on Ethernet / UDP)
            /// <summary>
            /// Only the value 1 is mapped to TCP; every other value is treated as UDP.
            /// </summary>
            public byte  protocol;                                // controls integration of corresponging CC library
            public byte  available;                               // port reachable by provided config? 0 [=no], 1 [=yes]
        }


        [DllImport(DsGSIErrorDLL)]
        private static extern IntPtr DsGSI_createErrorHandle();

        [DllImport(DsGSIErrorDLL)]
        private static extern void DsGSI_destroyErrorHandle(IntPtr errorHandle);

        [DllImport(DsGSIErrorDLL)]
        private static extern int DsGSI_getLastError(IntPtr errorHandle);

        [DllImport(DsGSIUtilDLL)]
        private static extern int DsGSI_findDevices(IntPtr error_handle,
                                                    IntPtr device_list,
                                                    ref uint device_count,
                                                    uint ds_number,
                                                    byte deep_scan);
        [DllImport(DsGSIAccessDLL)]
        private static extern IntPtr DsGSI_connectDevice(IntPtr error_handle,
                                                         uint ip_address,
                                                         uint key);
        [DllImport(DsGSIAccessDLL)]
        private static extern int DsGSI_disconnectDevice(IntPtr error_handle,
                                                         IntPtr device_handle);

        [DllImport(DsGSIAccessDLL)]
        private static extern int DsGSI_getRuntimeBuffer(IntPtr error_handle,
                                                         IntPtr device_handle,
                                                         uint id,
                                                         ushort param,
                                                         IntPtr buffer,
                                                         ref uint length);

        /// <summary>
        /// Connects to every unit found and reads its Ethernet runtime info, producing one entry
        /// per interface instance; the result is sorted by address, then port. Any exception is
        /// logged and the entries gathered so far are still returned, which can be an empty list.
        /// </summary>
        public List<IGSI2HardwareInterfaceInfo> GetAvailableHardware()
        {
            // The native calls signal an invalid handle with -1, not with zero.
            Func<IntPtr, bool> IsValidHandle = (handle) => handle != new IntPtr(-1);

            List<IGSI2HardwareInterfaceInfo> hardwareList = new List<IGSI2HardwareInterfaceInfo>();


            int status = 0;
            IntPtr errorHandle = new IntPtr(-1);
            IntPtr deviceListPtr = IntPtr.Zero;
            try
            {
                errorHandle = DsGSI_createErrorHandle();
                if (IsValidHandle(errorHandle))
                {
                    // Initial guess of five units; if the native side needs more, it reports the
                    // required count and the call is repeated once.
                    uint deviceCount = 5;
                    int structSize = Marshal.SizeOf(typeof(DsGSIDeviceList));
                    deviceListPtr = Marshal.AllocHGlobal((int)deviceCount * structSize);

                    // Returns 0 on success and -1 on failure; on failure the actual reason is
                    // fetched through getLastError.
                    status = DsGSI_findDevices(errorHandle, deviceListPtr, ref deviceCount, DsNumberGSI2, 0);

                    if (-1 == status)
                    {
                        // Error occurred during 'findDevices'
                        status = DsGSI_getLastError(errorHandle);
                        // Only the buffer-too-small error is retried, and only once; any other
                        // code leaves status nonzero, so the device loop is skipped.
                        if (DsGSIErrBufferTooSmall == status)
                        {
                            // The needed buffer size is filled into 'deviceCount'; use this value ...
                            Marshal.FreeHGlobal(deviceListPtr);
                            // deviceCount now holds the required count. For example, 7 units need
                            // 7 * structSize bytes.
                            deviceListPtr = Marshal.AllocHGlobal((int)deviceCount * structSize);

                            // ... and start the 'findDevices'-call once more! 
                            status = DsGSI_findDevices(errorHandle, deviceListPtr, ref deviceCount, DsNumberGSI2, 0);
                        }
                    }

                    // The same variable holds either the call result or an error code, so 0 means
                    // success on both the first call and the retry.
                    if (0 == status)
                    {
                        // Success! Continue with 'findDevices' ...
                        for (int deviceIx = 0; deviceIx < deviceCount; ++deviceIx)
                        {
                            DsGSIDeviceList device = (DsGSIDeviceList)Marshal.PtrToStructure(IntPtr.Add(deviceListPtr, deviceIx * structSize), typeof(DsGSIDeviceList));
                            // Key 0 is passed to connectDevice; units that cannot be connected are
                            // skipped without an entry.
                            IntPtr devicePtr = DsGSI_connectDevice(errorHandle, device.ip_address, 0);
                            if (IsValidHandle(devicePtr))
                            {
                                uint size_of_rt_info = (uint)Marshal.SizeOf(typeof(dci_gsi2_rt_eth_info_t));
                                IntPtr rtInfoPtr = Marshal.AllocHGlobal((int)size_of_rt_info);
                                try
                                {
                                    // size_of_rt_info is in/out: the capacity goes in, and the
                                    // required or used byte count comes back.
                                    status = DsGSI_getRuntimeBuffer(errorHandle, devicePtr, RtEthInstanceInfoMeasurement, 0, rtInfoPtr, ref size_of_rt_info);

                                    if (-1 == status)
                                    {
                                        // Error occurred during 'getRuntimeBuffer'
                                        status = DsGSI_getLastError(errorHandle);
                                        if (DsGSIErrBufferTooSmall == status)
                                        {
                                            // The needed buffer size is filled into 'size_of_rt_info'; use this value ...
                                            Marshal.FreeHGlobal(rtInfoPtr);
                                            rtInfoPtr = Marshal.AllocHGlobal((int)size_of_rt_info);

                                            // ... and start the 'getRuntimeBuffer'-call once more! 
                                            status = DsGSI_getRuntimeBuffer(errorHandle, devicePtr, RtEthInstanceInfoMeasurement, 0, rtInfoPtr, ref size_of_rt_info);
                                        }
                                    }

                                    // The retry overwrote status, so this reflects the second call
                                    // whenever a retry happened.
                                    if (0 == status)
                                    {
                                        // Success! Continue with 'getRuntimeBuffer' ...
                                        dci_gsi2_rt_eth_info_t rtInfo = (dci_gsi2_rt_eth_info_t)Marshal.PtrToStructure(rtInfoPtr, typeof(dci_gsi2_rt_eth_info_t));
                                        for (int instIx = 0; instIx < Math.Min(rtInfo.count, rtInfo.instance_info.Length); ++instIx)
                                        {
                                            IGSI2HardwareInterfaceInfo curInterface = new GSI2HardwareInterfaceInfo();
                                            curInterface.Protocol = CfgXcpConfigTypeTCP == rtInfo.instance_info[instIx].protocol ?
                                                                    EthernetProtocol.Tcp : EthernetProtocol.Udp;
                                            // All instances of one unit share that unit's address,
                                            // mask, name and serial; only port, protocol and
                                            // availability differ.
                                            curInterface.IPAddress        = GSI2AvailableHardwareHelper.IPAddress_UInt32ToString(device.ip_address);
                                            curInterface.SubnetMask       = GSI2AvailableHardwareHelper.IPAddress_UInt32ToString(device.subnet_mask);
                                            curInterface.Port             = rtInfo.instance_info[instIx].port;
                                            curInterface.PortAvailable    = 0 != rtInfo.instance_info[instIx].available;
                                            curInterface.Name             = device.system_name;
                                            curInterface.SerialNumber     = device.serial_number.ToString();

                                            hardwareList.Add(curInterface);
                                        }

                                    }
                                }
                                finally
                                {
                                    // Frees the native buffer and disconnects the unit even when
                                    // the runtime read failed or threw.
                                    Marshal.FreeHGlobal(rtInfoPtr);
                                    status = DsGSI_disconnectDevice(errorHandle, devicePtr);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UnexpectedExceptionLogFactory.CreateLogger().Error(ex);
            }
            finally
            {
                // Releases the native device list and the error handle on every path, an
                // exception included.
                Marshal.FreeHGlobal(deviceListPtr);
                if (IsValidHandle(errorHandle))
                {
                    DsGSI_destroyErrorHandle(errorHandle);
                }
            }

            // Runs after the catch as well, so a partial list is sorted too.
            SortHardwareList(ref hardwareList);

            return hardwareList;
        }


        private static void SortHardwareList(ref List<IGSI2HardwareInterfaceInfo> hardwareList)
        {
            List<IGSI2HardwareInterfaceInfo> sortedList = new List<IGSI2HardwareInterfaceInfo>();

            foreach (IGSI2HardwareInterfaceInfo curInterface in hardwareList)
            {
                bool isSortedIn = false;

                for (int sortedIx = 0; sortedIx < sortedList.Count; sortedIx++)
                {
                    // Parsed on every comparison; the list is small enough that the quadratic cost
                    // does not matter. Turned to host order so that the first byte weighs most.
                    UInt32 nextIP = (UInt32)System.Net.IPAddress.NetworkToHostOrder((int)GSI2AvailableHardwareHelper.IPAddress_StringToUInt32(curInterface.IPAddress));
                    UInt32 sortIP = (UInt32)System.Net.IPAddress.NetworkToHostOrder((int)GSI2AvailableHardwareHelper.IPAddress_StringToUInt32(sortedList[sortedIx].IPAddress));

                    if ((nextIP < sortIP) || ((nextIP == sortIP) && (curInterface.Port < sortedList[sortedIx].Port)))
                    {
                        sortedList.Insert(sortedIx, curInterface);
                        isSortedIn = true;
                        break;
                    }
                }
                if (false == isSortedIn)
                {
                    // not inserted into 'sortedList', thus attach ...
                    sortedList.Add(curInterface);
                }
            }

            // The caller's variable is replaced through ref, so any other reference to the old
            // list keeps the unsorted order.
            hardwareList = sortedList;
        }
    }
}
