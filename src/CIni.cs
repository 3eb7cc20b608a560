/*
 * Reads the license text from the key entry of the ASPOSE section in config.ini, which sits in the
 * application's base directory, through the Win32 profile API.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace AsposeTools
{
    class CIniFile
    {
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, int nSize, string lpFileName);
        [DllImport("kernel32")]
        private static extern int WritePrivateProfileString(string lpApplicationName, string lpKeyName, string lpString, string lpFileName);
        /// <summary>
        /// 读证书
        /// </summary>
        /// <returns></returns>
        public static string ReadLicense()
        {
            string filename = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "config.ini");
            if (!File.Exists(filename))
            {
                // A missing file yields an empty string rather than an error.
                return "";
            }
            // The buffer holds 4096 characters, so a longer value comes back truncated; an absent
            // key yields the empty default.
            StringBuilder temp = new StringBuilder(4096);
            GetPrivateProfileString("ASPOSE", "key", "", temp, 4096, filename);
            return temp.ToString();
        }
    }

}
