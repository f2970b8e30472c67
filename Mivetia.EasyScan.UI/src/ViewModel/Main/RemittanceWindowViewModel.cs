/*
 * Gives the remittance window its localized labels and language switching, and adds no other
 * behaviour.
 */
using Mivetia.EasyScan.UI.Resources.Remittance;

namespace Mivetia.EasyScan.UI.ViewModel.Main
{
    public class RemittanceWindowViewModel : LocalizedModelBase<RemittanceWindowLabels>
    {
        #region Constructor
        public RemittanceWindowViewModel()
            : base(new RemittanceWindowLabels())
        {
        }
        #endregion
    }
}
