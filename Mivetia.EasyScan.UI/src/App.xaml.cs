/*
 * OnStartup hooks two Messenger handlers and then enters ChooseProfile. Each main window's Closed
 * event either re-enters ChooseProfile or shuts down, so a profile change loops back through the
 * same path. The _changingProfile flag, set by the message handler and read by the close handler,
 * is the only state they share.
 */
using System;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using Mivetia.EasyScan.UI.Helpers;
using Mivetia.EasyScan.UI.Resources.Main;
using Mivetia.EasyScan.UI.ViewModel;

namespace Mivetia.EasyScan.UI
{
    /// <summary>
    /// The program's start: the profile is chosen, the first-run wizard runs when the profile has
    /// no company yet, then the main window opens. Change profile goes back to the choice.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// True only between a CHANGE_PROFILE notification and the next close of the main window.
        /// </summary>
        private bool _changingProfile;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Messenger.Default.Register<NotificationMessage<string>>(this, ShowMessage);
            Messenger.Default.Register<NotificationMessage>(this, NotificationMessageReceived);
            ChooseProfile();
        }

        private void ChooseProfile()
        {
            // ShowDialog gives bool?, so both false and null (closed without a choice) end the
            // program.
            if (new ProfileWindow().ShowDialog() != true)
            {
                Shutdown();
                return;
            }

            LocalizedModelBase<object>.ChangeLanguage(ConfigurationHelper.Language);
            try
            {
                // The singletons are read again for the chosen profile.
                Company.Instance.ResetCompany();
                Company.Instance.Load();
                if (!MasterVouchersCollection.Instance.IsLoaded)
                {
                    MasterVouchersCollection.Instance.Load();
                }
            }
            catch (Exception ex)
            {
                // A load failure is only reported and the start goes on; an empty company name
                // then sends the user into the wizard.
                MessageBox.Show(ex.Message, MainWindowLabels.ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            }

            if (string.IsNullOrEmpty(Company.Instance.Name))
            {
                // The wizard's result is not checked, so the main window opens however the wizard
                // was closed.
                new ConfigWindow().ShowDialog();
            }

            var mainWindow = new MainWindow();
            mainWindow.Closed += MainWindowClosed;
            MainWindow = mainWindow;
            mainWindow.Show();
        }

        private void MainWindowClosed(object sender, EventArgs e)
        {
            if (_changingProfile)
            {
                // Cleared before re-entering, so the next close shuts down unless another
                // CHANGE_PROFILE arrives.
                _changingProfile = false;
                ChooseProfile();
            }
            else
            {
                Shutdown();
            }
        }

        private void NotificationMessageReceived(NotificationMessage msg)
        {
            if (msg.Notification == "CHANGE_PROFILE")
            {
                _changingProfile = true;
            }
        }

        private void ShowMessage(NotificationMessage<string> msg)
        {
            // Any notification other than the warning one is shown as an error.
            var isWarning = msg.Notification == LocalizedModelBase<object>.ShowWarningNotification;
            MessageBox.Show(msg.Content, isWarning ? MainWindowLabels.WarningTitle : MainWindowLabels.ErrorTitle,
                            MessageBoxButton.OK, isWarning ? MessageBoxImage.Warning : MessageBoxImage.Error);
        }
    }
}
