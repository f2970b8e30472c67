/*
 * Closes the remittance window when a CLOSE_WINDOW notification arrives. It listens from
 * construction until it is unloaded or Close is called.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;

namespace Mivetia.EasyScan.UI.Views.Main
{
    /// <summary>
    /// Interaction logic for RemittanceView.xaml
    /// </summary>
    public partial class RemittanceView : UserControl
    {
        public RemittanceView()
        {
            InitializeComponent();
            // Registered at construction; Close performs the matching unregistration.
            Messenger.Default.Register<NotificationMessage>(this, NotificationMessageReceived);
        }

        public void Close()
        {
            Messenger.Default.Unregister<NotificationMessage>(this, NotificationMessageReceived);
        }

        /// <summary>
        /// RemittanceWindow does not call Close, so the view stops listening when its window
        /// closes.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void NotificationMessageReceived(NotificationMessage msg)
        {
            switch (msg.Notification)
            {
                case "CLOSE_WINDOW":
                    Window window = Window.GetWindow(this);
                    // Null when the control is not hosted in a window; nothing is closed then.
                    if (window != null)
                    {
                        window.Close();
                    }
                    break;
            }
        }
    }
}
