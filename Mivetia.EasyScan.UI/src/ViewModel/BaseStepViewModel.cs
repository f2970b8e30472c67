/*
 * Shared base for the steps of a configuration flow. Each step carries a display name and a
 * current-page flag, both raising property-change notifications, and must supply its own IsValid
 * check.
 */
namespace Mivetia.EasyScan.UI.ViewModel
{
    public abstract class BaseStepViewModel : LocalizedModelBase<object>
    {
        #region attributes

        private string _displayName;
        private bool _isCurrentPage;

        #endregion

        #region constructors

        public BaseStepViewModel(string displayName) : base()
        {
            _displayName = displayName;
        }

        public BaseStepViewModel(object resources, string displayName)
            : base(resources)
        {
            _displayName = displayName;
        }

        #endregion

        #region properties

        public string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; RaisePropertyChanged("DisplayName"); }
        }

        public bool IsCurrentPage
        {
            get { return _isCurrentPage; }
            set { _isCurrentPage = value; RaisePropertyChanged("IsCurrentPage"); }
        }

        /// <summary>
        /// Subclasses decide what counts as valid. ChooseLanguageStepViewModel also commits its
        /// choice inside this call, so it is not a pure check.
        /// </summary>
        public abstract bool IsValid();

        #endregion
    }
}
