using System.Configuration;
using System.IO;
using Mivetia.EasyScan.UI.Helpers;
using Mivetia.EasyScan.UI.ViewModel;

namespace EasyScan.Tests
{
    /// <summary>
    /// Base for view model tests: a profile "shop" whose save folder is the test's profile folder,
    /// kept in a configuration file of the test's own, with a contract for type 01 and English.
    /// </summary>
    public abstract class UiProfileTest : ProfileTest
    {
        protected const string Profile = "shop";
        protected const string ContractId = "100001";

        protected UiProfileTest()
        {
            ConfigurationHelper.ConfigurationFile = Path.Combine(ProfilePath, "EasyScan.config");
            File.WriteAllText(ConfigurationHelper.ConfigurationFile, string.Format(
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><appSettings>" +
                "<add key=\"Profiles\" value=\"{0}\" /><add key=\"{0}.SaveFolderPath\" value=\"{1}\" />" +
                "</appSettings></configuration>", Profile, ProfilePath));
            ConfigurationHelper.SetCurrentProfile(Profile);
            LocalizedModelBase<object>.ChangeLanguage("en");
            TestSupport.AddContract(ContractId, "01");
        }

        /// <summary>
        /// Writes a setting into the test's configuration file, e.g. a profile's save folder before
        /// the profile is selected.
        /// </summary>
        protected static void SetSetting(string key, string value)
        {
            var configuration = ConfigurationManager.OpenMappedExeConfiguration(
                new ExeConfigurationFileMap { ExeConfigFilename = ConfigurationHelper.ConfigurationFile },
                ConfigurationUserLevel.None);
            configuration.AppSettings.Settings.Add(key, value);
            configuration.Save(ConfigurationSaveMode.Modified);
        }
    }
}
