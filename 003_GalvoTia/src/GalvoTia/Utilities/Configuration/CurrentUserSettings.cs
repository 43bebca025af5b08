/*
 * Exposes the user's server credentials and connector cache day count from the CurrentUser
 * registry. A single shared CurrentUserSettings holds a CurrentUserSettingsData whose properties
 * call the registry on every access, so values are never cached. Only ConnectorCacheDays can be
 * written back.
 */
using System;
using GalvoTia.Utilities.Other;

namespace GalvoTia.Utilities.Configuration
{
    /// <summary>
    /// The user's settings, read from the CurrentUser registry under Software\GalvoTia\ each time
    /// they are asked for; ConnectorCacheDays is written back there.
    /// </summary>
    public class CurrentUserSettings
    {
        private static CurrentUserSettings instance;
        private readonly CurrentUserSettingsData _currentUserSettingsData = new CurrentUserSettingsData();

        private CurrentUserSettings()
        {
        }

        public static CurrentUserSettings Instance
        {
            get
            {
                // Same double-checked pattern: the locked recheck keeps two racing threads from
                // creating two instances.
                if (instance==null)
                {
                    lock (typeof (CurrentUserSettings))
                    {
                        if (instance==null)
                        {
                            instance = new CurrentUserSettings();
                        }
                    }
                }
                return instance;
            }
        }

        public CurrentUserSettingsData CurrentUserSettingsData
        {
            get { return _currentUserSettingsData; }
        }
    }

    public class CurrentUserSettingsData
    {
        private const string REGISTRY_KEY_CONNECTOR_CACHE_DAYS = "connector_cache_days";

        public string ServerUserName
        {
            // The as cast gives null when the stored value is not a string.
            get { return Read("server_user_name") as string; }
        }

        public string ServerPassword
        {
            get { return Read("server_password") as string; }
        }

        public int ConnectorCacheDays
        {
            get
            {
                object days = Read(REGISTRY_KEY_CONNECTOR_CACHE_DAYS);
                // A missing value reads as 0 days; otherwise Convert.ToInt32 accepts both a stored
                // integer and a numeric string such as "7", and throws for text that is not a
                // number.
                return days == null ? 0 : Convert.ToInt32(days);
            }
            set
            {
                // Stores the int as given, with no range check, so a negative count is written
                // too.
                RegistryManager.Instance.SetValue(RegistryManager.eCategory.CurrentUser,
                    RegistryManager.REGISTRY_PATH_SOFTWARE_GALVOTIA, REGISTRY_KEY_CONNECTOR_CACHE_DAYS, value);
            }
        }

        private static object Read(string valueName)
        {
            return RegistryManager.Instance.GetValue(RegistryManager.eCategory.CurrentUser,
                RegistryManager.REGISTRY_PATH_SOFTWARE_GALVOTIA, valueName);
        }
    }
}
