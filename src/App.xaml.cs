/*
 * Handles application startup by reading command-line arguments into public static fields and
 * deciding whether the main window is shown. Only the exact three-argument form /i path /s is
 * accepted; it sets silent mode, stores the path in FW_Path and hides the window. Any other
 * argument count or form prints a usage line and shows the window, as does starting with no
 * arguments.
 */
using System;
using System.Windows;

namespace Monitor_USB_Upgrade_Tool
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public static String Executable = "0";
        /// <summary>
        /// Keeps this default unless the accepted three-argument form supplies a path.
        /// </summary>
        public static String FW_Path = ".bin";
        public static bool IsSilentMode = false;

        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        private static extern bool AllocConsole();
        [System.Runtime.InteropServices.DllImport("Kernel32.dll")]
        private static extern bool AttachConsole(int processId);
        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        private static extern bool FreeConsole();

        private void Application_Startup(object sender, StartupEventArgs e)
        {

            MainWindow dialog = new MainWindow();

            // Passing -1 attaches to the parent process's console, so the usage lines below can
            // appear in the shell that launched the tool.
            AttachConsole(-1);

            if (e.Args.Length > 0) // have argument
            {
                if (e.Args.Length == 1 )
                {
                    Console.WriteLine("Please enter correct argument, ex: Monitor_USB_Upgrade_Tool.exe /i xxxx.bin /s");
                    dialog.Show();
                }
                else if (e.Args.Length == 2)
                {
                    Console.WriteLine("Please enter correct argument, ex: Monitor_USB_Upgrade_Tool.exe /i xxxx.bin /s");
                    dialog.Show();
                }
                else if (e.Args.Length == 3) // check correct argument
                {
                    // The comparison ignores case, so /I and /S also match. The middle argument is
                    // stored as given, e.g. /i fw.bin /s sets FW_Path to fw.bin.
                    if ( (String.Compare(e.Args[0], "/i", true) == 0) && (String.Compare(e.Args[2], "/s", true) == 0) ) // 명령행 입력 맞은 경우
                    {
                        if (String.Compare(e.Args[2], "/s", true) == 0)
                            IsSilentMode = true;

                        FW_Path = e.Args[1];
                        dialog.Hide();
                    }
                    else
                    {
                        Console.WriteLine("Please enter correct argument, ex: Monitor_USB_Upgrade_Tool.exe /i xxxx.bin /s");
                        dialog.Show();
                    }
                }
                else
                {
                    Console.WriteLine("Please enter correct argument, ex: Monitor_USB_Upgrade_Tool.exe /i xxxx.bin /s");
                    dialog.Show();
                }
            }
            else
            {
                dialog.Show();
            }
        }
    }
}
