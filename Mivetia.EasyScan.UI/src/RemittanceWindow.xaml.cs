/*
 * Window for remittances that binds its XAML to a new RemittanceWindowViewModel. Unlike the other
 * windows, it has no closing handler.
 */
using Mivetia.EasyScan.UI.Resources.Error;
using Mivetia.EasyScan.UI.Views.Main;
using System.Windows;
using System.Windows.Controls;

namespace Mivetia.EasyScan.UI
{
    /// <summary>
    /// Interaction logic for RemittanceWindow.xaml
    /// </summary>
    public partial class RemittanceWindow : Window
    {
        public RemittanceWindow()
        {
            InitializeComponent();
            DataContext = new ViewModel.Main.RemittanceWindowViewModel();
        }

    }
}
