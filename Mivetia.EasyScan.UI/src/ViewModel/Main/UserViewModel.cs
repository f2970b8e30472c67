using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Mivetia.EasyScan.UI.Resources.Main;

namespace Mivetia.EasyScan.UI.ViewModel.Main
{
    /// <summary>
    /// Asks for the user's name and hands it to the main screen, which takes that user.
    /// </summary>
    public class UserViewModel : LocalizedModelBase<UserLabels>
    {
        private readonly MainViewModel _mainViewModel;

        private string _newUserName;

        private RelayCommand _refreshUserCommand;
        private RelayCommand _closeWindowCommand;

        #region Constructor

        public UserViewModel(MainViewModel mainViewModel)
            : base(new UserLabels())
        {
            _mainViewModel = mainViewModel;
            _refreshUserCommand = new RelayCommand(RefreshUserAction);
            _closeWindowCommand = new RelayCommand(() => Messenger.Default.Send(new NotificationMessage("CLOSE_WINDOW")));
        }

        #endregion

        #region Properties

        public string NewUserName
        {
            get { return _newUserName; }
            set { _newUserName = value; RaisePropertyChanged("NewUserName"); }
        }

        public RelayCommand RefreshUserCommand
        {
            get { return _refreshUserCommand; }
        }

        public RelayCommand CloseWindowCommand
        {
            get { return _closeWindowCommand; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// A name the job would refuse (empty, read as a voucher, with ';') is reported and not
        /// handed on.
        /// </summary>
        private void RefreshUserAction()
        {
            var errors = new User { UserName = NewUserName }.Validate();
            if (errors.Count > 0)
            {
                AlertWarning(errors);
                return;
            }

            _mainViewModel.MainModel.User = NewUserName;
            _mainViewModel.RefreshUserCommand.Execute(null);
        }

        #endregion
    }
}
