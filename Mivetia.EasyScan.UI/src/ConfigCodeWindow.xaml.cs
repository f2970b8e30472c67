/*
 * Code-behind for the configuration code window: it loads the XAML-defined layout, then gives it a
 * fresh ConfigCodeWindowViewModel as the data context for its bindings.
 */
using System.Windows;
using Mivetia.EasyScan.UI.ViewModel.MyData;

namespace Mivetia.EasyScan.UI {
    /// <summary>
    /// Interaction logic for ConfigCodeWindow.xaml
    /// </summary>
    public partial class ConfigCodeWindow : Window {
        #region Constructors

        public ConfigCodeWindow() {
            InitializeComponent();
            DataContext = new ConfigCodeWindowViewModel();
        }

        #endregion
    }
}
