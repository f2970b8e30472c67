/*
 * Closes the report window on a CLOSE_WINDOW notification, listening from construction until Close
 * unregisters it.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;

namespace Mivetia.EasyScan.UI.Views.Report
{
    /// <summary>
    /// Interaction logic for ReportView.xaml
    /// </summary>
    public partial class ReportView : UserControl
    {
        public ReportView()
        {
            InitializeComponent();
            // Any CLOSE_WINDOW sent while this view is registered closes its window, whichever
            // screen sends it.
            Messenger.Default.Register<NotificationMessage>(this, NotificationMessageReceived);
        }

        public void Close()
        {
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
