/*
 * Decides whether the add-in may run. Check loads the saved record and validates it with
 * CheckRegist. On failure it shows any error and opens RegistWindow as a modal dialog over the
 * Revit main window, where a true DialogResult means the user registered. CheckRegist decrypts the
 * key and the dates, and it accepts the record only when the key equals the MD5 of the code and
 * today lies within the date range.
 */
using Autodesk.Revit.UI;
using System;
using System.Windows.Interop;

namespace VELROLIO.Utils
{
    public static class Register
    {
        public static bool Check()
        {
            (bool flag, string error) = CheckRegist(RegistFileHelper.ReadLience());
            if (!flag)
            {
                if (error != "")
                    TaskDialog.Show("Tip", error);
                RegistWindow registWindow = new RegistWindow();
                WindowInteropHelper helper = new WindowInteropHelper(registWindow);
                // Setting the owner handle lets CenterOwner place the dialog over the host
                // application's main window.
                helper.Owner = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
                registWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                registWindow.ShowDialog();
                if (registWindow.DialogResult == true)
                {
                    flag = true;
                }
                else
                {
                    error = "软件注册无效，请重新注册！";
                }
            }
            // Any non-empty error is shown whatever the outcome, including the message set when
            // the dialog was closed without registering.
            if (error != "")
                TaskDialog.Show("Tip", error);
            return flag;
        }

        public static (bool flag, string error) CheckRegist((string code, string key, string createDate, string dueDate) lience)
        {
            (bool flag, string error) result = (false, "");

            if (lience.key != "")
            {
                // Today is packed as a yyyyMMdd integer, so plain integer comparison orders dates
                // by year, then month, then day.
                int dateNow = Convert.ToInt32(DateTime.Now.ToString("yyyyMMdd"));
                EncryptionHelper encryHelper = new EncryptionHelper(EncryptionKeyEnum.KeyB);
                string code = encryHelper.GetMD5String(lience.code);
                string key = encryHelper.DecryptString(lience.key);
                EncryptionHelper encryHelper_day = new EncryptionHelper();
                // DecryptString returns "" on failure, and Convert.ToInt32 rejects "" with a
                // FormatException that leaves this method.
                int createDate = Convert.ToInt32(encryHelper_day.DecryptString(lience.createDate));
                int dueDate = Convert.ToInt32(encryHelper_day.DecryptString(lience.dueDate));

                if (key == code && dateNow >= createDate && dateNow <= dueDate)
                {
                    result.flag = true;
                }
                else
                {
                    // A key that does not match while today lies within the dates leaves error
                    // empty, so Check opens the dialog without a message.
                    if (dateNow < createDate || dateNow > dueDate)
                    {
                        result.error = "已超过使用期限，请重新注册！";
                    }
                }
            }
            return result;
        }
    }
}
