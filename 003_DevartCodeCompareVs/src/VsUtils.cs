/*
 * Gives access to the Visual Studio host: the automation DTE object, the host's major version,
 * whether the IDE runs without a visible UI, and the registry roots for configuration and user
 * settings. ServiceProvider reads the global service provider on each call and yields null when
 * that throws. DTE, the version and the registry roots are fetched through it lazily and kept in
 * static fields. All registry helpers go through one initialisation step that fills the
 * configuration and user-settings root and path pairs.
 */
namespace Devart.CodeCompare.Vs
{
    using System;

    using EnvDTE;
    using Microsoft.Win32;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    using System.Diagnostics;
    using Devart.Shell.Compare;
    using Devart.Common;

    public static class VsUtils
    {
        /// <summary>
        /// Cached once computed; GetVSVersion never recomputes it.
        /// </summary>
        private static int? vsVersion;
        /// <summary>
        /// Stays null until the service provider supplies a DTE, so lookups are retried until one
        /// succeeds.
        /// </summary>
        private static _DTE dte;

        /// <summary>
        /// Each root is paired with its path, and both are null together when the host reports a
        /// root other than HKCU or HKLM.
        /// </summary>
        private static RegistryKey localUserRoot;
        private static string localUserPath;
        private static RegistryKey localConfigRoot;
        private static string localConfigPath;

        public static int GetVSVersion()
        {
            if (!vsVersion.HasValue)
            {

                if (VsUtils.DTE != null)
                {
                    string sVersion = VsUtils.DTE.Version;
                    if (!string.IsNullOrEmpty(sVersion))
                    {
                        // Keeps only the leading digits, e.g. "16.0" gives "16" and thus 16. A
                        // version starting with a non-digit leaves an empty string, which fails to
                        // parse.
                        int index = 0;
                        for (; index < sVersion.Length; index++)
                        {
                            if (!char.IsDigit(sVersion[index]))
                                break;
                        }
                        sVersion = sVersion.Substring(0, index);
                        int version;
                        if (int.TryParse(sVersion, out version))
                        {
                            vsVersion = version;
                        }
                    }
                }

                // Fallback when DTE is unavailable or its version cannot be parsed: the major file
                // version of the host executable.
                if (!vsVersion.HasValue)
                {
                    vsVersion = FileVersionInfo.GetVersionInfo(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName).FileMajorPart;
                }
            }

            return vsVersion.Value;
        }

        public static _DTE DTE
        {
            get
            {
                if (VsUtils.dte == null)
                {
                    if (VsUtils.ServiceProvider != null)
                    {
                        VsUtils.dte = VsUtils.ServiceProvider.GetService(typeof(_DTE)) as _DTE;
                    }
                }
                return VsUtils.dte;
            }
        }

        public static System.IServiceProvider ServiceProvider
        {
            get
            {
                try
                {
                    return Microsoft.VisualStudio.Shell.ServiceProvider.GlobalProvider;
                }
                catch
                {
                    return null;
                }
            }
        }

        public static int GetResourcesSuffix()
        {
            // Never below 10: a host reporting 9 yields 10, one reporting 17 yields 17.
            return Math.Max(10, VsUtils.GetVSVersion());
        }

        public static bool IsCommandLineOptionSet(System.IServiceProvider svcProvider, string paramName)
        {
            int pfPresent = 0;
            string pbstrOptionValue = null;
            // If the command-line service is unavailable, svc is null and the call throws;
            // IsFirstLaunchSetup catches that.
            var svc = svcProvider.GetService(typeof(SVsAppCommandLine)) as IVsAppCommandLine;
            svc.GetOption(paramName, out pfPresent, out pbstrOptionValue);
            return pfPresent != 0;
        }

