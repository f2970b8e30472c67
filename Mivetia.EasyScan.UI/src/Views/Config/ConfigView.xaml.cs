/*
 * User control for the configuration screen. It binds to a new ConfigViewModel and listens on the
 * default MvvmLight messenger for notification messages, so a view model can close the hosting
 * window without referencing it.
 */
using GalaSoft.MvvmLight.Messaging;
using Mivetia.EasyScan.UI.ViewModel.Config;
using System.Windows;
using System.Windows.Controls;

namespace Mivetia.EasyScan.UI.Views.Config
{
    /// <summary>
    /// Interaction logic for ConfigView.xaml
    /// </summary>
    public partial class ConfigView : UserControl
    {
        public ConfigView()
        {
            InitializeComponent();
            this.DataContext = new ConfigViewModel();
            Messenger.Default.Register<NotificationMessage>(this, NotificationMessageReceived);
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unregistering on unload stops the messenger from delivering messages to a control
            // that is no longer shown.
            Messenger.Default.Unregister<NotificationMessage>(this, NotificationMessageReceived);
        }

        private void NotificationMessageReceived(NotificationMessage msg)
        {
            // Any notification text other than CLOSE_WINDOW is ignored.
            if (msg.Notification == "CLOSE_WINDOW")
            {
                Window.GetWindow(this).Close();
            }
        }
    }
}
