/*
 * Code-behind for the language choice step view. It only builds the XAML layout, so its data
 * context must be supplied from outside.
 */
using System.Windows.Controls;
using Mivetia.EasyScan.UI.Resources.Config;
using Mivetia.EasyScan.UI.ViewModel.Config.Steps;

namespace Mivetia.EasyScan.UI.Views.Config.StepViews {
    /// <summary>
    /// Interaction logic for ChooseLanguageStepView.xaml
    /// </summary>
    public partial class ChooseLanguageStepView : UserControl {

        public ChooseLanguageStepView() {
            InitializeComponent();
        }
    }
}
