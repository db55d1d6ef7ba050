/*
 * Programs flash through a chip reached over I2C by way of RTK_USB_Hub_SDK. Apart from the
 * 256-byte bulk writes to 0x70, every register access is a one-byte write or read through the
 * shared static Command buffer, and the sequences space accesses with I2C_DELAY_TIME sleeps. Each
 * public step, such as entering ISP mode, erasing, writing pages or a CRC check, is a fixed script
 * of register writes, most ending in polling a status bit with no retry limit. Flash addresses go
 * in as three bytes, high byte first: start in 0x64, 0x65, 0x66 and end in 0x72, 0x73, 0x74.
 * Within a bank, WriteOneBankData_to_Flash_1st256Byte must run before the later-page writer.
 */
namespace Monitor_USB_Upgrade_Tool.Alririo_Class
{
    class RTK_I2C_Command
    {
        /// <summary>
        /// Milliseconds handed to Thread.Sleep between register accesses; a page write through
        /// WriteOneBankData_to_Flash_After2nd256Byte sleeps five times, so it costs at least 25 ms
        /// before any polling.
        /// </summary>
        public const int I2C_DELAY_TIME = 5;
        /// <summary>
        /// One-byte buffer shared by I2C_Write and I2C_Read; each call overwrites element 0 before
        /// its transfer, so every single-byte access in this class passes through this one array
        /// and its contents last only until the next call.
        /// </summary>
        private static byte[] Command = new byte[] { 0x80 };

        /// <summary>
        /// CRC_CHECK1 is the bitwise complement of CRC_CHECK2, so CRC_Check's (data &amp;
        /// CRC_CHECK1) | CRC_CHECK2 sets bit 2 of 0x6f and keeps the others, and the same
        /// CRC_CHECK2 mask is then polled until that bit clears.
        /// </summary>
        private const byte CRC_CHECK1 = 0xfb;
        private const byte CRC_CHECK2 = 0x04;

        /// <summary>
        /// Data byte that Disable_Flash_SW_WriteProtection writes to 0x64 ahead of its 0x01
        /// command.
        /// </summary>
        public const byte ENABLE_SW_PROTECTION = 0xff;
        public const byte DISABLE_SW_PROTECTION = 0x00;


        /// <summary>
        /// 256 bytes: FW_DATA_SIZE is the length of every bulk write to 0x70, and it equals one
        /// step of the middle address byte, so page n of a bank starts at n * 0x100.
        /// </summary>
        public const int BANK_OFFSET = 0x100;
        public const int FW_DATA_SIZE = 0x100;

        /// <summary>
        /// Writable, unlike the per-model constants below; its default of 18 equals
        /// MAX_BANK_COUNT_XV282KKV.
        /// </summary>
        public static int MAX_BANK_COUNT = 18;
        public const int MAX_BANK_COUNT_B248Y = 17;
        public const int MAX_BANK_COUNT_XV282KKV = 18;

        public const int DISABLE_FLASH_HW_PROTECTION_B248Y = 0x64;
        public const int DISABLE_FLASH_HW_PROTECTION_XV282KKV = 0xA;
        public const int DISABLE_FLASH_HW_PROTECTION = 0xA;


        public const int MAX_DATA_COUNT = 0x100;
        public const int MAX_SECTOR_COUNT = 0x100;
        /// <summary>
        /// Sector_Erase writes END_BYTE to both 0x73 and 0x74, so its range runs from
        /// BankAddress:00:00 to BankAddress:FF:FF, 65,536 bytes, which is MAX_SECTOR_COUNT pages of
        /// FW_DATA_SIZE.
        /// </summary>
        public const int END_BYTE = 0xff;
        public const int END_ADDRESS = 0xff;

