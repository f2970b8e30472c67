/*
 * View model for the profile window. It passes a new ProfileWindowLabels to LocalizedModelBase and
 * adds nothing else.
 */
using Mivetia.EasyScan.UI.Resources.Profile;

namespace Mivetia.EasyScan.UI.ViewModel.Profile
{
    public class ProfileWindowViewModel : LocalizedModelBase<ProfileWindowLabels>
    {
        public ProfileWindowViewModel()
            : base(new ProfileWindowLabels())
        {

        }
    }
}
