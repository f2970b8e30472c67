/*
 * Gives the user change window the same labels as the user view, and adds no other behaviour.
 */
using Mivetia.EasyScan.UI.Resources.Main;

namespace Mivetia.EasyScan.UI.ViewModel.Main
{
    public class UserWindowViewModel : LocalizedModelBase<UserLabels>
    {
        #region Constructor
        public UserWindowViewModel()
            : base(new UserLabels())
        {
        }
        #endregion
    }
}
