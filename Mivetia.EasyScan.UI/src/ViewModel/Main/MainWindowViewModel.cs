/*
 * View model for the main window; it only passes a new MainWindowLabels instance to its localized
 * base.
 */
using Mivetia.EasyScan.UI.Resources.Main;

namespace Mivetia.EasyScan.UI.ViewModel.Main
{
    public class MainWindowViewModel : LocalizedModelBase<MainWindowLabels>
    {
        #region Constructor
        public MainWindowViewModel()
            : base(new MainWindowLabels())
        {
        }
        #endregion
    }
}
