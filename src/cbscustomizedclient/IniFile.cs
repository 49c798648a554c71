/*
 * Thin wrapper over the Win32 private profile calls, bound to the one INI path held in Path.
 * Writes go straight to the file through WritePrivateProfileString. Reads fill a 255-unit buffer
 * and fall back to a caller default when the value is missing or empty.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Syromex.CBSCustomizedClient
{
    public class IniFile
    {
        /// <summary>
        /// Public field used by every call; changing it retargets later reads and writes.
        /// </summary>
        public string Path;

        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key,
            string val, string filePath);
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(
            string section,
            string key,
            string defVal,
            System.Text.StringBuilder retVal,
            int size,
            string filePath);

        // 读取INI文件指定
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string defVal, Byte[] retVal,
                                                        int size, string filePath);

        /// <summary>
        /// INIFile Constructor.
        /// </summary>
        public IniFile(string path)
        {
            Path = path;
        }

        /// <summary>
        /// 写入INI文件
        /// </summary>
        public void IniWriteValue(string section, string key, string iValue)
        {
            WritePrivateProfileString(section, key, iValue, Path);
        }

        // 字符型读取
        public string IniReadValue(string section, string key, string defaultValue=null)
        {
            System.Text.StringBuilder temp = new System.Text.StringBuilder(255);
            // The empty default makes a missing key and an empty value look the same: both return
            // defaultValue, which is null unless given.
            GetPrivateProfileString(section, key, "", temp, 255, Path);
            string value = temp.ToString();
            if (string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }
            return value;
        }

        // 整形读取
        public int IniReadValue(string section, string key, int defaultValue)
        {
            System.Text.StringBuilder temp = new System.Text.StringBuilder(255);
            GetPrivateProfileString(section, key, "", temp, 255, Path);
            string value = temp.ToString();
            if (string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }
            // A non-numeric value throws FormatException from Convert.ToInt32; values too long for
            // the buffer are cut before conversion.
            return Convert.ToInt32(value);
        }

        // 字节型读取
        public Byte[] IniReadValues(string section, string key)
        {
            // The whole 255-byte array is returned, padded with zeros after the value, so callers
            // must find its end.
            Byte[] temp = new Byte[255];
            GetPrivateProfileString(section, key, "", temp, 255, Path);
            return (temp);
        }
    }	//end of class
}
