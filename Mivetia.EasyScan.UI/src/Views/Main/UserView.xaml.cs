/*
 * Code-behind for the user view: it listens on the default MVVM Light messenger and closes its
 * hosting window when a CLOSE_WINDOW notification arrives. Close refreshes the user through the
 * view model's command and ends the registration.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using Mivetia.EasyScan.UI.ViewModel.Main;

namespace Mivetia.EasyScan.UI.Views.Main
{
    /// <summary>
    /// Interaction logic for UserView.xaml
    /// </summary>
    public partial class UserView : UserControl
    {
        public UserView()
        {
            InitializeComponent();
            Messenger.Default.Register<NotificationMessage>(this, NotificationMessageReceived);
        }

        public void Close()
        {
            (this.DataContext as UserViewModel).RefreshUserCommand.Execute(null);
            // Unregistering keeps later CLOSE_WINDOW messages from reaching this view.
            Messenger.Default.Unregister<NotificationMessage>(this, NotificationMessageReceived);
        }

        private void NotificationMessageReceived(NotificationMessage msg)
        {
            switch (msg.Notification)
            {
                case "CLOSE_WINDOW":
                    Window window = Window.GetWindow(this);
                    window.Close();
                    break;
            }
        }
    }
}
