/*
 * Mirrors the configured profile names in an observable collection for binding, and passes adding
 * and selecting a profile on to the configuration helper.
 */
namespace Mivetia.EasyScan.UI.Models.Profile
{
    using System.Collections.ObjectModel;

    public class ProfileModel
    {
        public ProfileModel()
        {
            Profiles = new ObservableCollection<string>(Helpers.ConfigurationHelper.Profiles);
        }

        public ObservableCollection<string> Profiles { get; set; }

        public void AddProfile(string name)
        {
            // The configuration is written before the collection is updated, so if this call
            // throws, the bound list stays unchanged.
            Helpers.ConfigurationHelper.AddProfile(name);
            Profiles.Add(name);
        }

        public void SelectProfile(string name)
        {
            Helpers.ConfigurationHelper.SetCurrentProfile(name);
        }
    }
}
