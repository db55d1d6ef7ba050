using System.Windows;

namespace Monitor_USB_Upgrade_Tool.Alririo_Class
{
    /// <summary>
    /// Status strings of the window, merged into MainWindow's Resources and read there by key.
    /// </summary>
    class Alririo_Multi_Language
    {
        public static ResourceDictionary Get_Language_Table()
        {
            ResourceDictionary Language_Table = new ResourceDictionary();

            Language_Table.Add("Preparing", "Preparing to update, please wait...");
            Language_Table.Add("Status_Updating", "Updating...");
            Language_Table.Add("Status_Updated_Successful", "Updated successfully.");

            return Language_Table;
        }
    }
}
