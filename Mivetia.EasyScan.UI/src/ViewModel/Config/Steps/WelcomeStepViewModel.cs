/*
 * Welcome step of the configuration wizard, with its own label set and a validity check that
 * always lets the user move on.
 */
using Mivetia.EasyScan.UI.Resources.Config;

namespace Mivetia.EasyScan.UI.ViewModel.Config.Steps {

    public class WelcomeStepViewModel : BaseStepViewModel {

        public WelcomeStepViewModel(string displayName) : base(new WelcomeLabels(), displayName) {
        }

        public override bool IsValid() {
            return true;
        }
    }
}
