/*
 * Code-behind for the contract configuration step view. It only builds the XAML layout, so its
 * bindings depend on a data context supplied from outside.
 */
using System.Windows.Controls;
using Mivetia.EasyScan.UI.Resources.Config;
using Mivetia.EasyScan.UI.ViewModel.Config.Steps;

namespace Mivetia.EasyScan.UI.Views.Config.StepViews {
    /// <summary>
    /// Interaction logic for ConfigureContractsStepView.xaml
    /// </summary>
    public partial class ConfigureContractsStepView : UserControl {

        public ConfigureContractsStepView() {
            InitializeComponent();
        }
    }
}
