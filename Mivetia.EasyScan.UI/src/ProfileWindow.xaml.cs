using System.Windows;
using Mivetia.EasyScan.UI.ViewModel.Profile;

namespace Mivetia.EasyScan.UI
{
    /// <summary>
    /// Interaction logic for ProfileWindow.xaml; ShowDialog returns true once a profile has been
    /// selected and made current.
    /// </summary>
    public partial class ProfileWindow : Window
    {
        public ProfileWindow()
        {
            InitializeComponent();
            DataContext = new ProfileWindowViewModel();
        }
    }
}
