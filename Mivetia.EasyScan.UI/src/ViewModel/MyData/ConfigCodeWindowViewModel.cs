using Mivetia.EasyScan.UI.Resources.MyData;

namespace Mivetia.EasyScan.UI.ViewModel.MyData
{
    /// <summary>
    /// Labels of the configuration code window, also read by its view.
    /// </summary>
    public class ConfigCodeWindowViewModel : LocalizedModelBase<ConfigCodeWindowLabels>
    {
        #region Constructor
        public ConfigCodeWindowViewModel()
            : base(new ConfigCodeWindowLabels())
        {
        }
        #endregion
    }
}
