/*
 * Reads and writes string values in the Windows registry. The HKLM getters and setters choose the
 * 64-bit view, the 32-bit view or the process's default view by OR-ing a WOW64 flag, or 0, into
 * the access mask. All of them go through GetStringRegKey and SetStringRegKey, which open the key
 * with P/Invoke, do one query or set, and close the handle in a finally block. SaveUserValue
 * instead uses the managed Registry API under the current user, and Combine joins key paths.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Devart.Common
{
    public static class RegistryHelper
    {
 	    /// <summary>
 	    /// HKEY_CURRENT_USER is public so callers can pass it to TryGetHK32StringValue;
 	    /// HKEY_LOCAL_MACHINE is used only inside this class.
 	    /// </summary>
 	    public static readonly UIntPtr HKEY_CURRENT_USER = new UIntPtr(0x80000001u);
	    private static readonly UIntPtr HKEY_LOCAL_MACHINE = new UIntPtr(0x80000002u);

        /// <summary>
        /// Access masks passed to RegOpenKeyEx; the read-write mask contains every bit of the read
        /// mask plus write bits.
        /// </summary>
        private const int KEY_READ = 0x20019;
        private const int KEY_READ_WRITE = 0x2001F;
        private const int KEY_WOW64_64KEY = 0x0100;
        private const int KEY_WOW64_32KEY = 0x0200;

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern Int32 RegOpenKeyEx(UIntPtr hKey, string subKey, Int32 ulOptions, Int32 samDesired, out UIntPtr hkResult);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern Int32 RegCloseKey(UIntPtr hKey);

		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern Int32 RegQueryValueExW(UIntPtr hKey, string lpValueName, Int32 lpReserved, out uint lpType, StringBuilder lpData, ref uint lpcbData);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern UInt32 RegSetValueEx(UIntPtr hKey, string lpValueName, Int32 Reserved, RegistryValueKind dwType, string lpData, UInt32 cbData);

        public static string GetHKLM64StringValue(string subKeyName, string valueName)
        {
            return GetStringRegKey(HKEY_LOCAL_MACHINE, subKeyName, valueName, KEY_WOW64_64KEY);
        }

        public static string GetHKLM32StringValue(string subKeyName, string valueName)
        {
            return GetStringRegKey(HKEY_LOCAL_MACHINE, subKeyName, valueName, KEY_WOW64_32KEY);
        }

        public static string GetHKLMStringValue(string subKeyName, string valueName)
        {
            return GetStringRegKey(HKEY_LOCAL_MACHINE, subKeyName, valueName, 0);
        }

        
        public static bool SetHKLM64StringValue(string subKeyName, string valueName, string value)
        {
            return SetStringRegKey(subKeyName, valueName, value, KEY_WOW64_64KEY);
        }

        public static bool SetHKLM32StringValue(string subKeyName, string valueName, string value)
        {
            return SetStringRegKey(subKeyName, valueName, value, KEY_WOW64_32KEY);
        }

        public static bool SetHKLMStringValue(string subKeyName, string valueName, string value)
        {
            return SetStringRegKey(subKeyName, valueName, value, 0);
        }
        
        

        /// <summary>
        /// Reads a string from the 32-bit view; false when the key or the value is missing or empty.
        /// </summary>
        public static bool TryGetHK32StringValue(UIntPtr hKey, string subKeyName, string valueName, out string value)
        {
            value = GetStringRegKey(hKey, subKeyName, valueName, KEY_WOW64_32KEY);
            return !string.IsNullOrEmpty(value);
        }

        public static string GetHKCUStringValue(string subKeyName, string valueName)
        {
            return GetStringRegKey(HKEY_CURRENT_USER, subKeyName, valueName, 0);
        }

        /// <summary>
        /// Joins two key paths with exactly one backslash between them. "A" and "B" give "A\B", and
        /// "A\" and "\B" also give "A\B". When only one side has the backslash, the two are simply
        /// concatenated. A null or empty side returns the other one unchanged.
        /// </summary>
        public static string Combine(string path1, string path2)
        {
            const char backSlash = '\\';

            if (string.IsNullOrEmpty(path1))
                return path2;
            
            if (string.IsNullOrEmpty(path2))
                return path1;

            bool backSlashInFirst = path1[path1.Length - 1] == backSlash;
            bool backSlashInSecond = path2[0] == backSlash;
            
            if (!backSlashInFirst && !backSlashInSecond)
                return string.Concat(path1, backSlash, path2);
            else
                if (backSlashInFirst)
                    if (backSlashInSecond)
                        return path1.Substring(0, path1.Length - 1) + path2;
            
            return path1 + path2;
        }


        /// <summary>
        /// Opens the current-user subkey for writing, creating it if it is missing, and stores the
        /// value with the type RegistryKey.SetValue picks. Any exception is swallowed, so a failed
        /// write is silent.
        /// </summary>
        public static void SaveUserValue(string subKeyName, string valueName, object value)
        {
            RegistryKey key = null;
            try
            {
                try
                {
                    key = Registry.CurrentUser.OpenSubKey(subKeyName, true);
                    if (key == null)
                        key = Registry.CurrentUser.CreateSubKey(subKeyName, RegistryKeyPermissionCheck.ReadWriteSubTree);
                    if (key != null)
                        key.SetValue(valueName, value);
                }
                catch 
                {
                }
            }
            finally
            {
                // Disposing closes the key handle whether or not the write succeeded.
                if (key != null)
                    key.Dispose();
            }
        }

        /// <summary>
        /// Returns an empty string, never null, when the key cannot be opened or the query fails.
        /// </summary>
        private static string GetStringRegKey(UIntPtr hKey, string keyName, string valueName, int options)
        {
            UIntPtr hOpenedKey = UIntPtr.Zero;
            string stringResult = string.Empty;
            try
            {
                Int32 errorCode = RegOpenKeyEx(hKey, keyName, 0, KEY_READ | options, out hOpenedKey);
                if (errorCode == 0)
                {
                    // bufLength is a byte count, so 4096 bytes hold at most 2048 UTF-16 characters
                    // including the terminator. A longer value makes the query return nonzero, and
                    // the result stays empty.
                    uint bufLength = 4096;
                    StringBuilder sb = new StringBuilder((int)bufLength);
                    uint type;
                    if (0 == RegQueryValueExW(hOpenedKey, valueName, 0, out type, sb, ref bufLength))
                        stringResult = sb.ToString();
                }
            }
            finally
            {
                // The handle is closed only if the open succeeded and set it to a nonzero value.
                if (hOpenedKey != UIntPtr.Zero)
                    RegCloseKey(hOpenedKey);
            }
            return stringResult;
        }

        /// <summary>
        /// Always targets HKEY_LOCAL_MACHINE and only opens an existing key, so a missing key
        /// returns false instead of being created.
        /// </summary>
        private static bool SetStringRegKey(string keyName, string valueName, string value, int options)
        {
            UIntPtr hOpenedKey = UIntPtr.Zero;
            bool stringResult = false;
            try
            {
                Int32 errorCode = RegOpenKeyEx(HKEY_LOCAL_MACHINE, keyName, 0, KEY_READ_WRITE | options, out hOpenedKey);
                // The byte count covers the UTF-16 characters plus the terminating null: "abc" is
                // (3 + 1) * 2 = 8 bytes. The method returns true only when both the open and the
                // set return 0.
                if (errorCode == 0)
                    if (0 == RegSetValueEx(hOpenedKey, valueName, 0, RegistryValueKind.String, value, (uint)((value.Length + 1) * 2)))
                        stringResult = true;
            }
            finally
            {
                if (hOpenedKey != UIntPtr.Zero)
                    RegCloseKey(hOpenedKey);
            }
            return stringResult;
        }
    }
}
