/*
 * Reports the newest Office version whose Word install path is in the local machine registry. It
 * tries 16.0, 15.0, 14.0 and 12.0 in that order, and marks the result 64-bit when Outlook's
 * Bitness value under the same version is x64.
 */
using System;
using Microsoft.Win32;

namespace WindowsFormsApplication1.MyClass
{
    /// <summary>
    /// インストールされているOfficeのバージョンをレジストリから取得する
    /// </summary>
    public class VersionFinder
    {
        private static readonly string[,] Versions = { { "16.0", "Office2016" }, { "15.0", "Office2013" }, { "14.0", "Office2010" }, { "12.0", "Office2007" } };

        /// <summary>
        /// "Office2010"、64ビット版は"Office2010 (64 bit)"。見つからなければ空文字。
        /// </summary>
        public string GetOfficeVersion()
        {
            for (int i = 0; i < Versions.GetLength(0); i++)
            {
                string strKey = @"SOFTWARE\Microsoft\Office\" + Versions[i, 0];
                using (RegistryKey word = Registry.LocalMachine.OpenSubKey(strKey + @"\Word\InstallRoot", false))
                {
                    // A version without Word's InstallRoot Path is passed over for the next older
                    // one. If none of the four has it, the result is "".
                    if (word == null || word.GetValue("Path") == null)
                    {
                        continue;
                    }
                }
                using (RegistryKey outlook = Registry.LocalMachine.OpenSubKey(strKey + @"\Outlook", false))
                {
                    // If the Outlook key is missing, the version is still reported, only without
                    // the suffix.
                    if (outlook != null && (string)outlook.GetValue("Bitness", "") == "x64")
                    {
                        return Versions[i, 1] + " (64 bit)";
                    }
                }
                return Versions[i, 1];
            }
            return "";
        }
    }
}
