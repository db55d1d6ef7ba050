using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

namespace Monitor_USB_Upgrade_Tool.Alririo_Class
{
    /// <summary>
    /// Lists the connected monitors through user32's EnumDisplayDevices and reads each one's EDID
    /// from the registry. The four lists are index-aligned, one entry per monitor, and are filled
    /// again by every AlririoListConnectMonitor call.
    /// </summary>
    class Alririo_ReadEDID
    {
        private const uint EDD_GET_DEVICE_INTERFACE_NAME = 0x1;
        private const uint DISPLAY_DEVICE_ACTIVE = 0x1;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DISPLAY_DEVICE
        {
            public int cb;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string DeviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceString;
            public uint StateFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceKey;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern bool EnumDisplayDevices(string lpDevice, uint iDevNum, ref DISPLAY_DEVICE lpDisplayDevice, uint dwFlags);

        private static List<String> Monitor_ModelName_List = new List<String>();
        private static List<String> Monitor_DeviceID_List = new List<String>();
        private static List<String> Monitor_DeviceName_List = new List<String>();
        private static List<String> Monitor_FullPath_DeviceID_List = new List<String>();

        public static void AlririoListConnectMonitor()
        {
            Monitor_ModelName_List.Clear();
            Monitor_DeviceID_List.Clear();
            Monitor_DeviceName_List.Clear();
            Monitor_FullPath_DeviceID_List.Clear();

            DISPLAY_DEVICE adapter = new DISPLAY_DEVICE();
            adapter.cb = Marshal.SizeOf(adapter);
            for (uint i = 0; EnumDisplayDevices(null, i, ref adapter, 0); i++)
            {
                DISPLAY_DEVICE monitor = new DISPLAY_DEVICE();
                monitor.cb = Marshal.SizeOf(monitor);
                for (uint j = 0; EnumDisplayDevices(adapter.DeviceName, j, ref monitor, EDD_GET_DEVICE_INTERFACE_NAME); j++)
                {
                    if ((monitor.StateFlags & DISPLAY_DEVICE_ACTIVE) == 0)
                        continue;

                    // The interface path looks like \\?\DISPLAY#ACR0123#5&1a2b3c&0&UID4353#{...}: the
                    // second part is the device ID (EDID manufacturer code and product code), and the
                    // second and third parts name the monitor's key under Enum\DISPLAY.
                    String[] path = monitor.DeviceID.Split('#');
                    byte[] EDID = null;
                    if (path.Length > 2)
                    {
                        using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\DISPLAY\" + path[1] + @"\" + path[2] + @"\Device Parameters"))
                        {
                            if (key != null)
                                EDID = key.GetValue("EDID") as byte[];
                        }
                    }

                    Monitor_ModelName_List.Add(Get_EDID_Display_Name(EDID));
                    Monitor_DeviceID_List.Add(path.Length > 1 ? path[1] : "");
                    Monitor_DeviceName_List.Add(adapter.DeviceName);
                    Monitor_FullPath_DeviceID_List.Add(monitor.DeviceID);
                }
            }
        }

        /// <summary>
        /// The text of the display-name descriptor (tag 0xFC), one of the four 18-byte descriptors
        /// at offset 54; up to 13 characters, ended by 0x0A. Empty when there is none.
        /// </summary>
        private static String Get_EDID_Display_Name(byte[] EDID)
        {
            for (int offset = 54; EDID != null && offset + 18 <= EDID.Length && offset <= 108; offset += 18)
            {
                if (EDID[offset] == 0 && EDID[offset + 1] == 0 && EDID[offset + 3] == 0xFC)
                {
                    return Encoding.ASCII.GetString(EDID, offset + 5, 13).Split('\n')[0].Trim();
                }
            }
            return "";
        }

        public static List<String> Get_Monitor_ModelName_List()
        {
            return Monitor_ModelName_List;
        }

        public static List<String> Get_Monitor_DeviceID_List()
        {
            return Monitor_DeviceID_List;
        }

        public static List<String> Get_Monitor_DeviceName_List()
        {
            return Monitor_DeviceName_List;
        }

        public static List<String> Get_Monitor_FullPath_DeviceID_List()
        {
            return Monitor_FullPath_DeviceID_List;
        }
    }
}
