/*
 * Runs the monitor-flash command sequence through the hub and I2C calls, then reads the flash file
 * back and compares it byte for byte with the image the test expects. The first test fills three
 * banks, rewrites bank 1 and checks that only that bank changed. The second deletes the file and
 * checks that init fails and a failed read leaves its ref byte alone.
 */
using System;
using System.IO;
using System.Linq;
using Monitor_USB_Upgrade_Tool.Alririo_Class;
using Xunit;

namespace Monitor_USB_Upgrade_Tool.Tests
{
    /// <summary>
    /// Runs the flash commands against the stand-in hub and monitor of stubs/, whose flash is the
    /// file monitor_flash.bin in the current directory; the tests share that file.
    /// </summary>
    public class RTK_I2C_Command_Tests
    {
        private const string FLASH_FILE = "monitor_flash.bin";

        [Fact]
        public void Flashing_A_Bank_Writes_Its_Pages_And_Keeps_The_Other_Banks()
        {
            // Three banks of 65536 bytes all set to 0x5A, so any write that lands outside bank 1
            // shows up in the final comparison.
            byte[] Old_Flash = Enumerable.Repeat((byte)0x5A, 3 * 65536).ToArray();
            File.WriteAllBytes(FLASH_FILE, Old_Flash);
            byte bank = 1;
            byte row = 7;
            // One page counts up from 0 and the other counts down from 255, so a page written at
            // the wrong row would not match.
            byte[] First_Page = Enumerable.Range(0, 256).Select(i => (byte)i).ToArray();
            byte[] Later_Page = Enumerable.Range(0, 256).Select(i => (byte)(255 - i)).ToArray();

            // Opened as MainWindow.Open_RTK_USB_HUB opens it
            Assert.True(RTK_USB_Hub_SDK.RH_InitDevice());
            Assert.True(RTK_USB_Hub_SDK.RH_OpenDevice(RTK_USB_Hub_SDK.RTK_USB_PID, RTK_USB_Hub_SDK.RTK_USB_VID, USB_HUB_PORT.PORT_2));
            Assert.Equal(RTK_USB_Hub_SDK.I2C_SUCCESS, RTK_USB_Hub_SDK.RH_I2CConfigImpl(RTK_USB_Hub_SDK.I2C_SLAVEADDRESS, I2C_SPEED.NORMAL_SPEED, 1));
            byte Monitor_Status = 0;
            Assert.True(RTK_I2C_Command.I2C_Read(0x6F, ref Monitor_Status));

            // The steps of MainWindow.WriteFWtoMonitor for one bank
            RTK_I2C_Command.EnterISPMode();
            RTK_I2C_Command.SetDefaultValue();
            RTK_I2C_Command.DetectFlashType();
            RTK_I2C_Command.Disable_Flash_HW_WriteProtection();
            RTK_I2C_Command.Disable_Flash_SW_WriteProtection(RTK_I2C_Command.DISABLE_SW_PROTECTION);
            RTK_I2C_Command.Bank_Erase(bank);
            RTK_I2C_Command.Sector_Erase(bank);
            RTK_I2C_Command.WriteOneBankData_to_Flash_1st256Byte(bank, First_Page);
            RTK_I2C_Command.CRC_Check(bank, 0, 0, bank, 0, RTK_I2C_Command.END_ADDRESS);
            RTK_I2C_Command.WriteOneBankData_to_Flash_After2nd256Byte(bank, row, Later_Page);
            RTK_I2C_Command.Disable_Flash_SW_WriteProtection(RTK_I2C_Command.ENABLE_SW_PROTECTION);
            RTK_I2C_Command.ResetMCU();
            RTK_USB_Hub_SDK.RH_CloseDevice();

            byte[] expected = (byte[])Old_Flash.Clone();
            // Bank 1 covers bytes 65536 to 131071 and is erased to 0xFF. The first page then goes
            // at 65536 and the later page at 65536 + 7 * 256 = 67328. Every other byte stays 0x5A.
            Array.Fill(expected, (byte)0xFF, bank * 65536, 65536);
            First_Page.CopyTo(expected, bank * 65536);
            Later_Page.CopyTo(expected, bank * 65536 + row * 256);
            Assert.Equal(expected, File.ReadAllBytes(FLASH_FILE));
        }

        [Fact]
        public void Without_The_Device_Nothing_Opens_And_A_Read_Keeps_The_Byte()
        {
            // With the flash file gone, the assertions expect RH_InitDevice to fail.
            File.Delete(FLASH_FILE);

            Assert.False(RTK_USB_Hub_SDK.RH_InitDevice());
            RTK_USB_Hub_SDK.RH_ReleaseDevice();

            // 0x42 is a marker value, so the check below shows that a failed read leaves the ref
            // argument unchanged.
            byte data = 0x42;
            Assert.False(RTK_I2C_Command.I2C_Read(0x6F, ref data));
            Assert.Equal(0x42, data);
        }
    }
}
