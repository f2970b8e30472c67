/*
 * Hosts the main application window: it builds the XAML and binds it to a new MainWindowViewModel,
 * and when the window closes it tells the MainView control to close as well.
 */
using Mivetia.EasyScan.UI.Resources.Error;
using Mivetia.EasyScan.UI.Views.Main;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Mivetia.EasyScan.UI
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            DataContext = new ViewModel.Main.MainWindowViewModel();

        }

        private void Window_Closing(object sender, EventArgs e)
        {
            MainView.Close();
        }
    }
}
