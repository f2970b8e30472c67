/*
 * Supplies the localized labels of the my data window and adds nothing else.
 */
using Mivetia.EasyScan.UI.Resources.MyData;

namespace Mivetia.EasyScan.UI.ViewModel.MyData
{
    public class MyDataWindowViewModel : LocalizedModelBase<MyDataWindowLabels>
    {
        #region Constructor
        public MyDataWindowViewModel()
            : base(new MyDataWindowLabels())
        {
        }
        #endregion
    }
}
