/*
 * Wraps the Microsoft.Win32 registry API behind a lazily created singleton. eCategory names a root
 * hive, and GetRegistryKeyParent maps it to the matching Registry field. GetValue opens a subkey
 * read-only and reads one value; SetValue opens or creates the subkey and writes one value. Every
 * exception is caught and discarded, so a failed read returns null and a failed write does nothing
 * visible to the caller.
 */
using Microsoft.Win32;
using System.Security;

namespace GalvoTia.Utilities.Other
{
    public class RegistryManager
    {
        public const string REGISTRY_PATH_OL_CLSID = @"CLSID\{0006F03A-0000-0000-C000-000000000046}\";
        public const string REGISTRY_PATH_SOFTWARE_GALVOTIA = @"Software\GalvoTia\";
        public const string REGISTRY_PATH_DEFAULT_BROWSER_PATH = @"HTTP\shell\open\command\";
        public const string REGISTRY_PATH_SOFTWARE_MICROSOFT_WINDOWS_CURRENTVERSION_RUN = @"Software\Microsoft\Windows\CurrentVersion\Run";
        public const string REGISTRY_PATH_SOFTWARE_MICROSOFT_WINDOWS_CURRENTVERSION_APPPATHS_OUTLOOKdotEXE = @"Software\Microsoft\Windows\CurrentVersion\App Paths\OUTLOOK.EXE";

        public const string REGISTRY_KEY_IS_CURRENT_VERSION_SUPPORTED_BY_SERVER = "is_current_version_supported_by_server";
        public const string REGISTRY_KEY_LAST_USED_USER_ID = "last_used_user_id";
        public const string REGISTRY_KEY_LAST_USED_SESSION_ID = "last_used_session_id";
        public const string REGISTRY_KEY_IS_LOGGER_VIEW_ENABLED = "is_logger_view_enabled";

        private static RegistryManager instance;

        private RegistryManager()
        {
        }

        public static RegistryManager Instance
        {
            get
            {
                // Same double-checked locking as the other singletons: the lock is taken only
                // while the instance is still null.
                if (instance==null)
                {
                    lock (typeof (RegistryManager))
                    {
                        if (instance==null)
                        {
                            instance = new RegistryManager();
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Passes null as the default, which selects the one-argument read in the overload below,
        /// so a missing value comes back as null.
        /// </summary>
        public object GetValue(eCategory category, string subKey, string keyName)
        {
            object result = null;
            try
            {
                result = GetValue(category, subKey, keyName, null);
			}
			catch
			{
			}

            return result;
        }

        public object GetValue(eCategory category, string subKey, string keyName, object defaultValue)
        {
            object result = null;
            try
            {
                RegistryKey rkRoot = GetRegistryKeyParent(category);

                // OpenSubKey returns null for a missing subkey. The next call then throws, and the
                // catch turns that into a null result.
                RegistryKey rk = rkRoot.OpenSubKey(subKey);
                // A null default cannot be told apart from "no default", so the plain read is
                // used; RegistryKey.GetValue returns null for a missing value.
                if (defaultValue==null)
                {
                    result = rk.GetValue(keyName);
                }
                else
                {
                    result = rk.GetValue(keyName, defaultValue);
                }
                rk.Close();
            }
            catch
            {
            }

            return result;
        }

        public void SetValue(eCategory category, string subKey, string keyName, object val)
        {
            try
            {
                RegistryKey rkRoot = GetRegistryKeyParent(category);

                // CreateSubKey opens the subkey for writing if it exists, or creates it and any
                // missing parents. An access failure here is swallowed, leaving the caller
                // unaware.
                RegistryKey rk = rkRoot.CreateSubKey(subKey);
                // RegistryKey.SetValue picks the stored value kind from the runtime type of val,
                // for example string as REG_SZ and int as REG_DWORD.
                rk.SetValue(keyName, val);
                rk.Close();
			}
			catch
			{
			}
        }

        private static RegistryKey GetRegistryKeyParent(eCategory category)
        {
            // Any number outside the enum's named members keeps this HKEY_CURRENT_USER default.
            RegistryKey result = Registry.CurrentUser;

            switch (category)
			{
                case eCategory.ClassesRoot:
                    result = Registry.ClassesRoot;
                    break;
                case eCategory.CurrentConfig:
                    result = Registry.CurrentConfig;
                    break;
                case eCategory.CurrentUser:
                    result = Registry.CurrentUser;
                    break;
                case eCategory.DynData:
                    result = Registry.DynData;
                    break;
                case eCategory.LocalMachine:
                    result = Registry.LocalMachine;
                    break;
                case eCategory.PerformanceData:
                    result = Registry.PerformanceData;
                    break;
                case eCategory.Users:
                    result = Registry.Users;
                    break;
			}

            return result;
        }

        /// <summary>
        /// One member for each root hive field the switch above can return.
        /// </summary>
        public enum eCategory
        {
            ClassesRoot,
            CurrentConfig,
            CurrentUser,
            DynData,
            LocalMachine,
            PerformanceData,
            Users	
        }
    }
}
