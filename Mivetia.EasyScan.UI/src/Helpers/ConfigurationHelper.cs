using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using Mivetia.EasyScan.Data;

namespace Mivetia.EasyScan.UI.Helpers
{
    /// <summary>
    /// Settings of the profiles, kept in the program's configuration file (appSettings, one key per
    /// profile and setting, e.g. "Shop.Language") so that they last between runs. The current
    /// profile's save folder, months before deletion and extension number are put into
    /// Config.Default when the profile is chosen and when they change.
    /// </summary>
    public static class ConfigurationHelper
    {
        private const string ProfilesKey = "Profiles";
        private const string CurrentProfileKey = "CurrentProfile";
        private const char ProfileSeparator = ';';
        private const string DefaultLanguage = "en";
        private const int DefaultMonthBeforeDelete = 3;
        private const int DefaultExtensionNumber = 1;

        static ConfigurationHelper()
        {
            ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
        }

        #region Properties

        /// <summary>
        /// The configuration file that holds the settings.
        /// </summary>
        public static string ConfigurationFile { get; set; }

        public static string ProfileName
        {
            get { return GetValue(CurrentProfileKey); }
        }

        public static IList<string> Profiles
        {
            get
            {
                var profiles = GetValue(ProfilesKey);
                return string.IsNullOrEmpty(profiles) ? new List<string>() : profiles.Split(ProfileSeparator).ToList();
            }
        }

        public static string LastUser
        {
            get { return GetValue(ProfileKey("LastUser")); }
            set { SetValue(ProfileKey("LastUser"), value); }
        }

        public static string Language
        {
            get { return GetValue(ProfileKey("Language")) ?? DefaultLanguage; }
            set { SetValue(ProfileKey("Language"), value); }
        }

        public static int MonthBeforeDelete
        {
            get { return GetNumber(ProfileKey("MonthBeforeDelete"), DefaultMonthBeforeDelete); }
            set
            {
                SetValue(ProfileKey("MonthBeforeDelete"), value.ToString(CultureInfo.InvariantCulture));
                Config.Default.MonthBeforeDelete = value;
            }
        }

        /// <summary>
        /// The profile's folder for company.dat, CurJob.dat and the closed jobs; by default a folder
        /// named after the profile in the user's documents.
        /// </summary>
        public static string SaveFolderPath
        {
            get
            {
                return GetValue(ProfileKey("SaveFolderPath"))
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "EasyScan", ProfileName ?? string.Empty);
            }
            set
            {
                SetValue(ProfileKey("SaveFolderPath"), value);
                Config.Default.ProfilePath = value;
            }
        }

        public static int ExtensionNumber
        {
            get { return GetNumber(ProfileKey("ExtensionNumber"), DefaultExtensionNumber); }
        }

        #endregion

        #region Methods

        public static void AddProfile(string name)
        {
            var profiles = Profiles;
            profiles.Add(name);
            SetValue(ProfilesKey, string.Join(ProfileSeparator.ToString(), profiles));
        }

        public static void SetCurrentProfile(string name)
        {
            SetValue(CurrentProfileKey, name);
            Config.Default.ProfilePath = SaveFolderPath;
            Config.Default.MonthBeforeDelete = MonthBeforeDelete;
            Config.Default.ExtensionNumber = ExtensionNumber;
        }

        /// <summary>
        /// Called after a job is closed, so the next closed job gets the next extension.
        /// </summary>
        public static void IncrementExtensionNumber()
        {
            var extensionNumber = ExtensionNumber + 1;
            SetValue(ProfileKey("ExtensionNumber"), extensionNumber.ToString(CultureInfo.InvariantCulture));
            Config.Default.ExtensionNumber = extensionNumber;
        }

        private static string ProfileKey(string setting)
        {
            return string.Format("{0}.{1}", ProfileName, setting);
        }

        private static int GetNumber(string key, int defaultValue)
        {
            int number;
            return int.TryParse(GetValue(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out number) ? number : defaultValue;
        }

        private static Configuration OpenConfiguration()
        {
            var fileMap = new ExeConfigurationFileMap { ExeConfigFilename = ConfigurationFile };
            return ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
        }

        private static string GetValue(string key)
        {
            var setting = OpenConfiguration().AppSettings.Settings[key];
            return setting == null ? null : setting.Value;
        }

        private static void SetValue(string key, string value)
        {
            var configuration = OpenConfiguration();
            configuration.AppSettings.Settings.Remove(key);
            configuration.AppSettings.Settings.Add(key, value);
            configuration.Save(ConfigurationSaveMode.Modified);
        }

        #endregion
    }
}
