/*
 * Declares the native Rtshublib entry points that open the hub, configure its I2C master and move
 * bytes over it, with constants for device IDs, speeds and status codes, plus two XOR checksum
 * helpers. The read and write calls take no device handle, so the opened device is held inside the
 * native library. RTK_I2C_Command reaches the bus only through RH_I2CWriteImpl and RH_I2CReadImpl
 * and treats a return of I2C_SUCCESS (1) as success.
 */
using System;
using System.Runtime.InteropServices;

namespace Monitor_USB_Upgrade_Tool.Alririo_Class
{
    class RTK_USB_Hub_SDK
    {
        public const UInt32     RTK_USB_VID                 = 0xbda;
        public const UInt32     RTK_USB_PID                 = 0x5411;


        public const int        TIMEOUT                     = 2;
        public const byte       MEMADDRESS                  = 0x1;
        public const byte       I2C_SPEED_100K              = 0;
        public const byte       I2C_SPEED_200K              = 1;
        public const byte       I2C_SPEED_400K              = 2;
        public const byte       I2C_SPEED_600K              = 3;
        public const byte       I2C_SPEED_800K              = 4;
        public const byte       I2C_SLAVEADDRESS            = 0x94;
        public const UInt32     I2C_SUCCESS                 = 1;
        public const Boolean    RTK_USBHUB_SUCCESS          = true;
        public const UInt16     RTK_I2C_DATA_SIZE           = 256;
        public const byte       I2C_READ_CHECKSUM           = 0x50;

        /// <summary>
        /// Cdecl calls; the I1 return marshaling reads the native bool as one byte instead of the
        /// four-byte default for Boolean.
        /// </summary>
        [DllImport("Rtshublib", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern Boolean RH_InitDevice();

        [DllImport("Rtshublib", CallingConvention = CallingConvention.Cdecl)]
        public static extern void RH_ReleaseDevice();

        /// <summary>
        /// Takes the product ID before the vendor ID, so RTK_USB_PID goes first.
        /// </summary>
        [DllImport("Rtshublib", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern Boolean RH_OpenDevice(UInt32 wPID, UInt32 wVID, int iTimeout);

        [DllImport("Rtshublib", CallingConvention = CallingConvention.Cdecl)]
        public static extern void RH_CloseDevice();

        [DllImport("Rtshublib", CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt32 RH_I2CConfigImpl(byte slaveAddr, byte memAddr, byte speed);

        /// <summary>
        /// The byte[] buffer is pinned for the call, so bytes the native read stores show up in the
        /// caller's array; wLen is a UInt16.
        /// </summary>
        [DllImport("Rtshublib", CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt32 RH_I2CReadImpl(UInt32 dwAddr, byte[] buffer, UInt16 wLen);

        [DllImport("Rtshublib", CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt32 RH_I2CWriteImpl(UInt32 dwAddr, byte[] buffer, UInt16 wLen);


        /// <summary>
        /// XOR of all bytes, then XOR with I2C_READ_CHECKSUM: {0x01, 0x02} gives 0x03 ^ 0x50 =
        /// 0x53; an empty array gives 0x50.
        /// </summary>
        public static byte I2C_Read_Checksum(byte[] command)
        {
            byte checksum = 0x00;

            for (int i = 0; i < command.Length; i++)
            {
                checksum = (byte)(checksum ^ command[i]);
            }

            checksum = (byte)(checksum ^ I2C_READ_CHECKSUM);

            return checksum;
        }


        /// <summary>
        /// Plain XOR of all bytes with no extra constant: {0x12, 0x34} gives 0x26; an empty array
        /// gives 0x00.
        /// </summary>
        public static byte I2C_Write_Checksum(byte[] command)
        {
            byte checksum = 0x00;

            for (int i = 0; i < command.Length; i++)
            {
                checksum = (byte)(checksum ^ command[i]);
                
            }
            
            
            return checksum;
        }



    }

    /// <summary>
    /// Port argument of RH_OpenDevice.
    /// </summary>
    class USB_HUB_PORT
    {
        public const int        PORT_2                      = 2;
    }

    class I2C_SPEED
    {
        /// <summary>
        /// Equals I2C_SPEED_100K, value 0.
        /// </summary>
        public const byte       NORMAL_SPEED                = RTK_USB_Hub_SDK.I2C_SPEED_100K;
    }
}
