/*
 * Drives a firmware update of a monitor's flash over a USB hub's I2C link, with the WPF window and
 * a silent command-line mode sharing the same steps. At start-up and after each retry the hub is
 * opened on a pool thread, and the result either enables browsing or shows the no-device prompt;
 * in silent mode a successful open goes straight on to load the file named by App.FW_Path. A
 * chosen file is read whole, then Parse_FW_File splits it into 65536-byte banks of 256 rows and
 * records each bank's last used row and column. Confirming the update reopens the hub and starts
 * the BackgroundWorker, whose WriteFWtoMonitor erases and writes each bank in reverse bank order;
 * the completion handler restores the controls and shows success or the error text. ReadAllBytes
 * must run before Parse_FW_File, and both before the writer, since all three depend on the bank
 * count it sets.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows;
using System.ComponentModel;
using System.Threading.Tasks;
using System.IO;
using System.Timers;
using Microsoft.Win32;
using Monitor_USB_Upgrade_Tool.Alririo_Class;
using Monitor_USB_Upgrade_Tool.Properties;

namespace Monitor_USB_Upgrade_Tool
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Holds one matching monitor found by Detect_Current_Monitor_Info; that method fills every
        /// property except Monitor_Index, which is left at 0.
        /// </summary>
        public class Alririo_Monitor_Info
        {
            public string Model_Name { get; set; }
            public string Device_Name { get; set; }
            public int Monitor_Index { get; set; }
            public string FullPath_Device_ID { get; set; }
        }

        private const double UI_OPACITY_ENABLE = 1.0;
        private const double UI_OPACITY_DISABLE = 0.3;
        /// <summary>
        /// Open_RTK_USB_HUB gives up once its try count exceeds this value.
        /// </summary>
        private const int MAX_ERROR_COUNT = 5;
        private const string CURRENT_SUPPORTED_MODEL = "Alririo XV282K KV";
        private const string WRITE_FW_FAILED = "Write FW to monitor failed, please help to check the USB connection, and try again.";

        Alririo_ReadEDID read_EDID_class = new Alririo_ReadEDID();
        /// <summary>
        /// Filled only by Detect_Current_Monitor_Info, which clears it first; its first entry
        /// supplies the model label.
        /// </summary>
        ObservableCollection<Alririo_Monitor_Info> Alririo_Monitor_Connected_List = new ObservableCollection<Alririo_Monitor_Info>();

        int Curr_Connect_Alririo_num;
        /// <summary>
        /// ComboBox_Model_Name_SelectionChanged forces the selection back to this index, and
        /// Detect_Current_Monitor_Info resets it to 0.
        /// </summary>
        int selected_monitor_index = 0;
        int num_connected_monitor = 0;

        /// <summary>
        /// Result of the hub open done when the update is confirmed; the completion handler shows
        /// the success state only when this is true.
        /// </summary>
        bool RTK_USB_HUB_Status;
        bool USB_HUB_Detection_Result;
        /// <summary>
        /// The whole firmware file as read by ReadAllBytes; Parse_FW_File copies it out bank by
        /// bank.
        /// </summary>
        byte[] FW_Data;
        /// <summary>
        /// One 256-byte row buffer reused by Parse_FW_File and WriteFWtoMonitor; both clear it
        /// before filling it.
        /// </summary>
        byte[] WriteData = new byte[256];

        /// <summary>
        /// Sized from MAX_BANK_COUNT when the window is built; ReadAllBytes changes that count for
        /// each file and sizes this array and the two end-address arrays to it again.
        /// </summary>
        byte[,,] FW_Data_Block = new byte[RTK_I2C_Command.MAX_BANK_COUNT, 256, 256];

        /// <summary>
        /// Per bank, the index of the last row that holds any byte other than 0xFF, or 0 when the
        /// whole bank is 0xFF. It sets how many rows WriteFWtoMonitor writes and the progress
        /// total.
        /// </summary>
        byte[] BANK_A15A8_END_ADDRESS = new byte[RTK_I2C_Command.MAX_BANK_COUNT];
        /// <summary>
        /// Per bank, the column of the last byte other than 0xFF within that last row; used only as
        /// the end of the bank's final CRC check.
        /// </summary>
        byte[] BANK_A7A0_END_ADDRESS = new byte[RTK_I2C_Command.MAX_BANK_COUNT];

        /// <summary>
        /// Runs WriteFWtoMonitor off the UI thread; its handlers are attached in
        /// Init_WriteFW_BackgroundWorker, and callers check IsBusy so only one write runs at a
        /// time.
        /// </summary>
        BackgroundWorker background_WriteFW = new BackgroundWorker();
        public MainWindow()
        {
            InitializeComponent();

            // Merging the language table makes keys such as Preparing and Status_Updating resolve
            // through this.Resources; the lookups check for null, so a missing key leaves the
            // status label as it was.
            Resources.MergedDictionaries.Add(Alririo_Multi_Language.Get_Language_Table());
            this.Closing += OnClosing;
            this.Closed += MainWindow_Closed;
            Label_ModelName.Content = CURRENT_SUPPORTED_MODEL;
            // The hub is opened without blocking the window; Set_USBHUB_Detection_Result_UI later
            // hides the start-up grid and shows either the browse controls or the no-device
            // prompt.
            FireAndForget_OpenUSBHUB();
            Init_WriteFW_BackgroundWorker();

        }


        private void OnClosing(object sender, CancelEventArgs cancelEventArgs)
        {

        }
        private void MainWindow_Closed(object sender, EventArgs e)
        {
            // Closes the hub device and then releases the SDK, the reverse of the init and open
            // done in Open_RTK_USB_HUB.
            RTK_USB_Hub_SDK.RH_CloseDevice();
            RTK_USB_Hub_SDK.RH_ReleaseDevice();

        }

        private void ComboBox_Model_Name_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // Assigning the index back reverts any pick the user makes, so the combo box keeps
            // showing the entry at selected_monitor_index.
            ComboBox_Model_Name.SelectedIndex = selected_monitor_index;

        }

        private void Button_Browse_Click(object sender, RoutedEventArgs e)
        {
            // OpenLoadFile sets Button_Update.IsEnabled from the dialog result, so the opacity
            // below follows it: a cancelled dialog leaves Update dimmed and disabled.
            OpenLoadFile();
            Label_Status.Content = "";
            Label_percentage.Content = "0 %";
            ProgressBar_Updatde_Status.Value = 0;
            Button_Update.Opacity = Button_Update.IsEnabled ? UI_OPACITY_ENABLE : UI_OPACITY_DISABLE;

        }


        private void Button_Update_Click(object sender, RoutedEventArgs e)
        {
            // Only shows the confirm prompt; the write starts from
            // Button_Updated_Confirm_OK_Click. Update is disabled meanwhile so it cannot be
            // pressed twice, and Cancel re-enables it.
            Grid_Updated_Confirm.Visibility = Visibility.Visible;
            Button_Update.IsEnabled = false;
            Button_Update.Opacity = UI_OPACITY_DISABLE;
        }

        private void ProgressBar_Updated_Status_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The value is truncated, so 99.9 shows as 99 %.
            Label_percentage.Content = ((int)ProgressBar_Updatde_Status.Value).ToString() + " %";
        }

        private void Button_No_Device_Confirm_OK_Click(object sender, RoutedEventArgs e)
        {
            Grid_No_Device.Visibility = Visibility.Hidden;
            // The start-up grid stays visible while the hub is retried and is hidden again by
            // Set_USBHUB_Detection_Result_UI, whatever the outcome.
            Grid_Init.Visibility = Visibility.Visible;
            FireAndForget_OpenUSBHUB();
        }

        private void Button_No_Device_Confirm_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();

        }

        private void Button_Updated_Confirm_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Grid_Updated_Confirm.Visibility = Visibility.Hidden;
            Button_Update.IsEnabled = true;
            Button_Update.Opacity = UI_OPACITY_ENABLE;
        }

        private void Button_Updated_Confirm_OK_Click(object sender, RoutedEventArgs e)
        {
            Grid_Updated_Confirm.Visibility = Visibility.Hidden;
            // Guards against starting a second write while one is running, since RunWorkerAsync
            // would throw in that case.
            if (background_WriteFW.IsBusy != true)
            {
                // The hub is opened again right before writing, and the result is kept for the
                // completion handler; on failure the no-device prompt appears and nothing is
                // written.
                RTK_USB_HUB_Status = Open_RTK_USB_HUB();
                Set_USBHUB_Detection_Result_UI(RTK_USB_HUB_Status);
                if (RTK_USB_HUB_Status)
                {
                    Button_Update.IsEnabled = false;
                    Button_Update.Opacity = UI_OPACITY_DISABLE;

                    Button_Browse.IsEnabled = false;
                    Button_Browse.Opacity = UI_OPACITY_DISABLE;

                    if (this.Resources["Preparing"] != null)
                    {
                        Label_Status.Content = this.Resources["Preparing"].ToString();
                    }
                    
                    TextBlock_Warning_Message.Visibility = Visibility.Visible;

                    // Update and Browse stay disabled until background_WriteFW_WorkerCompleted
                    // re-enables them after success or an exception.
                    background_WriteFW.RunWorkerAsync();
                }
            }
        }

        private void FireAndForget_OpenUSBHUB()
        {

            // The returned task is discarded, so the constructor and the retry handler return at
            // once without waiting for the hub.
            _ =  Task.Run(Task_OpenUSBHUB);
        }

        private async Task Task_OpenUSBHUB()
        {
            // ConfigureAwait(false) lets the continuation run on a pool thread, so
            // Set_USBHUB_Detection_Result_UI is reached off the UI thread and has to go through
            // the Dispatcher.
            bool result = await Task.Run(() =>
            {
                return Open_RTK_USB_HUB();
            }).ConfigureAwait(false);
            Set_USBHUB_Detection_Result_UI(result);
        }

        private void Set_USBHUB_Detection_Result_UI(bool result)
        {

            // Each branch sets the same controls either directly, when already on the UI thread as
            // from the confirm handler, or through a blocking Dispatcher.Invoke from a pool
            // thread.
            if (result)
            {
                if (this.Dispatcher.CheckAccess())
                {
                    Grid_No_Device.Visibility = Visibility.Hidden;
                    Button_Browse.Opacity = UI_OPACITY_ENABLE;
                    Button_Browse.IsEnabled = true;
                    Grid_Init.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        Grid_No_Device.Visibility = Visibility.Hidden;
                        Button_Browse.Opacity = UI_OPACITY_ENABLE;
                        Button_Browse.IsEnabled = true;
                        Grid_Init.Visibility = Visibility.Hidden;
                    });
                }

                if (App.IsSilentMode)
                {
                    // In silent mode a found hub leads straight to loading App.FW_Path and writing
                    // it, on the calling thread, which after start-up is a pool thread.
                    OpenLoadFilebyCommandLine();
                }
            }
            else
            {
                if (this.Dispatcher.CheckAccess())
                {
                    Grid_No_Device.Visibility = Visibility.Visible;
                    Button_Update.Opacity = UI_OPACITY_DISABLE;
                    Button_Browse.Opacity = UI_OPACITY_DISABLE;
                    Button_Update.IsEnabled = false;
                    Button_Browse.IsEnabled = false;
                    Grid_Init.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        Grid_No_Device.Visibility = Visibility.Visible;
                        Button_Update.Opacity = UI_OPACITY_DISABLE;
                        Button_Browse.Opacity = UI_OPACITY_DISABLE;
                        Button_Update.IsEnabled = false;
                        Button_Browse.IsEnabled = false;
                        Grid_Init.Visibility = Visibility.Hidden;
                    });
                }

                if (App.IsSilentMode)
                {
                    // Without a hub the silent run reports to the console and shuts the
                    // application down through the application dispatcher.
                    Console.WriteLine("Please help to check the USB connection, and try again.");

                    Application.Current.Dispatcher.Invoke(Application.Current.Shutdown);
                }
            }
        }

        private bool Open_RTK_USB_HUB()
        {
            int try_open_hub_count = 0;

            // If the SDK fails to initialize it is released at once and no open is attempted.
            if (RTK_USB_Hub_SDK.RH_InitDevice() == false)
            {
                RTK_USB_Hub_SDK.RH_ReleaseDevice();
                return false;
            }
            bool Is_USB_HUB_Open = false;
            while (Is_USB_HUB_Open != true)
            {
                // A try succeeds only if the device on port 2 opens, the I2C link is configured,
                // and a one-byte read at 0x6F returns true.
                if (RTK_USB_Hub_SDK.RH_OpenDevice(RTK_USB_Hub_SDK.RTK_USB_PID, RTK_USB_Hub_SDK.RTK_USB_VID, USB_HUB_PORT.PORT_2) == RTK_USB_Hub_SDK.RTK_USBHUB_SUCCESS &&
                    RTK_USB_Hub_SDK.RH_I2CConfigImpl(RTK_USB_Hub_SDK.I2C_SLAVEADDRESS, I2C_SPEED.NORMAL_SPEED, 1) == RTK_USB_Hub_SDK.I2C_SUCCESS)
                {
                    Byte Monitor_Status = 0;

                    Is_USB_HUB_Open = RTK_I2C_Command.I2C_Read(0x6F, ref Monitor_Status);
                }
                // The count is checked after every try, including a successful one: a success on
                // tries 1 to 5 returns true, while the sixth try brings the count to 6, which
                // exceeds 5 and returns false.
                try_open_hub_count++;
                if (try_open_hub_count > MAX_ERROR_COUNT)
                {
                    // Only the device is closed here; unlike the init failure above, the SDK is
                    // not released.
                    RTK_USB_Hub_SDK.RH_CloseDevice();
                    return false;
                }
            }
            return true;

        }

        private void OpenLoadFile()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();

            openFileDialog.Title = "Select file";
            openFileDialog.InitialDirectory = @"C:\Users\Downloads\";
            openFileDialog.Filter = "bin files (*.*)|*.bin";
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;

            bool? valid;
            valid = openFileDialog.ShowDialog();
            // A cancelled or closed dialog disables Update; a chosen file is read and parsed at
            // once, before Update is enabled.
            if (valid == true && openFileDialog.FileName != null)
            {
                TextBlock_File_Path.Text = openFileDialog.FileName;
                ReadAllBytes(openFileDialog.FileName);
                Parse_FW_File();
                Button_Update.IsEnabled = true;
            }
            else
            {
                Button_Update.IsEnabled = false;

            }
        }

        private void OpenLoadFilebyCommandLine()
        {
            // Only checks that the path is over 4 characters, contains ".bin" somewhere and names
            // an existing file; it does not check that the name ends with it.
            if (App.FW_Path.Length > 4 && App.FW_Path.Contains(".bin") && File.Exists(App.FW_Path))
            {
                Console.WriteLine("Write FW to monitor, please wait...");
                // The file is read and parsed on the current thread and the write is handed to the
                // BackgroundWorker; shutdown comes later from its completion handler.
                ReadAllBytes(App.FW_Path);
                Parse_FW_File();
                Console.WriteLine("\r0%");
                WriteFWbyCommandLine();
            }
            else
            {

                Console.WriteLine("Please select correct FW file");
                // A bad path ends the silent run without writing anything to the monitor.
                Application.Current.Dispatcher.Invoke(Application.Current.Shutdown);

            }

        }

        private void ReadAllBytes(String fileName)
        {
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                FW_Data = new byte[fs.Length];
                fs.Read(FW_Data, 0, (int)fs.Length);

                // Integer division drops any tail shorter than 65536 bytes: a 262144-byte file
                // gives 4 banks, a 200000-byte file gives 3 and its last 3392 bytes are never
                // parsed or written, and a file under 65536 bytes gives 0 banks. The count is
                // stored on RTK_I2C_Command and read by every later loop over banks.
                RTK_I2C_Command.MAX_BANK_COUNT = (int)fs.Length / 65536;
                FW_Data_Block = new byte[RTK_I2C_Command.MAX_BANK_COUNT, 256, 256];
                BANK_A15A8_END_ADDRESS = new byte[RTK_I2C_Command.MAX_BANK_COUNT];
                BANK_A7A0_END_ADDRESS = new byte[RTK_I2C_Command.MAX_BANK_COUNT];

            }
        }

        /// <summary>
        /// Splits FW_Data into FW_Data_Block[bank, row, column], where row r of bank b is the 256
        /// bytes starting at 65536*b + 256*r, then records each bank's end row and column.
        /// </summary>
        private void Parse_FW_File()
        {
            int offset = 0;
            int temp = 0xff;

            //Clear arrary
            Array.Clear(WriteData, 0, WriteData.Length);
            // Clearing the end-address arrays means a bank that is all 0xFF keeps end row 0 and
            // end column 0.
            Array.Clear(FW_Data_Block, 0, FW_Data_Block.Length);
            Array.Clear(BANK_A15A8_END_ADDRESS, 0, BANK_A15A8_END_ADDRESS.Length);
            Array.Clear(BANK_A7A0_END_ADDRESS, 0, BANK_A7A0_END_ADDRESS.Length);

            //Phare FW
            for (int bank = 0; bank < RTK_I2C_Command.MAX_BANK_COUNT; bank++)
            {
                offset = 65536 * bank;
                for (int i = 0; i < 256; i++)
                {
                    // Each pass copies the next 256 bytes, so 256 passes cover exactly the bank's
                    // 65536 bytes.
                    Buffer.BlockCopy(FW_Data, offset, WriteData, 0, 256);
                    offset += 256;
                    for (int j = 0; j < 256; j++)
                    {
                        FW_Data_Block[bank, i, j] = WriteData[j];
                    }
                    Array.Clear(WriteData, 0, WriteData.Length);
                }

                //Find BANK_A15A8_END_ADDRESS
                for (int i = 255; i >= 0; i--)
                {
                    // ANDing every byte of a row stays 0xFF only when all 256 bytes are 0xFF, so
                    // the first row from the top that breaks this is the bank's last used row.
                    temp = 0xff;
                    for (int j = 0; j < 256; j++)
                    {
                        temp = temp & FW_Data_Block[bank, i, j];
                    }
                    if (0xff != temp)
                    {
                        // Example: if the last byte other than 0xFF sits at offset 0x1234 inside a
                        // bank, the end row is 0x12 (18) and the end column is 0x34 (52).
                        BANK_A15A8_END_ADDRESS[bank] = (byte)i;
                        //Find BANK_A7A0_END_ADDRESS
                        for (int j = 255; j >= 0; j--)
                        {
                            if (0xff != FW_Data_Block[bank, BANK_A15A8_END_ADDRESS[bank], j])
                            {
                                BANK_A7A0_END_ADDRESS[bank] = (byte)j;
                                break;
                            }
                        }

                        break;
                    }
                }
            }
        }

        private void WriteFWtoMonitor()
        {
            int bank = 0;
            // The total starts at 100 and adds each bank's end row, while each bank adds only 1
            // plus its end row to current_progress. Example: two banks ending at rows 10 and 20
            // give a total of 130 and 32 steps, so the bar tops out near 24 % before the final set
            // to 100.
            int total_progress = 100;
            int current_progress = 0;

            for (int i = 0; i < RTK_I2C_Command.MAX_BANK_COUNT; i++)
                total_progress += BANK_A15A8_END_ADDRESS[i];

            // The device is put into ISP mode and given 100 ms before flash setup; hardware and
            // software write protection are both lifted before any erase.
            RTK_I2C_Command.EnterISPMode();
            System.Threading.Thread.Sleep(100);
            RTK_I2C_Command.SetDefaultValue();
            RTK_I2C_Command.DetectFlashType();
            RTK_I2C_Command.Disable_Flash_HW_WriteProtection();
            RTK_I2C_Command.Disable_Flash_SW_WriteProtection(RTK_I2C_Command.DISABLE_SW_PROTECTION);

            Dispatcher.Invoke(() =>
            {
                if (this.Resources["Status_Updating"] != null)
                {
                    Label_Status.Content = this.Resources["Status_Updating"].ToString();
                }
            });


            for (bank = 0; bank < RTK_I2C_Command.MAX_BANK_COUNT; bank++)
            {
                Array.Clear(WriteData, 0, WriteData.Length);
                // Banks are written from the highest index down to 0; Bank_Erase and then
                // Sector_Erase are called with that bank index before its rows are written.
                RTK_I2C_Command.Bank_Erase((byte)(RTK_I2C_Command.MAX_BANK_COUNT - bank - 1));
                RTK_I2C_Command.Sector_Erase((byte)(RTK_I2C_Command.MAX_BANK_COUNT - bank - 1));

                for (int i = 0; i < 256; i++)
                {
                    WriteData[i] = FW_Data_Block[(RTK_I2C_Command.MAX_BANK_COUNT - bank - 1), 0, i];
                }
                // Row 0 goes through its own first-256-byte call; a false result throws, the write
                // stops at that bank, and the BackgroundWorker hands the exception to the
                // completion handler as e.Error.
                if (RTK_I2C_Command.WriteOneBankData_to_Flash_1st256Byte((byte)(RTK_I2C_Command.MAX_BANK_COUNT - bank - 1), WriteData) == false)
                    throw new IOException(WRITE_FW_FAILED);
                // This first check spans row 0 column 0 to row 0 column END_ADDRESS.
                RTK_I2C_Command.CRC_Check((byte)(RTK_I2C_Command.MAX_BANK_COUNT - bank - 1), 0, 0, (byte)(RTK_I2C_Command.MAX_BANK_COUNT - bank - 1), 0, RTK_I2C_Command.END_ADDRESS);
                current_progress++;
                // Address is an int, so an end address of 255 ends the loop instead of wrapping;
                // it is cast to a byte where it is passed on.
                for (int Address = 1; Address <= BANK_A15A8_END_ADDRESS[(RTK_I2C_Command.MAX_BANK_COUNT - bank - 1)]; Address++)
                {
                    Array.Clear(WriteData, 0, WriteData.Length);
                    for (int i = 0; i < 256; i++)
                    {
                        WriteData[i] = FW_Data_Block[(RTK_I2C_Command.MAX_BANK_COUNT - bank - 1), Address, i];
                    }

                    // Rows after the end row are not written and are left as erased; the row index
                    // is passed on as the address byte.
                    if (RTK_I2C_Command.WriteOneBankData_to_Flash_After2nd256Byte((byte)(RTK_I2C_Command.MAX_BANK_COUNT - bank - 1), (byte)Address, WriteData) == false)
                        throw new IOException(WRITE_FW_FAILED);
                    current_progress++;

                    // Invoke blocks the worker until the UI thread has moved the bar, once per
                    // row; the carriage return makes the console line rewrite in place.
                    Dispatcher.Invoke(() =>
                    {
                        ProgressBar_Updatde_Status.Value = (double)current_progress / total_progress * 100;
                        Console.Write("\rStatus: {0}%", (int)((double)current_progress / total_progress * 100));
                    });
                }
                // The bank's CRC check covers the range from row 0 column 0 up to its end row and
                // column found by Parse_FW_File. Nothing here reads the result of either
                // CRC_Check call.
                RTK_I2C_Command.CRC_Check((byte)(RTK_I2C_Command.MAX_BANK_COUNT - bank - 1), 0, 0, (byte)(RTK_I2C_Command.MAX_BANK_COUNT - bank - 1), BANK_A15A8_END_ADDRESS[(RTK_I2C_Command.MAX_BANK_COUNT - bank - 1)], BANK_A7A0_END_ADDRESS[(RTK_I2C_Command.MAX_BANK_COUNT - bank - 1)]);


            }

            System.Threading.Thread.Sleep(RTK_I2C_Command.I2C_DELAY_TIME);
            // ENABLE_SW_PROTECTION turns software write protection back on, the reverse of the
            // DISABLE_SW_PROTECTION used before the writes. This has to come before ResetMCU.
            RTK_I2C_Command.Disable_Flash_SW_WriteProtection(RTK_I2C_Command.ENABLE_SW_PROTECTION);
            System.Threading.Thread.Sleep(RTK_I2C_Command.I2C_DELAY_TIME);
            RTK_I2C_Command.ResetMCU();


            // The bar is set to 100 here because current_progress never reaches total_progress
            // during the loop.
            Dispatcher.Invoke(() =>
            {
                ProgressBar_Updatde_Status.Value = 100;
            });
            Console.Write("\r100%");
        }

        private void WriteFWbyCommandLine()
        {
            // Same IsBusy guard as the confirm handler; a call while a write is running starts
            // nothing.
            if (background_WriteFW.IsBusy != true)
            {
                background_WriteFW.RunWorkerAsync();
            }

        }


        private void Init_WriteFW_BackgroundWorker()
        {
            background_WriteFW.DoWork += background_WriteFW_working;
            background_WriteFW.RunWorkerCompleted += background_WriteFW_WorkerCompleted;
            // Cancellation is enabled, but the DoWork handler checks CancellationPending only
            // before it starts; once WriteFWtoMonitor begins it runs to its end or to an
            // exception.
            background_WriteFW.WorkerSupportsCancellation = true;
        }

        private void background_WriteFW_working(object sender, DoWorkEventArgs e)
        {
            // Check Cancelled flag in BackgroundWorker
            if (background_WriteFW.CancellationPending)
            {
                // Setting e.Cancel makes the completion handler see Cancelled and skip both of its
                // branches.
                e.Cancel = true;
                return;
            }
            else
            {
                // Exceptions from the write are not caught here, so they reach RunWorkerCompleted
                // as e.Error.
                WriteFWtoMonitor();
            }
        }

        private void background_WriteFW_WorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Success UI is shown only if the run was not cancelled, threw nothing, and the last
            // hub open worked.
            if ((e.Cancelled != true) && (e.Error == null) && RTK_USB_HUB_Status)
            {
                Button_Update.IsEnabled = true;
                Button_Update.Opacity = UI_OPACITY_ENABLE;
                Button_Browse.IsEnabled = true;
                Button_Browse.Opacity = UI_OPACITY_ENABLE;

                if (this.Resources["Status_Updated_Successful"] != null)
                {
                    Label_Status.Content = this.Resources["Status_Updated_Successful"].ToString();
                }

                TextBlock_Warning_Message.Visibility = Visibility.Hidden;
                Console.WriteLine("Finish");
            }
            else if (e.Error != null)
            {
                // In silent mode this handler runs on a pool thread, so the controls are set
                // through the Dispatcher.
                Console.WriteLine(e.Error.Message);
                Dispatcher.Invoke(() =>
                {
                    Button_Update.IsEnabled = true;
                    Button_Update.Opacity = UI_OPACITY_ENABLE;
                    Button_Browse.IsEnabled = true;
                    Button_Browse.Opacity = UI_OPACITY_ENABLE;
                    Label_Status.Content = e.Error.Message;
                    TextBlock_Warning_Message.Visibility = Visibility.Hidden;
                });
            }

            // Silent mode shuts down after every run, whatever the outcome, going through the
            // application dispatcher because this handler may run on a pool thread.
            if (App.IsSilentMode)
            {
                Application.Current.Dispatcher.Invoke(Application.Current.Shutdown);
            }

        }



        void Detect_Current_Monitor_Info()
        {
            // AlririoListConnectMonitor refreshes the static lists read below, which are indexed
            // in parallel: entry i of the model, device name, device ID and full-path lists
            // describe one monitor.
            Alririo_ReadEDID.AlririoListConnectMonitor();
            // This counts every connected monitor, matching or not; the counters and selection are
            // reset so each call starts fresh.
            num_connected_monitor = Alririo_ReadEDID.Get_Monitor_ModelName_List().Count;
            selected_monitor_index = 0;
            Curr_Connect_Alririo_num = 0;

            Alririo_Monitor_Connected_List.Clear();
            for (int i = 0; i < Alririo_ReadEDID.Get_Monitor_ModelName_List().Count; i++)
            {

                // A monitor is kept only when its device ID contains ACR and its model name
                // contains B248Y.
                if (Alririo_ReadEDID.Get_Monitor_DeviceID_List()[i].Contains("ACR"))
                {
                    if (Alririo_ReadEDID.Get_Monitor_ModelName_List()[i].Contains("B248Y"))
                    {
                        Alririo_Monitor_Connected_List.Add(new Alririo_Monitor_Info { Model_Name = Alririo_ReadEDID.Get_Monitor_ModelName_List()[i], Device_Name = Alririo_ReadEDID.Get_Monitor_DeviceName_List()[i], FullPath_Device_ID = Alririo_ReadEDID.Get_Monitor_FullPath_DeviceID_List()[i] });
                        Curr_Connect_Alririo_num++;
                    }
                }
            }

            // With no match the no-device prompt is shown and the model label keeps its previous
            // text.
            if (Curr_Connect_Alririo_num == 0)
            {
                Grid_No_Device.Visibility = Visibility.Visible;
                return;
            }
            Label_ModelName.Content = Alririo_Monitor_Connected_List[0].Model_Name;
        }
    }


}
