/*
 * View model for the report window; it only passes a new ReportWindowLabels instance to its
 * localized base.
 */
using Mivetia.EasyScan.UI.Resources.Report;


namespace Mivetia.EasyScan.UI.ViewModel.Report
{
    public class ReportWindowViewModel : LocalizedModelBase<ReportWindowLabels>
    {
        #region Constructor
        public ReportWindowViewModel()
            : base(new ReportWindowLabels())
        {

        }
        #endregion

    }
}
