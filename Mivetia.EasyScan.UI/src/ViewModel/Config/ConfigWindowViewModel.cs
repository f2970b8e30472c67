/*
 * View model for the configuration window that supplies localized labels through its base class.
 */
namespace Mivetia.EasyScan.UI.ViewModel.Config
{
    public class ConfigWindowViewModel : LocalizedModelBase<Resources.Config.ConfigWindowLabels>
    {

        public ConfigWindowViewModel() : base(new Resources.Config.ConfigWindowLabels()) { }

    }
}
