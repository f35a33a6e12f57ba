/*
 * Wraps the Windows private-profile API so configuration values can be stored and read by section
 * and key in a plain INI file. Both constructors fix the target path, then make sure its folder
 * and an empty file exist before any read or write, so later calls never target a missing path.
 * The parameterless constructor uses a VELROLIO folder under the user's Personal folder.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Text;


namespace VELROLIO.Utils
{
    public class INIUtil
    {
        #region DllImport
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
        #endregion

        /// <summary>
        /// filePath
        /// </summary>
        public string filePath { get; set; }

        public INIUtil()
        {
            this.filePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\VELROLIO\\config.ini";
            string folder = Path.GetDirectoryName(filePath);
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            if (!File.Exists(filePath))
            {
                // File.Create returns an open stream, and closing it at once releases the handle
                // so the kernel32 calls can open the file themselves.
                File.Create(this.filePath).Close();
            }
        }

        public INIUtil(string _filePath)
        {
            this.filePath = _filePath;
            string folder = Path.GetDirectoryName(filePath);
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            if (!File.Exists(filePath))
            {
                File.Create(this.filePath).Close();
            }
        }

        /// <summary>
        /// 写入INI文件
        /// </summary>
        /// <param name="section">段</param>
        /// <param name="Key">键</param>
        /// <param name="Value">值</param>
        public void SetValue(string section, string Key, string Value)
        {
            WritePrivateProfileString(section, Key, Value, filePath);
        }

        /// <summary>
        /// 读出INI文件
        /// </summary>
        /// <param name="section">段</param>
        /// <param name="Key">键</param>
        /// <returns></returns>
        public string GetValue(string section, string Key)
        {
            // Values longer than 254 characters are cut to fit the 255-character buffer, and a
            // missing section or key yields the empty default.
            StringBuilder sb = new StringBuilder(255);
            GetPrivateProfileString(section, Key, "", sb, 255, filePath);
            return sb.ToString();
        }
    }
}
