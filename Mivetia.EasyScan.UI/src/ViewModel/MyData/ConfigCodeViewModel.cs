/*
 * Backs the screen where a user types configuration codes. AddContractCommand validates the code
 * with ConfigurationCodeHelper. For a correct AddContract code, it adds the contract to the shared
 * MyDataViewModel unless the Id or voucher type is already listed. Each non-blank attempt appends
 * a timestamped message to the Result log and clears the input. The constructor makes sure the
 * Company singleton is loaded, and passes any load failure to HandleException instead of letting
 * construction fail.
 */
using GalaSoft.MvvmLight.Command;
using Mivetia.EasyScan.UI.Helpers;
using Mivetia.EasyScan.UI.Models;
using Mivetia.EasyScan.UI.Resources.Error;
using ConfigCodeResources = Mivetia.EasyScan.UI.Resources.MyData.ConfigCode;
using System;
using System.Linq;
using System.Text;

namespace Mivetia.EasyScan.UI.ViewModel.MyData
{
    public class ConfigCodeViewModel : LocalizedModelBase<object>
    {
        /// <summary>
        /// The shared singleton taken from Company.Instance, loaded here if no other code has
        /// loaded it yet.
        /// </summary>
        private Company _company;
        /// <summary>
        /// Owns the contract list. The command reads MyDataModel.Contracts for clashes and adds
        /// through AddContract, so new entries join the same list.
        /// </summary>
        private MyDataViewModel _myDataViewModel;

        private string _configCode;
        private string _result;

        /// <summary>
        /// The command executed when an new Contract needs to be added
        /// </summary>
        private RelayCommand<string> _addContractCommand;

        /// <summary>
        /// Throws ArgumentNullException when myDataViewModel is null, before anything else is set
        /// up.
        /// </summary>
        public ConfigCodeViewModel(MyDataViewModel myDataViewModel)
        {
            if (myDataViewModel == null)
                throw new ArgumentNullException(Errors.MyDataViewModelCantBeNull);

            _myDataViewModel = myDataViewModel;
            _company = Company.Instance;

            // The load runs only once across the app. A failure is handed to HandleException and
            // the constructor continues, so the command is still created.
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

            // The command is created without a can-execute check, so it is always enabled. Blank
            // or whitespace input does nothing and writes no log line.
            _addContractCommand = new RelayCommand<string>(
                (code) =>
            {
                if (!String.IsNullOrWhiteSpace(code))
                {
                    var configurationCode = ConfigurationCodeHelper.ValidateConfigurationCode(code);
                    string resultMessage = String.Empty;
                    if (configurationCode.Status == ConfigurationCodeStatus.Correct)
                    {
                        switch (configurationCode.OperationType)
                        {
                            case ConfigurationCodeType.AddContract:
                                var contracts = _myDataViewModel.MyDataModel.Contracts;
                                // The contract is added only when neither its voucher type
                                // (Param2) nor its Id (Param1) is already on the screen's list,
                                // which holds the saved contracts and those added since. When both
                                // clash, the Id message is the one reported.
                                if (contracts.Where(x => x.Type == configurationCode.Param2).Count() == 0
                                    && contracts.Where(x => x.Number == configurationCode.Param1).Count() == 0)
                                {
                                    resultMessage = ConfigCodeResources.CodeCorrect;
                                    _myDataViewModel.AddContract(configurationCode.Param1, configurationCode.Param2);
                                }
                                else if (contracts.Where(x => x.Number == configurationCode.Param1).Count() > 0)
                                {
                                    resultMessage = ConfigCodeResources.CodeAffiliateAlreadyExists;
                                }
                                else
                                {
                                    resultMessage = ConfigCodeResources.CodeTypeAlreadyExists;
                                }
                                break;

                            default:
                                break;
                        }
                    }
                    else
                    {
                        // WrongConfigurationCode means the format, prefix or length failed and is
                        // shown as CodeWrong. A checksum or type mismatch and any other
                        // non-correct status are both shown as CodeInvalid.
                        switch(configurationCode.Status)
                        {
                            case ConfigurationCodeStatus.WrongConfigurationCode:
                                resultMessage = ConfigCodeResources.CodeWrong;
                                break;

                            case ConfigurationCodeStatus.InvalidConfigurationCode:
                                resultMessage = ConfigCodeResources.CodeInvalid;
                                break;

                            default:
                                resultMessage = ConfigCodeResources.CodeInvalid;
                                break;

                        }
                    }

                    // Starting from the current Result keeps earlier lines, and a null Result
                    // starts an empty log. Each attempt adds one line such as "<current date and
                    // time>. <message>", and the log is never trimmed.
                    StringBuilder sb = new StringBuilder(Result);
                    sb.AppendLine(String.Format("{0}. {1}", DateTime.Now, resultMessage));
                    Result = sb.ToString();
                    // Clears the input after every non-blank attempt, whether it succeeded or not.
                    ConfigCode = String.Empty;
                }
            });
        }

        #region Properties

        public string ConfigCode
        {
            get { return _configCode; }
            set
            {
                // Unlike Result, this setter has no equality check, so it notifies even when the
                // value is unchanged.
                _configCode = value;
                RaisePropertyChanged("ConfigCode");
            }
        }

        public string Result
        {
            get { return _result; }
            set
            {
                if (value != _result)
                {
                    _result = value;
                    RaisePropertyChanged("Result");
                }
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Bound by the view. Its parameter is the raw code text the user entered.
        /// </summary>
        public RelayCommand<string> AddContractCommand
        {
            get { return _addContractCommand; }
        }

        #endregion
    }
}
