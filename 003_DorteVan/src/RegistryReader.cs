/*
 * Reads the registry through direct advapi32 calls, mainly to find where the Outlook executable is
 * registered. GetOutlookLocation reads the default value under Outlook.Application\CLSID, then
 * uses it to open that CLSID's LocalServer32 key and read its default value, both in the 64-bit
 * registry view. RegQueryValue grows its buffer until the value fits and turns the raw bytes into
 * a .NET value according to the reported registry type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;

namespace DorteVan
{
    public class RegistryReader
    {
        public const int KEY_READ = 0x20019; //Permission to query subkey data.
        public const int KEY_WRITE = 0x20006; // Permission to create subkeys
        public const int KEY_QUERY_VALUE = 0x0001; //Permission to query subkey data.
        public const int KEY_SET_VALUE = 0x0002; //Permission to set subkey data.
        public const int KEY_WOW64_64KEY = 0x0100; //Indicates that an application on 64-bit Windows should operate on the 64-bit registry view.
        public const int KEY_WOW64_32KEY = 0x0200; //Indicates that an application on 64-bit Windows should operate on the 32-bit registry view.

        /// <summary>
        /// Predefined root handles are built from unchecked int casts, so on a 64-bit process the
        /// IntPtr is sign-extended from the 32-bit value.
        /// </summary>
        public static readonly IntPtr HKEY_CLASSES_ROOT = new IntPtr(unchecked((int)0x80000000));
        public static readonly IntPtr HKEY_CURRENT_USER = new IntPtr(unchecked((int)0x80000001));
        public static readonly IntPtr HKEY_LOCAL_MACHINE = new IntPtr(unchecked((int)0x80000002));
        public static readonly IntPtr HKEY_USERS = new IntPtr(unchecked((int)0x80000003));
        public static readonly IntPtr HKEY_PERFORMANCE_DATA = new IntPtr(unchecked((int)0x80000004));
        public static readonly IntPtr HKEY_CURRENT_CONFIG = new IntPtr(unchecked((int)0x80000005));
        public static readonly IntPtr HKEY_DYN_DATA = new IntPtr(unchecked((int)0x80000006));

        /// <summary>
        /// Returns an empty string when either key cannot be opened, or when any step throws, since
        /// the exception is swallowed.
        /// </summary>
        public static string GetOutlookLocation()
        {
            IntPtr hkeyResult;
            string outlookLocation = string.Empty;
            // KEY_WOW64_64KEY makes a 32-bit process read the 64-bit view, where the classes of a
            // 64-bit install are registered.
            if (RegOpenKeyEx(HKEY_LOCAL_MACHINE, @"Software\Classes\Outlook.Application\CLSID", 0, KEY_READ | KEY_WOW64_64KEY, out hkeyResult) != 0)
                return string.Empty;

            try
            {
                // An empty name reads the key's default value, here the CLSID string.
                string application64Location = RegQueryValue(hkeyResult, @"").ToString();
                RegCloseKey(hkeyResult);
                // The CLSID string read above becomes part of the path of the second key.
                string path = @"Software\Classes\CLSID\" + application64Location + @"\LocalServer32"; 
                if (RegOpenKeyEx(HKEY_LOCAL_MACHINE, path, 0, KEY_READ | KEY_WOW64_64KEY, out hkeyResult) != 0)
                    return string.Empty;
                outlookLocation = RegQueryValue(hkeyResult, @"").ToString();
                RegCloseKey(hkeyResult);
            }
            catch { }
            finally { RegCloseKey(hkeyResult); }
            return outlookLocation;
        }
        public const int REG_NONE = 0; /* no type */
        public const int REG_SZ = 1; /* string type */
        public const int REG_EXPAND_SZ = 2; /* string, includes %ENVVAR% (expanded by caller) */
        public const int REG_BINARY = 3; /* binary format, callerspecific */
        public const int REG_DWORD = 4; /* DWORD in little endian format*/
        public const int REG_DWORD_BIG_ENDIAN = 5; /* DWORD in big endian format */
        public const int REG_LINK = 6; /* symbolic link (UNICODE) */
        public const int REG_MULTI_SZ = 7; /* multiple strings, actually separated by zeros. */
        public const int REG_RESOURCE_LIST = 8; /* resource list */
        public const int REG_FULL_RESOURCE_DESCRIPTOR = 9; /* full resource descriptor */
        public const int REG_RESOURCE_REQUIREMENTS_LIST = 10;
        public const int REG_QWORD = 11; /* QWORD in little endian format */

        [DllImport("Advapi32.dll", EntryPoint = "RegOpenKeyExW", CharSet = CharSet.Unicode)]
        private static extern int RegOpenKeyEx(IntPtr hKey, [In] string lpSubKey, int ulOptions, int samDesired, out IntPtr phkResult);

        [DllImport("Advapi32.dll", EntryPoint = "RegQueryValueExW", CharSet = CharSet.Unicode)]
        private static extern int RegQueryValueEx(IntPtr hKey, [In] string lpValueName, IntPtr lpReserved, out int lpType, [Out] byte[] lpData, ref int lpcbData);

        [DllImport("advapi32.dll", EntryPoint = "RegCloseKey")]
        private static extern int RegCloseKey(IntPtr hKey);

        private static object RegQueryValue(IntPtr key, string value)
        {
            return RegQueryValue(key, value, -1);
        }

        /// <summary>
        /// Returns defaultValue when the query result is 2 and throws Win32Exception for any other
        /// non-zero result that is not the retry code 0xea.
        /// </summary>
        private static object RegQueryValue(IntPtr key, string value, object defaultValue)
        {
            int result;
            int lpType = 0x00000000;
            // Starts with a buffer of 0xfde8 bytes; dataSize is passed by reference and, after the
            // call, holds the number of bytes actually written.
            int lpcbData = 0xfde8;
            int dataSize = lpcbData;
            byte[] lpData = new byte[lpcbData];
            // While the call returns 0xea the buffer size doubles and the query is repeated.
            while ((result = RegQueryValueEx(key, value, IntPtr.Zero, out lpType, lpData, ref dataSize)) == 0xea)
            {
                lpcbData *= 2;
                dataSize = lpcbData;
                lpData = new byte[lpcbData];
            }
            if (result == 2)
            {
                return defaultValue;
            }

            if (result != 0)
            {
                throw new Win32Exception(result);
            }
            switch (lpType)
            {
                case RegistryReader.REG_NONE:
                case RegistryReader.REG_BINARY:
                    return lpData;

                case RegistryReader.REG_DWORD:
                    // Assembles a little-endian 32-bit value, e.g. bytes 01 02 00 00 give 0x0201,
                    // which is 513.
                    return lpData[0] | (lpData[1] << 8) | (lpData[2] << 0x10) | (lpData[3] << 0x18);

                case RegistryReader.REG_DWORD_BIG_ENDIAN:
                    return lpData[3] | (lpData[2] << 8) | (lpData[1] << 0x10) | (lpData[0] << 0x18);

                case RegistryReader.REG_QWORD:
                    {
                        // The QWORD is read as two little-endian 32-bit halves; the high half is
                        // shifted up 32 bits and OR-ed with the low half.
                        uint lowPart = (uint)(lpData[0] | (lpData[1] << 8) | (lpData[2] << 0x10) | (lpData[3] << 0x18));
                        uint highPart = (uint)(lpData[4] | (lpData[5] << 8) | (lpData[6] << 0x10) | (lpData[7] << 0x18));
                        return ((long)(((ulong)highPart) << 0x20)) | lowPart;
                    }
                case RegistryReader.REG_SZ:
                    // Drops the last two bytes, the UTF-16 null terminator, before decoding.
                    return Encoding.Unicode.GetString(lpData, 0, dataSize - 2);

                case RegistryReader.REG_EXPAND_SZ:
                    return Environment.ExpandEnvironmentVariables(Encoding.Unicode.GetString(lpData, 0, dataSize - 2));

                case RegistryReader.REG_MULTI_SZ:
                    {
                        List<string> list = new List<string>();
                        // Decodes the whole block, then cuts it at each null; the loop stops at
                        // the first empty string, so "a\0bc\0\0" gives ["a","bc"].
                        string str = Encoding.Unicode.GetString(lpData, 0, dataSize);
                        int startIndex = 0;
                        int index = str.IndexOf('\0', startIndex);
                        while (index > startIndex)
                        {
                            list.Add(str.Substring(startIndex, index - startIndex));
                            startIndex = index + 1;
                            index = str.IndexOf('\0', startIndex);
                        }
                        return list.ToArray();
                    }
            }
            // Any other type, such as REG_LINK or the resource lists, is not converted.
            throw new NotSupportedException();
        }
    }
}
