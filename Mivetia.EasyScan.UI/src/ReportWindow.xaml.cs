/*
 * Shows the report screen with a fresh ReportWindowViewModel; while the window closes, its
 * ReportView element is closed as well.
 */
using System;
using System.Windows;

namespace Mivetia.EasyScan.UI
{
    /// <summary>
    /// Interaction logic for ReportWindow.xaml
    /// </summary>
    public partial class ReportWindow : Window
    {
        public ReportWindow()
        {
            InitializeComponent();
            DataContext = new ViewModel.Report.ReportWindowViewModel();
        }

        private void Window_Closing(object sender, EventArgs e)
        {
            ReportView.Close();
        }
    }
}
