/*
 * Stores and loads the registration record as one text file, Lience.key, in a VELROLIO folder
 * under the user's Personal folder. ReadLience splits the stored text by fixed widths into machine
 * code, key and two date fields, and WriteLience replaces the whole file. Both I/O helpers create
 * a missing folder first and swallow I/O errors, so callers see an empty record instead of an
 * exception.
 */
using System;
using System.IO;

namespace VELROLIO.Utils
{
    public class RegistFileHelper
    {
        private static string FilePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal).ToString() + "\\VELROLIO\\";
        public static string lienceFile = FilePath + "Lience.key";

        public static void WriteLience(string info)
        {
                WriteFile(info, lienceFile);
        }

        public static (string code, string key, string createDate, string dueDate) ReadLience()
        {
            (string code, string key, string createDate, string dueDate) = ("", "", "", "");
            string lience = ReadFile(lienceFile);
            // Only two lengths are recognized: 96 characters is a code alone, and 240 is the code
            // followed by an 80-character key and two 32-character dates. Any other length,
            // including an empty or newly created file, returns four empty strings.
            switch (lience.Length)
            {
                case 96:
                    code = lience.Substring(0, 96);
                    break;
                case 96 + 144:
                    code = lience.Substring(0, 96);
                    key = lience.Substring(96, 80);
                    createDate = lience.Substring(96 + 80, 32);
                    dueDate = lience.Substring(96 + 80 + 32, 32);
                    break;
            }
            return (code, key, createDate, dueDate);
        }

        private static void WriteFile(string info, string fileName)
        {
            string folder = Path.GetDirectoryName(fileName);
            if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);
            try
            {
                // The false flag truncates the file, so each write replaces the previous record
                // instead of appending to it.
                using (StreamWriter writer = new StreamWriter(fileName, false)) 
                {
                    writer.Write(info);
                    writer.Close();
                }
            }
            catch 
            {

            }
        }

        private static string ReadFile(string fileName)
        {
            string folder = Path.GetDirectoryName(fileName);
            if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);
            if (!File.Exists(fileName))
            {
                // A missing file is created empty so the read below returns "" instead of failing.
                FileStream fs1 =  File.Create(fileName);
                fs1.Close();
            }
            string data = string.Empty;
            try
            {
                using (StreamReader reader = new StreamReader(fileName))
                {
                    data = reader.ReadToEnd();
                    reader.Close();
                }
            }
            catch 
            {

            }
            return data;
        }
    }
}
