using Mivetia.EasyScan.UI.Models.Config;
using Mivetia.EasyScan.UI.Resources.Config;

namespace Mivetia.EasyScan.UI.ViewModel.Config.Steps
{
    /// <summary>
    /// Setup step asking the company name; it is stored in the ConfigModel when the step is left.
    /// </summary>
    public class CompanyNameStepViewModel : BaseStepViewModel
    {
        private string _companyName;
        private ConfigModel _configModel;

        public CompanyNameStepViewModel(string displayName, ConfigModel configModel)
            : base(new CompanyNameLabels(), displayName)
        {
            _configModel = configModel;
            _companyName = configModel.CompanyName;
        }

        public string CompanyName
        {
            get { return _companyName; }
            set { _companyName = value; RaisePropertyChanged("CompanyName"); }
        }

        /// <summary>
        /// The name is required and may not hold ';', which the company file uses as separator.
        /// </summary>
        public override bool IsValid()
        {
            if (string.IsNullOrWhiteSpace(CompanyName) || CompanyName.Contains(";"))
            {
                return false;
            }
            _configModel.CompanyName = CompanyName.Trim();
            return true;
        }
    }
}
