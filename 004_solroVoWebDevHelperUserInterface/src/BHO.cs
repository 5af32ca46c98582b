using System;
using Microsoft.Win32;

namespace solroVo.WebDevHelper.UserInterface
{
    /// <summary>
    /// Static information about the Web Development Helper and the user's preferences.
    /// </summary>
    internal static class BHO
    {
        public const string ProjectUrl = "http://webdevhelper.example/";
        public const string WebSiteUrl = "http://www.solrovo.example/";

        private static BHOPreferences _preferences;

        /// <summary>
        /// The preferences, loaded from the user's profile on first use.
        /// </summary>
        public static BHOPreferences Preferences
        {
            get
            {
                if (_preferences == null)
                {
                    _preferences = new BHOPreferences();
                }
                return _preferences;
            }
        }
    }

    /// <summary>
    /// The user's preferences, kept in the current user's registry key (under Mono a file in the
    /// user's profile) and written back by Save.
    /// </summary>
    internal sealed class BHOPreferences
    {
        private const string KeyName = @"Software\solroVo\WebDevHelper";

        public bool DetectDebugTrace;
        public bool ExcludeHttpLogFilter;
        public bool HideTrace;
        public string HttpLogFilter;
        public bool RegexHttpLogFilter;
        public bool ScreenshotFullPage;
        public int ScreenshotScale;

        /// <summary>
        /// Set once the user has seen the update information; Save then writes the date of the
        /// check as UpdateCheckDate.
        /// </summary>
        public bool SaveUpdateCheckDate;

        /// <summary>
        /// Text about a newer version, read from the key where the update check leaves it; null
        /// when the key holds none.
        /// </summary>
        public string UpdateInformation;

        public BHOPreferences()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyName))
            {
                DetectDebugTrace = ReadBool(key, "DetectDebugTrace", true);
                ExcludeHttpLogFilter = ReadBool(key, "ExcludeHttpLogFilter", false);
                HideTrace = ReadBool(key, "HideTrace", false);
                HttpLogFilter = (key == null) ? null : (string)key.GetValue("HttpLogFilter");
                UpdateInformation = (key == null) ? null : (string)key.GetValue("UpdateInformation");
                RegexHttpLogFilter = ReadBool(key, "RegexHttpLogFilter", false);
                ScreenshotFullPage = ReadBool(key, "ScreenshotFullPage", false);
                ScreenshotScale = (key == null) ? 100 : (int)key.GetValue("ScreenshotScale", 100);
            }
        }

        private static bool ReadBool(RegistryKey key, string name, bool defaultValue)
        {
            if (key == null)
            {
                return defaultValue;
            }
            return (int)key.GetValue(name, defaultValue ? 1 : 0) != 0;
        }

        public void Save()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyName))
            {
                key.SetValue("DetectDebugTrace", DetectDebugTrace ? 1 : 0);
                key.SetValue("ExcludeHttpLogFilter", ExcludeHttpLogFilter ? 1 : 0);
                key.SetValue("HideTrace", HideTrace ? 1 : 0);
                key.SetValue("HttpLogFilter", HttpLogFilter ?? string.Empty);
                key.SetValue("RegexHttpLogFilter", RegexHttpLogFilter ? 1 : 0);
                key.SetValue("ScreenshotFullPage", ScreenshotFullPage ? 1 : 0);
                key.SetValue("ScreenshotScale", ScreenshotScale);
                if (SaveUpdateCheckDate)
                {
                    key.SetValue("UpdateCheckDate", DateTime.Now.ToString("s"));
                }
            }
        }
    }
}
