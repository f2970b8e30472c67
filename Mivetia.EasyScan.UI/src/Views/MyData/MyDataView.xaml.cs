/*
 * Hosts the my data screen. It opens the configuration code dialog over its own window and closes
 * that window on request, both driven by Messenger notifications. Its DataContext is expected to
 * be a MyDataViewModel set by the opener. Close uses that model to save before unregistering.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using Mivetia.EasyScan.UI.ViewModel.MyData;

namespace Mivetia.EasyScan.UI.Views.MyData
{
    /// <summary>
    /// Interaction logic for MyDataView.xaml
    /// </summary>
    public partial class MyDataView : UserControl
    {
        public MyDataView()
        {
            InitializeComponent();
            Messenger.Default.Register<NotificationMessage>(this, NotificationMessageReceived);
        }

        /// <summary>
        /// Saves the data, then stops this view from receiving further notifications.
        /// </summary>
        public void Close()
        {
            (this.DataContext as MyDataViewModel).WindowClosingCommand.Execute(null);
            Messenger.Default.Unregister<NotificationMessage>(this, NotificationMessageReceived);
        }

        private void NotificationMessageReceived(NotificationMessage msg)
        {
            switch (msg.Notification)
            {
                case "OPEN_CONFIG_CODE_DIALOG":
                    // Owner keeps the dialog over the data window. The code model is built on the
                    // current data model, so the dialog works on the same data.
                    var configCodeWindow = new ConfigCodeWindow { Owner = Window.GetWindow(this) };
                    configCodeWindow.ConfigCodeView.DataContext = new ConfigCodeViewModel(this.DataContext as MyDataViewModel);
                    configCodeWindow.ShowDialog();
                    break;
                case "CLOSE_WINDOW":
                    Window.GetWindow(this).Close();
                    break;
            }
        }
    }
}