        public static bool IsFirstLaunchSetup(System.IServiceProvider svcProvider)
        {
            try
            {
                if (IsCommandLineOptionSet(svcProvider, "NoVSHub"))
                {
                    return true;
                }
            }
            catch
            {
                // Used only when the service query threw: scans the raw process arguments for
                // NoVSHub after a leading '-' or '/', ignoring case, so "/novshub" matches.
                string[] args = Environment.GetCommandLineArgs();
                foreach (string arg in args)
                {
                    if (!string.IsNullOrEmpty(arg))
                    {
                        if (arg[0] == '-' || arg[0] == '/')
                        {
                            if(string.Equals(arg.Substring(1), "NoVSHub", StringComparison.OrdinalIgnoreCase))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Checks if VS is running in hidden mode.
        /// </summary>
        public static bool IsHiddenMode()
        {
            // Without a service provider, the host is treated as hidden.
            if (VsUtils.ServiceProvider == null)
            {
                return true;
            }

            if (IsFirstLaunchSetup(ServiceProvider))
            {
                return true;
            }

            IVsShell vsShell = VsUtils.ServiceProvider.GetService(typeof(SVsShell)) as IVsShell;
            object pvar = null;
            // The && short-circuits, so pvar is unboxed to bool only when GetProperty succeeded.
            return ErrorHandler.Succeeded(vsShell.GetProperty((int)__VSSPROPID.VSSPROPID_IsInCommandLineMode, out pvar)) &&
                (bool)pvar;
        }

        public static RegistryKey OpenUserSettingsRegistryKey(string keyName)
        {
            return OpenUserSettingsRegistryKey(keyName, false);
        }

        /// <summary>
        /// Opens keyName beneath the user-settings path, read-only unless writable is set; returns
        /// null when no root is known.
        /// </summary>
        public static RegistryKey OpenUserSettingsRegistryKey(string keyName, bool writable)
        {
            InitLocalRegistryKeys();
            if (localUserRoot != null)
            {
                return localUserRoot.OpenSubKey(RegistryHelper.Combine(localUserPath, keyName), writable);
            }
            return null;
        }

        public static string GetUserSettingsRegistryKeyName()
        {
            InitLocalRegistryKeys();
            return localUserPath;
        }

        /// <summary>
        /// Configuration keys are always opened read-only.
        /// </summary>
        public static RegistryKey OpenConfigurationRegistryKey(string keyName)
        {
            InitLocalRegistryKeys();
            if (localConfigRoot != null)
            {
                return localConfigRoot.OpenSubKey(RegistryHelper.Combine(localConfigPath, keyName), false);
            }
            return null;
        }

        public static bool GetUserSettingsRegistry(out RegistryKey rootKey, out string registryKeyName)
        {
            InitLocalRegistryKeys();
            rootKey = localUserRoot;
            registryKeyName = localUserPath;
            // True only when both root and path were resolved.
            return rootKey != null && registryKeyName != null;
        }

        /// <summary>
        /// Maps the shell's root handle to HKCU or HKLM; any other handle gives null.
        /// </summary>
        private static RegistryKey ConvertToRootKey(uint handle)
        {
            __VsLocalRegistryRootHandle rootHandle = (__VsLocalRegistryRootHandle)handle;
            if (rootHandle == __VsLocalRegistryRootHandle.RegHandle_CurrentUser)
                return Registry.CurrentUser;
            else if (rootHandle == __VsLocalRegistryRootHandle.RegHandle_LocalMachine)
                return Registry.LocalMachine;
            return null;
        }

        private static void InitLocalRegistryKeys()
        {
            // Runs until a configuration root is resolved; once localConfigRoot is set, later
            // calls do nothing, so the roots are read once.
            if (localConfigRoot == null && VsUtils.ServiceProvider != null)
            {
                ILocalRegistry4 localRegistry = VsUtils.ServiceProvider.GetService(typeof(SLocalRegistry)) as ILocalRegistry4;
                if (localRegistry != null)
                {
                    uint rootHandle;
                    localRegistry.GetLocalRegistryRootEx((uint)__VsLocalRegistryType.RegType_Configuration, out rootHandle, out localConfigPath);
                    localConfigRoot = ConvertToRootKey(rootHandle);
                    // Clears the path so a path is never kept without its root.
                    if (localConfigRoot == null)
                        localConfigPath = null;

                    localRegistry.GetLocalRegistryRootEx((uint)__VsLocalRegistryType.RegType_UserSettings, out rootHandle, out localUserPath);
                    localUserRoot = ConvertToRootKey(rootHandle);
                    if (localUserRoot == null)
                        localUserPath = null;
                }
            }
        }
    }
}