        /// <summary>
        /// Holds 17 entries, as does BANK_A7A0_0x74_END_ADDRESS, the same count as
        /// MAX_BANK_COUNT_B248Y; the names match the 0x73 and 0x74 end-address registers that
        /// CRC_Check fills.
        /// </summary>
        public static readonly byte[] BANK_A15A8_0x73_END_ADDRESS = new byte[]
        {
            0XF4, 0XFE, 0XFE, 0XFE, 0XFE, 0XFE, 0XFE, 0XFE, 0XFE, 0XFE, 0XFE, 0XFE, 0XFE, 0XFE, 0XFE, 0XFE, 0XFD
        };

        public static readonly byte[] BANK_A7A0_0x74_END_ADDRESS = new byte[]
        {
            0XFF, 0XA3, 0XC1, 0XFA, 0XEB, 0XE7, 0XDF, 0XF6, 0X9B, 0XDC, 0XCE, 0XBE, 0XFB, 0XFD, 0XFF, 0XFF, 0XD3
        };

        /// <summary>
        /// Sends command as a one-byte write to register dwAddress and returns true only when
        /// RH_I2CWriteImpl reports I2C_SUCCESS; most callers below ignore this result.
        /// </summary>
        public static bool I2C_Write(uint dwAddress, byte command)
        {
            Command[0] = command;
            if (RTK_USB_Hub_SDK.RH_I2CWriteImpl(dwAddress, Command, (ushort)Command.Length) == RTK_USB_Hub_SDK.I2C_SUCCESS)
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Reads one byte from dwAddress into data. On failure data keeps whatever it held before,
        /// so the polling loops below test the same stale value again after a failed read.
        /// </summary>
        public static bool I2C_Read(uint dwAddress, ref byte data)
        {
            Command[0] = 0x00;
            if (RTK_USB_Hub_SDK.RH_I2CReadImpl(dwAddress, Command, (ushort)Command.Length) == RTK_USB_Hub_SDK.I2C_SUCCESS)
            {
                data = Command[0];
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Writes 0x80 to 0x6f and waits until bit 7 reads back as set. Returns false only when
        /// that first write fails; once it succeeds the method returns true, but only after the bit
        /// appears, since the loop has no count limit.
        /// </summary>
        public static bool EnterISPMode()
        {

            byte data = 0x00;
            if (I2C_Write(0x6f, 0x80))
            {
                System.Threading.Thread.Sleep(I2C_DELAY_TIME);
                // This read's result is not checked; if it fails data stays 0x00 and the loop
                // starts polling.
                I2C_Read(0x6f, ref data);
                while ((data & 0x80) != 0x80)
                {
                    System.Threading.Thread.Sleep(I2C_DELAY_TIME);
                    // The extra sleep runs only after a successful read, so a failed read is
                    // retried after a single delay.
                    if (I2C_Read(0x6f, ref data))
                        System.Threading.Thread.Sleep(I2C_DELAY_TIME);
                }
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Runs a fixed register script and returns true whatever the transfers report. Most steps
        /// write a value to 0xF4 and then read or write 0xF5; each value read into data is
        /// overwritten by the next read and never steers the sequence.
        /// </summary>
        public static bool SetDefaultValue()
        {
            byte data = 0;

            // Enter 2 Bank Commad Enable
            I2C_Write(0XF4, 0X9F);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Read(0XF5, ref data);

            // Enter 2 Bank
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0XF4, 0X9F);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0XF5, 0x00);

            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0XF4, 0X00);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Read(0XF5, ref data);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0XF4, 0X0F);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Read(0XF5, ref data);

            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0XF4, 0X9F);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0XF5, 0X3A);

