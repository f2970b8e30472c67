using System.Windows.Controls;

namespace Mivetia.EasyScan.UI.Views.MyData
{
    /// <summary>
    /// Interaction logic for ConfigCodeView.xaml; its DataContext is a ConfigCodeViewModel set by
    /// the view that opens the window.
    /// </summary>
    public partial class ConfigCodeView : UserControl
    {
        public ConfigCodeView()
        {
            InitializeComponent();
        }
    }
}
