using System.Windows.Controls;

namespace Mivetia.EasyScan.UI.Views.Config.StepViews {
    /// <summary>
    /// Interaction logic for WelcomeStepView.xaml
    /// </summary>
    public partial class WelcomeStepView : UserControl {

        public WelcomeStepView() {
            InitializeComponent();
        }
    }
}