            /* ADC Anti-curruption Fuse Setting ++ */
            //M6-
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0X1E, 0X02);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0X1F, 0X30);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0X20, 0X1C);

            //M4-
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0X2C, 0X02);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0X2D, 0X30);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0X2E, 0X1C);

            //M1-
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0X62, 0X06);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0X63, 0X50);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0X6A, 0X03);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0X6B, 0X0B);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0X6C, 0X00);

            /* ADC Anti-curruption Fuse Setting --*/





            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            // The 0x04 written to 0xEE here is what ResetMCU would later read back and turn into
            // 0x06 by setting bit 1, if nothing else changes the register in between.
            I2C_Write(0XED, 0X84);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0XEE, 0X04);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0XE9, 0x81);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0XF4, 0X9F);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0XF5, 0x06);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0XF4, 0XA0);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0XF5, 0X74);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            // The byte read from 0xF6 stays in the local data and is not returned.
            I2C_Read(0XF6, ref data);

            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            return true;
        }

        /// <summary>
        /// Issues two flash commands and reads their replies, returning true in every case. Each
        /// command follows the pattern shared with the erase and protection methods: opcode into
        /// 0x61, an even control value into 0x60, then that value plus one (0x46 then 0x47, 0x5A
        /// then 0x5B), then polling 0x60 until bit 0 clears.
        /// </summary>
        public static bool DetectFlashType()
        {

            
            byte data = 0;
            
            I2C_Write(0x60, 0x46);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0x61, 0x9F);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0x60, 0x47);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Read(0x60, ref data);

            while ((data & 0x01) != 0)
            {
                System.Threading.Thread.Sleep(I2C_DELAY_TIME);
                I2C_Read(0x60, ref data);
            }
            // Reads 0x67, 0x68 and 0x69 in turn into the same local, so each overwrites the last
            // and none leaves the method.
            I2C_Read(0x67, ref data);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Read(0x68, ref data);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Read(0x69, ref data);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);

            // Enter Flash ID
            I2C_Write(0x60, 0x5A);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0x61, 0xAB);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            // Three zero address bytes in 0x64 to 0x66 accompany the 0xAB opcode; only 0x67 is
            // read back for this command.
            I2C_Write(0x64, 0x00);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0x65, 0x00);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0x66, 0x00);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0x60, 0x5B);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Read(0x60, ref data);
            while ((data & 0x01) != 0)
            {
                System.Threading.Thread.Sleep(I2C_DELAY_TIME);
                I2C_Read(0x60, ref data);
            }
            I2C_Read(0x67, ref data);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);


            return true;
        }
        
        /// <summary>
        /// Fixed script over the 0xF4/0xF5 pair ending with 0xAF written to 0xE3; returns true
        /// whatever the transfers report, and the reads only overwrite the local data.
        /// </summary>
        public static bool Disable_Flash_HW_WriteProtection()
        {
            byte data = 0x00;
            // Enter Page 2 command enable
            I2C_Write(0xF4, 0x9F);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Read(0xF5, ref data);
            // 0xF4 still holds 0x9F here, so the 0xF5 write that follows pairs with it without
            // rewriting 0xF4.
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            // Enter Page 2
            I2C_Write(0xF5, 0x00);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0xF4, 0x00);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Read(0xF5, ref data);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);



            // Disable Flash Protection

            I2C_Write(0xF4, 0x00);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Read(0xF5, ref data);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);


            I2C_Write(0xF4, 0x9F);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0xF5, 0x06);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);

           

            I2C_Write(0xF4, 0x9F);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0xF5, 0x10);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            // Read protection address
            I2C_Write(0xF4, 0x0A);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Read(0xF5, ref data);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            // Set & Apply
            I2C_Write(0xF4, 0x0A);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0xF5, 0x01);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);

            I2C_Write(0xE3, 0xAF);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
           

            return true;
        }

        /// <summary>
        /// Sends opcode 0x01 through 0x61 with Control_SW_Protection as its data byte in 0x64,
        /// triggers with 0x68 then 0x69 on 0x60 and waits for bit 0 to clear. Pass
        /// ENABLE_SW_PROTECTION or DISABLE_SW_PROTECTION. Returns true in every case.
        /// </summary>
        public static bool Disable_Flash_SW_WriteProtection(byte Control_SW_Protection)
        {

            byte data = 0;

            // Enable /WP Pin
            I2C_Write(0x60, 0x68);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0x61, 0x01);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0x64, Control_SW_Protection);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0x60, 0x69);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Read(0x60, ref data);
            while ((data & 0x01) != 0)
            {
                System.Threading.Thread.Sleep(I2C_DELAY_TIME);
                I2C_Read(0x60, ref data);

            }

            return true;
        }
        
        /// <summary>
        /// Sets address BankAddress:00:00, sends opcode 0xD8 through 0x61, triggers with 0xB8 then
        /// 0xB9 on 0x60 and waits for bit 0 to clear; returns true in every case.
        /// </summary>
        public static bool Bank_Erase(byte BankAddress)
        {

            byte data = 0;
            I2C_Write(0x64, BankAddress);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0x65, 0x00);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0x66, 0x00);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0x60, 0xB8);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0x61, 0xD8);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0x60, 0xB9);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Read(0x60, ref data);
            while ((data & 0x01) != 0)
            {
                System.Threading.Thread.Sleep(I2C_DELAY_TIME);
                I2C_Read(0x60, ref data);
            }

            return true;
        }
       
        /// <summary>
        /// Sets start BankAddress:00:00 and end BankAddress:FF:FF, writes 0x96 to 0x6f outright and
        /// waits until bit 0 of 0x6f clears. It uses the same address registers and 0x6f control
        /// register as CRC_Check rather than the 0x60/0x61 path. The reads of 0x6f before the write
        /// and of 0x75 afterwards are discarded.
        /// </summary>
        public static bool Sector_Erase(byte BankAddress)
        {

            byte data = 0;
            I2C_Write(0x64, BankAddress);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0x65, 0x00);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0x66, 0x00);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0x72, BankAddress);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0x73, END_BYTE);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0x74, END_BYTE);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);

            I2C_Read(0x6f, ref data);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0x6f, 0x96);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Read(0x6f, ref data);
            while ((data & 0x01) != 0)
            {
                System.Threading.Thread.Sleep(I2C_DELAY_TIME);
                I2C_Read(0x6f, ref data);
            }
            I2C_Read(0x75, ref data);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);

            return true;
        }

        /// <summary>
        /// Loads a start address into 0x64 to 0x66 and an end address into 0x72 to 0x74, then sets
        /// bit 2 of 0x6f and waits for it to clear. The byte then read from 0x75 is not returned,
        /// so the true result says only that the sequence ran.
        /// </summary>
        public static bool CRC_Check(byte A23A16_StartAddress, byte A15A8_StartAddress, byte A7A0_StartAddress,
            byte A23A16_EndAddress, byte A15A8_EndAddress, byte A7A0_EndAddress)
        {

            byte data = 0;

            I2C_Write(0x64, A23A16_StartAddress);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0x65, A15A8_StartAddress);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0x66, A7A0_StartAddress);

            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0x72, A23A16_EndAddress);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0x73, A15A8_EndAddress);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0x74, A7A0_EndAddress);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);

            I2C_Read(0x6f, ref data);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            // Read-modify-write: if 0x6f reads 0x80, (0x80 & 0xFB) | 0x04 gives 0x84, so bit 2 is
            // set and bit 7 is kept.
            byte Command_6f = (byte)((data & CRC_CHECK1) | CRC_CHECK2);
            I2C_Write(0x6f, Command_6f);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Read(0x6f, ref data);
            while ((data & CRC_CHECK2) != 0)
            {
                System.Threading.Thread.Sleep(I2C_DELAY_TIME);
                I2C_Read(0x6f, ref data);
            }

            // Read Data Pointer
            I2C_Read(0x75, ref data);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);

            return true;
        }

        /// <summary>
        /// Sets bit 1 of 0xEE and leaves the others: after SetDefaultValue's 0x04, (0x04 &amp;
        /// 0xFD) | 0x02 writes 0x06. If the read fails, data stays 0x00 and 0x02 is written.
        /// Returns true in every case.
        /// </summary>
        public static bool ResetMCU()
        {


            byte data = 0x00;

            // Reset IC (soft_reset_enable : 0 : normal (default) , 1 : soft reset)
            I2C_Read(0xEE, ref data);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            byte Command_EE = (byte)((data & 0xFD) | 0x02);
            I2C_Write(0xEE, Command_EE);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);


            return true;
        }
        
        /// <summary>
        /// Writes the first 256-byte page of a bank at address BankAddress:00:00. FW_Data_256Bytes
        /// must hold at least FW_DATA_SIZE bytes. Returns false when the bulk write fails.
        /// </summary>
        public static bool WriteOneBankData_to_Flash_1st256Byte(byte BankAddress, byte[] FW_Data_256Bytes)
        {
            byte data = 0;
            // After these five writes the address registers hold BankAddress:00:00, the first page
            // of the bank.
            I2C_Write(0x6D, 0x02);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0x71, 0xFF);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0x66, 0x00);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0x64, BankAddress);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0x65, 0x00);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            // Waits until bit 4 of 0x6f is set before sending data; the check has no count limit.
            I2C_Read(0x6f, ref data);
            while ((data & 0x10) != 0x10)
            {
                System.Threading.Thread.Sleep(I2C_DELAY_TIME);
                I2C_Read(0x6f, ref data);
            }

            // Sends all FW_DATA_SIZE bytes to register 0x70 in one transfer; this is the only step
            // whose failure makes the method return false.
            if (RTK_USB_Hub_SDK.RH_I2CWriteImpl(0x70, FW_Data_256Bytes, FW_DATA_SIZE) != RTK_USB_Hub_SDK.I2C_SUCCESS)
                return false;
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Read(0x6F, ref data);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            // 0xB2 goes to 0x6f outright, not merged with the value just read; the method then
            // returns only after bit 5 of 0x6f reads clear, so a following page write starts after
            // that.
            I2C_Write(0x6f, 0xB2);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Read(0x6f, ref data);
            while ((data & 0x20) != 0)
            {
                System.Threading.Thread.Sleep(I2C_DELAY_TIME);
                I2C_Read(0x6f, ref data);
            }

            return true;
        }
        
        /// <summary>
        /// Writes a later page of a bank. It relies on 0x6D, 0x71 and 0x66 already being set by
        /// WriteOneBankData_to_Flash_1st256Byte. SectorIndex is the middle address byte, so each
        /// index covers 256 bytes. Returns false when the bulk write fails.
        /// </summary>
        public static bool WriteOneBankData_to_Flash_After2nd256Byte(byte BankAddress, byte SectorIndex, 
            byte[] FW_Data_256Bytes)
        {
            byte data = 0;
            // Address becomes BankAddress:SectorIndex:00; for example SectorIndex 3 starts at byte
            // 0x0300 (768) of the bank. Indices 1 to 255 after the first page cover the rest of
            // the 65,536 bytes.
            I2C_Write(0x64, BankAddress);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0x65, SectorIndex);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);

            I2C_Read(0x6f, ref data);
            while ((data & 0x10) != 0x10)
            {
                System.Threading.Thread.Sleep(I2C_DELAY_TIME);
                I2C_Read(0x6f, ref data);

            }

                // Same single bulk transfer and return rule as the first-page method, followed by
                // the same 0xB2 write and bit 5 wait.
                if (RTK_USB_Hub_SDK.RH_I2CWriteImpl(0x70, FW_Data_256Bytes, FW_DATA_SIZE) != RTK_USB_Hub_SDK.I2C_SUCCESS)
                    return false;
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Read(0x6F, ref data);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Write(0x6f, 0xB2);
            System.Threading.Thread.Sleep(I2C_DELAY_TIME);
            I2C_Read(0x6f, ref data);
            while ((data & 0x20) != 0)
            {
                System.Threading.Thread.Sleep(I2C_DELAY_TIME);
                I2C_Read(0x6f, ref data);
            }

            return true;
        }
    }
}
