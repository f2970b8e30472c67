/*
 * The steps are kept in a list and the current one is tracked by reference; its position, found
 * with IndexOf, decides which of the three commands can run. All steps share one ConfigModel, so
 * what a step writes on leaving is what Finish reads. Setting CurrentStep is the single place
 * where page flags and command states are refreshed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Mivetia.EasyScan.UI.Helpers;
using Mivetia.EasyScan.UI.Models.Config;
using Mivetia.EasyScan.UI.Resources.Config;
using Mivetia.EasyScan.UI.ViewModel.Config.Steps;

namespace Mivetia.EasyScan.UI.ViewModel.Config
{
    /// <summary>
    /// The first-run wizard: welcome, language, company name and contracts. A step is left forward
    /// only when its IsValid is true; Finish stores the choices on the profile and the company,
    /// saves the company and sends CLOSE_WINDOW.
    /// </summary>
    public class ConfigViewModel : LocalizedModelBase<ConfigWindowLabels>
    {
        #region Private Fields

        private readonly ConfigModel _configModel;
        private readonly IList<BaseStepViewModel> _steps;
        private BaseStepViewModel _currentStep;
        private readonly RelayCommand _previousCommand;
        private readonly RelayCommand _nextCommand;
        private readonly RelayCommand _finishCommand;

        #endregion

        #region Constructors

        public ConfigViewModel()
            : base(new ConfigWindowLabels())
        {
            // Lowered to match the lower-case codes of Constants.Languages; with no saved language
            // this is "en".
            _configModel = new ConfigModel().SetProperty(x => x.SelectedLanguage, ConfigurationHelper.Language.ToLower());
            _steps = new List<BaseStepViewModel>
            {
                new WelcomeStepViewModel(WelcomeLabels.Title),
                new ChooseLanguageStepViewModel(ChooseLanguageLabels.Title, _configModel),
                new CompanyNameStepViewModel(CompanyNameLabels.WindowTitle, _configModel),
                new ConfigureContractsStepViewModel(ConfigureContractsLabels.Title, _configModel)
            };
            // With four steps, index 0 enables only Next, indexes 1 and 2 enable Previous and
            // Next, and index 3 enables Previous and Finish.
            _previousCommand = new RelayCommand(Previous, () => CurrentIndex > 0);
            _nextCommand = new RelayCommand(Next, () => CurrentIndex < _steps.Count - 1);
            _finishCommand = new RelayCommand(Finish, () => CurrentIndex == _steps.Count - 1);
            // Set through the property so the first step is flagged current and the commands
            // re-query; _currentStep is still null at this point.
            CurrentStep = _steps[0];
        }

        #endregion

        #region Properties

        public BaseStepViewModel CurrentStep
        {
            get { return _currentStep; }
            private set
            {
                if (_currentStep != null)
                {
                    _currentStep.IsCurrentPage = false;
                }
                _currentStep = value;
                _currentStep.IsCurrentPage = true;
                RaisePropertyChanged("CurrentStep");
                // CanExecute depends on the index, which changes only here, so the commands must
                // be told to re-query.
                _previousCommand.RaiseCanExecuteChanged();
                _nextCommand.RaiseCanExecuteChanged();
                _finishCommand.RaiseCanExecuteChanged();
            }
        }

        public RelayCommand PreviousCommand
        {
            get { return _previousCommand; }
        }

        public RelayCommand NextCommand
        {
            get { return _nextCommand; }
        }

        public RelayCommand FinishCommand
        {
            get { return _finishCommand; }
        }

        private int CurrentIndex
        {
            get { return _steps.IndexOf(_currentStep); }
        }

        #endregion

        #region Methods

        private void Previous()
        {
            // Going back skips validation, so a step can be left backward with invalid input.
            CurrentStep = _steps[CurrentIndex - 1];
        }

        private void Next()
        {
            // IsValid may also copy the step's input into ConfigModel, as the company name step
            // does, so leaving a step without calling it would lose that input.
            if (CurrentStep.IsValid())
            {
                CurrentStep = _steps[CurrentIndex + 1];
            }
        }

        private void Finish()
        {
            if (!CurrentStep.IsValid())
            {
                return;
            }

            // Written to the profile's settings before Save, so the language stays set even if
            // saving the company fails.
            ConfigurationHelper.Language = _configModel.SelectedLanguage;
            var company = Company.Instance;
            company.Name = _configModel.CompanyName;
            // Contracts[0] is the contract number and Contracts[1] the voucher type, in the order
            // the contracts step stores them.
            company.Contracts = _configModel.Contracts
                .Select(x => new Contract(x.Contracts[0]) { AcceptedVoucherType = x.Contracts[1] })
                .ToList();
            try
            {
                company.Save();
                Messenger.Default.Send(new NotificationMessage("CLOSE_WINDOW"));
            }
            catch (Exception ex)
            {
                // On failure CLOSE_WINDOW is not sent, and the wizard stays open for another try.
                HandleException(ex);
            }
        }

        #endregion
    }
}
