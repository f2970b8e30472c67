/*
 * Hosts the main screen: it creates its MainViewModel, sets it as DataContext, and opens the
 * secondary windows when the matching Messenger notifications arrive. The user is initialized when
 * the control loads. Close runs the view model's closing command and then unregisters. Each
 * secondary window is shown modally, so the handler waits until that window is closed.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using Mivetia.EasyScan.UI.ViewModel.Main;
using Mivetia.EasyScan.UI.ViewModel.MyData;

namespace Mivetia.EasyScan.UI.Views.Main
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : UserControl
    {
        private readonly MainViewModel _viewModel;

        public MainView()
        {
            InitializeComponent();
            // One view model for the life of this view. The report and remittance windows reuse
            // its child models instead of getting new ones.
            _viewModel = new MainViewModel();
            DataContext = _viewModel;
            Messenger.Default.Register<NotificationMessage>(this, NotificationMessageReceived);
        }

        /// <summary>
        /// Runs the closing of the main screen, then stops this view from receiving notifications.
        /// </summary>
        public void Close()
        {
            _viewModel.WindowClosingCommand.Execute(null);
            Messenger.Default.Unregister<NotificationMessage>(this, NotificationMessageReceived);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs each time Loaded fires, which WPF can raise more than once if the control is
            // added to the tree again.
            _viewModel.InitializeUserCommand.Execute(null);
        }

        private void NotificationMessageReceived(NotificationMessage msg)
        {
            switch (msg.Notification)
            {
                case "OPEN_DATAS":
                    var myDataWindow = new MyDataWindow();
                    // The data and user windows get a new model on each opening. That model
                    // receives the main view model, so it can change the main screen's state.
                    myDataWindow.MyDataView.DataContext = new MyDataViewModel(_viewModel);
                    myDataWindow.ShowDialog();
                    break;
                case "OPEN_REPORTS":
                    var reportWindow = new ReportWindow();
                    reportWindow.ReportView.DataContext = _viewModel.ReportViewModel;
                    reportWindow.ShowDialog();
                    break;
                case "OPEN_REMITTANCE":
                    var remittanceWindow = new RemittanceWindow();
                    remittanceWindow.RemittanceView.DataContext = _viewModel.RemittanceViewModel;
                    remittanceWindow.ShowDialog();
                    break;
                case "OPEN_CHANGE_USER_WINDOW":
                    var userWindow = new UserChangeWindow();
                    userWindow.UserView.DataContext = new UserViewModel(_viewModel);
                    userWindow.ShowDialog();
                    break;
                case "CLOSE_MAIN_WINDOW":
                case "CHANGE_PROFILE":
                    // Both notifications close the window hosting the main screen.
                    Window.GetWindow(this).Close();
                    break;
            }
        }
    }
}
