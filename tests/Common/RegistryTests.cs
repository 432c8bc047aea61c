/*
 * Writes a string value under a fresh key of the current user's hive with the managed registry
 * API, reads it back through RegistryHelper, and deletes the key in finally. The value holds a
 * backslash, markup characters and quotes, and must come back unchanged. A missing value or a
 * missing key reads as an empty string, and the Try form reports false.
 */
using System;
using Devart.Common;
using Microsoft.Win32;
using Xunit;

namespace Devart.Tests.Common
{
    public class RegistryTests
    {
        /// <summary>
        /// RegistryHelper reads through advapi32 what Microsoft.Win32.Registry wrote: under Mono, the
        /// stand-in reads Mono's file-backed registry.
        /// </summary>
        [Fact]
        public void HelperReadsWhatTheRegistryHolds()
        {
            string key = @"Software\DevartTests\" + Guid.NewGuid().ToString("N");
            using (RegistryKey written = Registry.CurrentUser.CreateSubKey(key))
                written.SetValue("Path", @"C:\a <&> ""b""");
            try
            {
                Assert.Equal(@"C:\a <&> ""b""", RegistryHelper.GetHKCUStringValue(key, "Path"));
                Assert.Equal(string.Empty, RegistryHelper.GetHKCUStringValue(key, "Missing"));
                Assert.Equal(string.Empty, RegistryHelper.GetHKCUStringValue(key + @"\Missing", "Path"));
                string value;
                Assert.False(RegistryHelper.TryGetHK32StringValue(RegistryHelper.HKEY_CURRENT_USER, key, "Missing", out value));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(key);
            }
        }
    }
}
