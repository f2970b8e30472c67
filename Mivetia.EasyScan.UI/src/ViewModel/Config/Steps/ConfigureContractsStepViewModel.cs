using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using GalaSoft.MvvmLight.Command;
using Mivetia.EasyScan.UI.Helpers;
using Mivetia.EasyScan.UI.Models;
using Mivetia.EasyScan.UI.Models.Config;
using Mivetia.EasyScan.UI.Resources.Config;
using ConfigCodeResources = Mivetia.EasyScan.UI.Resources.MyData.ConfigCode;

namespace Mivetia.EasyScan.UI.ViewModel.Config.Steps
{
    /// <summary>
    /// Setup step where each contract is entered as an AddContract configuration code. An accepted
    /// code goes into ConfigModel.Contracts as a ContractModel whose Contracts hold the contract
    /// number (affiliate id) and the voucher type, in that order; every attempt is logged in Result.
    /// </summary>
    public class ConfigureContractsStepViewModel : BaseStepViewModel
    {
        private ConfigModel _configModel;
        private string _configCode;
        private string _result;
        private RelayCommand<string> _addContractCommand;

        public ConfigureContractsStepViewModel(string displayName, ConfigModel configModel)
            : base(new ConfigureContractsLabels(), displayName)
        {
            _configModel = configModel;
            _addContractCommand = new RelayCommand<string>(AddContract);
        }

        #region Properties

        public ConfigModel ConfigModel
        {
            get { return _configModel; }
        }

        public string ConfigCode
        {
            get { return _configCode; }
            set { _configCode = value; RaisePropertyChanged("ConfigCode"); }
        }

        public string Result
        {
            get { return _result; }
            set { _result = value; RaisePropertyChanged("Result"); }
        }

        public RelayCommand<string> AddContractCommand
        {
            get { return _addContractCommand; }
        }

        #endregion

        /// <summary>
        /// At least one contract is needed.
        /// </summary>
        public override bool IsValid()
        {
            return _configModel.Contracts.Count > 0;
        }

        private void AddContract(string code)
        {
            if (string.IsNullOrWhiteSpace(code))
            {
                return;
            }

            var configurationCode = ConfigurationCodeHelper.ValidateConfigurationCode(code.Trim());
            string resultMessage;
            if (configurationCode.Status == ConfigurationCodeStatus.WrongConfigurationCode)
            {
                resultMessage = ConfigCodeResources.CodeWrong;
            }
            else if (configurationCode.Status != ConfigurationCodeStatus.Correct || !IsMasterVoucherType(configurationCode.Param2))
            {
                resultMessage = ConfigCodeResources.CodeInvalid;
            }
            else if (_configModel.Contracts.Any(x => x.Contracts[0] == configurationCode.Param1))
            {
                resultMessage = ConfigCodeResources.CodeAffiliateAlreadyExists;
            }
            else if (_configModel.Contracts.Any(x => x.Contracts[1] == configurationCode.Param2))
            {
                resultMessage = ConfigCodeResources.CodeTypeAlreadyExists;
            }
            else
            {
                _configModel.Contracts.Add(new ContractModel()
                    .SetProperty(x => x.Contracts, new ObservableCollection<string> { configurationCode.Param1, configurationCode.Param2 }));
                resultMessage = ConfigCodeResources.CodeCorrect;
            }

            var log = new StringBuilder(Result);
            log.AppendLine(String.Format("{0}. {1}", DateTime.Now, resultMessage));
            Result = log.ToString();
            ConfigCode = String.Empty;
        }

        /// <summary>
        /// The company file is read back only with contracts of a master voucher type (the start
        /// loads the master list).
        /// </summary>
        private bool IsMasterVoucherType(string voucherType)
        {
            return MasterVouchersCollection.Instance.MasterVouchers.Any(x => x.MasterVoucherType == voucherType);
        }
    }
}
