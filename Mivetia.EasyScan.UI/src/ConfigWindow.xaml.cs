/*
 * Code-behind for the configuration window: it builds the XAML components, then sets a new
 * ConfigWindowViewModel as the data context for bindings.
 */
using Mivetia.EasyScan.UI.ViewModel.Config;
using System.Windows;

namespace Mivetia.EasyScan.UI
{
    /// <summary>
    /// Lógica interna para ConfigWindow.xaml
    /// </summary>
    public partial class ConfigWindow : Window
    {
        public ConfigWindow()
        {
            InitializeComponent();
            this.DataContext = new ConfigWindowViewModel();
        }
    }
}
