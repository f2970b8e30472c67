/*
 * Drives the main scanning screen. It keeps the Job for the remembered or chosen user, turns
 * scanned optical lines, imported files and erase requests into job changes that are saved at
 * once, and mirrors the job into MainModel's counters and line grid. A job can also be loaded from
 * a file for viewing; while it is shown, _isOldJobActive routes the screen, grid, report and
 * remittance view models to it and disables the editing commands. Menu entries send Messenger
 * notifications, and a flag set by Quit and Change Profile decides whether closing the window
 * shuts the application down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using Mivetia.EasyScan.UI.Helpers;
using Mivetia.EasyScan.UI.Models.Main;
using Mivetia.EasyScan.UI.Resources.Menu;
using Mivetia.EasyScan.UI.ViewModel.Menu;
using Mivetia.EasyScan.UI.ViewModel.Report;

namespace Mivetia.EasyScan.UI.ViewModel.Main
{
    public class MainViewModel : LocalizedModelBase<Resources.Main.MainLabels>
    {
        /// <summary>
        /// AddVoucherAction ignores longer scans without a message. A 35-character line adds
        /// nothing and leaves the input untouched.
        /// </summary>
        private const int MaxOpticalLineLength = 34;

        #region attributs

        private Job _job;
        /// <summary>
        /// _isOldJobActive, not _oldJob being non-null, decides which job is shown. A failed load
        /// in OpenOldJobAction leaves _oldJob set while the flag stays false.
        /// </summary>
        private Job _oldJob;
        private bool _isOldJobActive;
        private Company _company;

        /// <summary>
        /// Decides whether the next window closing shuts the application down. It is read in
        /// WindowClosingAction and set by the Quit and Change Profile menu entries.
        /// </summary>
        private bool _stopApplication;

        private MenuViewModel _menu;
        private MainModel _mainModel;

        private string _opticalLine;

        #endregion attributs

        #region constructors

        public MainViewModel()
            : base(new Resources.Main.MainLabels())
        {
            // The menu depends only on _isOldJobActive, which is false at this point, so it starts
            // out with the Open Old Job entry.
            _menu = new MenuViewModel();
            RefreshMenu();

            MainModel = new MainModel();

            _company = Company.Instance;
            // Company is a shared instance and is loaded only once. A load failure goes to
            // HandleException and construction continues.
            if (!_company.IsLoaded)
            {
                try
                {
                    _company.Load();
                }
                catch (Exception e)
                {
                    HandleException(e);
                }
            }
            // Without a remembered user, _job stays null until RefreshUserAction succeeds, and the
            // counters and grid are not filled here.
            if (!string.IsNullOrWhiteSpace(ConfigurationHelper.LastUser))
            {
                var user = _company.GetUser(ConfigurationHelper.LastUser);
                InitializeJob(user);
                RefreshMainScreen();
                RefreshJobLines();
            }

            // Every editing command is disabled while an old job is shown. Erasing also needs at
            // least one read voucher.
            _addVoucherCommand = new RelayCommand<string>(AddVoucherAction, (opticalLine) => CanEditCurrentJob());

            _eraseLastVoucherCommand = new RelayCommand(EraseLastVoucherAction, () => CanExecuteEraseLastVoucherAction() && CanEditCurrentJob());

            _changeUserCommand = new RelayCommand(ChangeUserAction, CanEditCurrentJob);

            _importFileCommand = new RelayCommand(ImportFileAction, CanEditCurrentJob);

            _refreshUserCommand = new RelayCommand(RefreshUserAction);

            _initializeUserCommand = new RelayCommand(InitializeUserAction);

            _closeCurrentJobCommand = new RelayCommand(CloseCurrentJobAction, CanEditCurrentJob);

            _openOldJobCommand = new RelayCommand(OpenOldJobAction);
            _returnToCurrentJobCommand = new RelayCommand(ReturnToCurrentJobAction);

            _windowClosingCommand = new RelayCommand(WindowClosingAction);
            _saveCurrentJobCommand = new RelayCommand(SaveCurrentJobAction);
        }

        #endregion constructors

        #region properties

        public MenuViewModel Menu
        {
            get { return _menu; }
        }

        public MainModel MainModel
        {
            get { return _mainModel; }
            set { _mainModel = value; RaisePropertyChanged("MainModel"); }
        }

        public string OpticalLine
        {
            get { return _opticalLine; }
            set { _opticalLine = value; RaisePropertyChanged("OpticalLine"); }
        }

        #endregion

        #region viewmodels

        public ReportViewModel ReportViewModel
        {
            // A new view model is built on each read, from whichever job is currently shown.
            get { return new ReportViewModel(_isOldJobActive ? _oldJob : _job); }
        }

        public RemittanceViewModel RemittanceViewModel
        {
            get { return new RemittanceViewModel(_isOldJobActive ? _oldJob : _job); }
        }

        #endregion viewmodels

        #region Add Voucher

        private RelayCommand<string> _addVoucherCommand;
        public RelayCommand<string> AddVoucherCommand
        {
            get { return _addVoucherCommand; }
        }

        #endregion

        #region Erase Last Voucher

        private RelayCommand _eraseLastVoucherCommand;
        public RelayCommand EraseLastVoucherCommand
        {
            get { return _eraseLastVoucherCommand; }
        }

        #endregion

        #region Change User

        private RelayCommand _changeUserCommand;
        public RelayCommand ChangeUserCommand
        {
            get { return _changeUserCommand; }
        }

        #endregion

        #region Import File

        private RelayCommand _importFileCommand;
        public RelayCommand ImportFileCommand
        {
            get { return _importFileCommand; }
        }

        #endregion

        #region Refresh User

        private RelayCommand _refreshUserCommand;
        public RelayCommand RefreshUserCommand
        {
            get { return _refreshUserCommand; }
        }

        #endregion

        #region Initialize User

        private RelayCommand _initializeUserCommand;
        public RelayCommand InitializeUserCommand
        {
            get { return _initializeUserCommand; }
        }

        #endregion

        #region CloseJob

        private RelayCommand _closeCurrentJobCommand;
        public RelayCommand CloseCurrentJobCommand
        {
            get { return _closeCurrentJobCommand; }
        }

        #endregion

        #region Open Old Job

        private RelayCommand _openOldJobCommand;
        public RelayCommand OpenOldJobCommand
        {
            get { return _openOldJobCommand; }
        }

        #endregion

        #region Return To Current Job

        private RelayCommand _returnToCurrentJobCommand;
        public RelayCommand ReturnToCurrentJobCommand
        {
            get { return _returnToCurrentJobCommand; }
        }

        #endregion

        #region Window closing

        private RelayCommand _windowClosingCommand;
        public RelayCommand WindowClosingCommand
        {
            get { return _windowClosingCommand; }
        }

        #endregion

        #region Save Current Job

        private RelayCommand _saveCurrentJobCommand;
        public RelayCommand SaveCurrentJobCommand
        {
            get { return _saveCurrentJobCommand; }
        }

        #endregion

        #region Actions methods

        /// <summary>
        /// Adds all vouchers from one chosen file, saves, then appends their grid rows and selects
        /// the last one. If adding or saving throws, no rows are appended and the counters are not
        /// refreshed.
        /// </summary>
        private void ImportFileAction()
        {
            using (var ofd = new OpenFileDialog())
            {
                ofd.Multiselect = false;
                var result = ofd.ShowDialog();
                if (result == DialogResult.OK)
                {
                    string file = ofd.FileName;
                    if (string.IsNullOrEmpty(file))
                    {
                        return;
                    }
                    var lines = new List<JobLine>();
                    try
                    {
                        lines = _job.AddVouchersFromFile(file).ToList();
                        _job.Save();
                        foreach (var jobline in lines)
                        {
                            AddJobLine(jobline);
                        }
                        MainModel.SelectedJobLineIndex = MainModel.JobLines.Count - 1;
                        RefreshMainScreen();
                    }
                    catch (Exception ex)
                    {
                        HandleException(ex);
                    }
                }

            }
        }

        private void ChangeUserAction()
        {
            Messenger.Default.Send(new NotificationMessage("OPEN_CHANGE_USER_WINDOW"));
        }

        /// <summary>
        /// The erased voucher gets a new Deleted row appended below the existing rows; its earlier
        /// row is not changed. If saving fails, the line's IsErased flag is put back and the grid
        /// stays as it was.
        /// </summary>
        private void EraseLastVoucherAction()
        {
            // Null means there was nothing to erase, and then nothing else happens.
            var erasedLine = _job.DeleteLastVoucher();
            if (erasedLine != null)
            {
                try
                {
                    _job.Save();
                    AddErasedJobLine(erasedLine);
                    MainModel.SelectedJobLineIndex = MainModel.JobLines.Count - 1;
                    RefreshMainScreen();
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                    erasedLine.IsErased = false;
                }
            }
        }

        /// <summary>
        /// Returns false when there is no job yet or VoucherRead is 0, which keeps the erase
        /// command disabled on an empty job.
        /// </summary>
        private bool CanExecuteEraseLastVoucherAction()
        {
            if (_job == null)
            {
                return false;

            }
            return _job.VoucherRead > 0;
        }

        private void AddVoucherAction(string opticalLine)
        {
            if (!string.IsNullOrWhiteSpace(opticalLine) && opticalLine.Length <= MaxOpticalLineLength)
            {
                try
                {
                    var line = _job.AddVoucher(new Voucher(opticalLine));
                    _job.Save();
                    // The input is cleared only after a successful save, so a failed scan stays in
                    // the box for another try.
                    OpticalLine = string.Empty;
                    AddJobLine(line);
                    MainModel.SelectedJobLineIndex = MainModel.JobLines.Count - 1;
                    RefreshMainScreen();
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                }
            }
        }

        /// <summary>
        /// Runs only when the typed user differs from the remembered one, and an unknown name
        /// (GetUser returns null) changes nothing. The existing job is kept with only its User
        /// swapped, then the new name is remembered and the screen refilled.
        /// </summary>
        private void RefreshUserAction()
        {
            if (!string.IsNullOrWhiteSpace(MainModel.User) && ConfigurationHelper.LastUser != MainModel.User)
            {
                var user = _company.GetUser(MainModel.User);
                if (user != null)
                {
                    InitializeJob(user);
                    ConfigurationHelper.LastUser = user.UserName;
                    RefreshMainScreen();
                    RefreshJobLines();
                }
            }
        }

        /// <summary>
        /// Opens the change-user window only when no user is remembered, for example on first
        /// start.
        /// </summary>
        private void InitializeUserAction()
        {
            if (string.IsNullOrWhiteSpace(ConfigurationHelper.LastUser))
            {
                ChangeUserCommand.Execute(null);
            }
        }

        private void CloseCurrentJobAction()
        {
            try
            {
                // After confirmation, the job is closed and the extension number advanced before
                // the screen is refilled from the job. A failure anywhere here, including in
                // Close, goes to HandleException.
                if (MessageBox.Show(Resources.Main.MainLabels.CloseJobConfirmMessage, Resources.Main.MainLabels.CloseJobConfirmTitle, MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    _job.Close();
                    ConfigurationHelper.IncrementExtensionNumber();
                    RefreshJobLines();
                    RefreshMainScreen();
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        private bool CanEditCurrentJob()
        {
            return !_isOldJobActive;
        }

        private void OpenOldJobAction()
        {
            using (var ofd = new OpenFileDialog())
            {
                ofd.Multiselect = false;
                var result = ofd.ShowDialog();
                if (result == DialogResult.OK)
                {
                    string file = ofd.FileName;
                    if (string.IsNullOrEmpty(file))
                    {
                        return;
                    }
                    // The file is opened for the current job's user. If the load throws, the flag
                    // stays false and the current job keeps being shown.
                    _oldJob = new Job(_job.User, file);
                    try
                    {
                        _oldJob.Load();
                        // The flag must be set before the refreshes, because RefreshMenu,
                        // RefreshMainScreen and RefreshJobLines all read it to pick the job and
                        // the menu entry.
                        _isOldJobActive = true;
                        RefreshMenu();
                        RefreshMainScreen();
                        RefreshJobLines();
                    }
                    catch (Exception ex)
                    {
                        HandleException(ex);
                    }
                }
            }
        }

        private void ReturnToCurrentJobAction()
        {
            _oldJob = null;
            _isOldJobActive = false;
            RefreshMenu();
            RefreshMainScreen();
            RefreshJobLines();
        }

        private void SaveCurrentJobAction()
        {
            try
            {
                _job.Save();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Every close attempt first clears old jobs, and a failure there goes to HandleException
        /// before the flag is checked. With _stopApplication true (after Quit), the application
        /// shuts down. With false (after Change Profile), it keeps running and the flag becomes
        /// true, so the next close ends it.
        /// </summary>
        private void WindowClosingAction()
        {
            try
            {
                _job.ClearOldJobs();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }

            if (_stopApplication)
            {
                System.Windows.Application.Current.Shutdown();
            }
            else
            {
                _stopApplication = true;
            }
        }

        /// <summary>
        /// Rebuilds every entry from scratch on each call. The menu therefore follows the current
        /// language and swaps Open Old Job for Open Active Job while an old job is shown.
        /// </summary>
        private void RefreshMenu()
        {
            _menu.ClearMenuElements();
            _menu.AddMenuElement(MainMenuLabels.DataMenu, MainMenuLabels.DataMenuTooltip, () => Messenger.Default.Send(new NotificationMessage("OPEN_DATAS")), false);
            _menu.AddMenuElement(MainMenuLabels.ReportMenu, MainMenuLabels.ReportMenuTooltip, () => Messenger.Default.Send(new NotificationMessage("OPEN_REPORTS")), false);
            _menu.AddMenuElement(MainMenuLabels.DepositVoucherMenu, MainMenuLabels.DepositVoucherMenuTooltip, () => Messenger.Default.Send(new NotificationMessage("OPEN_REMITTANCE")), false);

            if (!_isOldJobActive)
            {
                _menu.AddMenuElement(MainMenuLabels.OpenOldJobMenu, MainMenuLabels.OpenOldJobMenuTooltip, () => OpenOldJobCommand.Execute(null), false);
            }
            else
            {
                _menu.AddMenuElement(MainMenuLabels.OpenActiveJobMenu, MainMenuLabels.OpenActiveJobMenuTooltip, () => ReturnToCurrentJobCommand.Execute(null), false);
            }

            // Change Profile clears _stopApplication before sending its notification, so a window
            // close that follows keeps the application running. Quit sets the flag, so its close
            // shuts the application down.
            _menu.AddMenuElement(MainMenuLabels.ChangeProfile, MainMenuLabels.ChangeProfileTooltip, () => { _stopApplication = false; Messenger.Default.Send(new NotificationMessage("CHANGE_PROFILE")); }, true);
            _menu.AddMenuElement(MainMenuLabels.QuitMenu, MainMenuLabels.QuitMenuTooltip, () => { _stopApplication = true; Messenger.Default.Send(new NotificationMessage("CLOSE_MAIN_WINDOW")); }, true);
        }

        private void RefreshMainScreen()
        {
            Job currentJob = _isOldJobActive ? _oldJob : _job;

            // Amounts use the 0.00 format of the current culture, so 12.5 becomes 12.50 (or
            // 12,50). Counts become plain number strings.
            MainModel
                .SetProperty(x => x.AmountAccepted, string.Format("{0:0.00}", currentJob.AmountAccepted))
                .SetProperty(x => x.AmountOutOfDate, string.Format("{0:0.00}", currentJob.AmountOutOfDate))
                .SetProperty(x => x.User, currentJob.User.UserName)
                .SetProperty(x => x.VoucherAccepted, currentJob.VoucherAccepted.ToString())
                .SetProperty(x => x.VoucherOutOfDate, currentJob.VoucherOutOfDate.ToString())
                .SetProperty(x => x.VoucherRead, currentJob.VoucherRead.ToString())
                .SetProperty(x => x.VoucherRejected, currentJob.VoucherRejected.ToString());
        }

        private void RefreshJobLines()
        {
            Job currentJob = _isOldJobActive ? _oldJob : _job;

            // The collection is replaced rather than cleared, then filled from the shown job. With
            // no lines, the selected index ends up at -1.
            MainModel.JobLines = new System.Collections.ObjectModel.ObservableCollection<JobLineModel>();
            foreach (var jobline in currentJob.JobLines)
            {
                AddJobLine(jobline);
            }
            MainModel.SelectedJobLineIndex = MainModel.JobLines.Count - 1;
        }

        /// <summary>
        /// Row numbers follow grid position, so an erased line takes two rows: its own status, then
        /// a Deleted row. Example: three lines with the second one erased give rows 1 and 2, then
        /// row 3 (Deleted, second line's voucher), then row 4 (third line).
        /// </summary>
        private void AddJobLine(JobLine jobline)
        {
            // Valid lines, like statuses without a case, show an empty text.
            string stateStr = string.Empty;
            switch (jobline.Status)
            {
                case JobLineStatus.Valid:
                    stateStr = string.Empty;
                    break;
                case JobLineStatus.Redundant:
                    stateStr = Resources.Main.JobLineStatus.StatusRedundant;
                    break;
                case JobLineStatus.OutOfDate:
                    stateStr = Resources.Main.JobLineStatus.StatusOutOfDate;
                    break;
                case JobLineStatus.NonManaged:
                    stateStr = Resources.Main.JobLineStatus.StatusNonManaged;
                    break;
                case JobLineStatus.Invalid:
                    stateStr = Resources.Main.JobLineStatus.StatusInvalid;
                    break;
            }

            MainModel.JobLines.Add(new JobLineModel() { Number = MainModel.JobLines.Count + 1, Date = jobline.Date, Status = stateStr, VoucherId = jobline.Voucher.Id, UserName = jobline.User.UserName });

            if (jobline.IsErased)
            {
                AddErasedJobLine(jobline);
            }
        }

        /// <summary>
        /// Adds a row only when IsErased is set, so calls for lines that are not erased do nothing.
        /// </summary>
        private void AddErasedJobLine(JobLine jobline)
        {
            if (jobline.IsErased)
            {
                MainModel.JobLines.Add(new JobLineModel() { Number = MainModel.JobLines.Count + 1, Date = jobline.Date, Status = Resources.Main.JobLineStatus.StatusDeleted, VoucherId = jobline.Voucher.Id, UserName = jobline.User.UserName });
            }
        }

        /// <summary>
        /// A null user is ignored. The first call creates and loads the job, and _job stays
        /// assigned even if the load throws. Later calls keep the same job and only replace its
        /// User, without reloading.
        /// </summary>
        private void InitializeJob(User user)
        {
            if (user != null)
            {
                if (_job == null)
                {
                    _job = new Job(user);
                    try
                    {
                        _job.Load();
                    }
                    catch (Exception ex)
                    {
                        HandleException(ex);
                    }
                }
                else
                {
                    _job.User = user;
                }
            }

        }

        #endregion

        #region Override methods

        /// <summary>
        /// The base handling runs first, then the menu is rebuilt so its labels are read again in
        /// the new language.
        /// </summary>
        protected override void OnChangedLanguage()
        {
            base.OnChangedLanguage();

            RefreshMenu();
        }

        #endregion Override methods
    }
}
