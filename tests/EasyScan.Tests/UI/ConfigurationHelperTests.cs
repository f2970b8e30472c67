/*
 * Checks that settings changed while a profile is current stay with that profile. Switching
 * profiles loads that profile's folder, month limit and extension number into Config.
 */
using System.IO;
using Mivetia.EasyScan.Data;
using Mivetia.EasyScan.UI.Helpers;
using Xunit;

namespace EasyScan.Tests
{
    public class ConfigurationHelperTests : UiProfileTest
    {
        [Fact]
        public void AProfilesSettingsLastAndReachConfig()
        {
            var otherFolder = Path.Combine(ProfilePath, "other");
            ConfigurationHelper.AddProfile("other");
            SetSetting("other.SaveFolderPath", otherFolder);
            ConfigurationHelper.SetCurrentProfile("other");
            ConfigurationHelper.MonthBeforeDelete = 6;
            ConfigurationHelper.IncrementExtensionNumber();

            // Back on the first profile, its own values return: the months setting 3 and extension
            // number 1, untouched by the other profile.
            ConfigurationHelper.SetCurrentProfile(Profile);
            Assert.Equal(ProfilePath, Config.Default.ProfilePath);
            Assert.Equal(3, Config.Default.MonthBeforeDelete);
            Assert.Equal(1, Config.Default.ExtensionNumber);

            ConfigurationHelper.SetCurrentProfile("other");
            Assert.Equal(new[] { Profile, "other" }, ConfigurationHelper.Profiles);
            Assert.Equal(otherFolder, Config.Default.ProfilePath);
            Assert.Equal(6, Config.Default.MonthBeforeDelete);
            // The increment made under "other" raised only that profile's number, to 2.
            Assert.Equal(2, Config.Default.ExtensionNumber);
        }
    }
}
