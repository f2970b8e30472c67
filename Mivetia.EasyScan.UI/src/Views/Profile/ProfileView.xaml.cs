using System.Windows;
using System.Windows.Controls;
using Mivetia.EasyScan.UI.Models.Profile;

namespace Mivetia.EasyScan.UI.Views.Profile
{
    /// <summary>
    /// Interaction logic for ProfileView.xaml: lists the profiles, adds one, and selects one, which
    /// makes it current and closes the window with DialogResult true.
    /// </summary>
    public partial class ProfileView : UserControl
    {
        private readonly ProfileModel _profileModel;

        public ProfileView()
        {
            InitializeComponent();
            _profileModel = new ProfileModel();
            DataContext = _profileModel;
        }

        /// <summary>
        /// The profiles are stored as a ';'-separated list, so a name holding ';' is refused, as
        /// is a blank one.
        /// </summary>
        private void AddProfile_Click(object sender, RoutedEventArgs e)
        {
            var name = NewProfileName.Text.Trim();
            if (name.Length == 0 || name.Contains(";"))
            {
                return;
            }

            _profileModel.AddProfile(name);
            ProfilesList.SelectedItem = name;
            NewProfileName.Text = string.Empty;
        }

        private void SelectProfile_Click(object sender, RoutedEventArgs e)
        {
            var name = ProfilesList.SelectedItem as string;
            if (name == null)
            {
                return;
            }

            _profileModel.SelectProfile(name);
            Window.GetWindow(this).DialogResult = true;
        }
    }
}
