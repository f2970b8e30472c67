/*
 * Window that shows the user's data. It binds itself to a new MyDataWindowViewModel and, while it
 * closes, asks its MyDataView control to close.
 */
using Mivetia.EasyScan.UI.ViewModel.MyData;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Mivetia.EasyScan.UI
{
    /// <summary>
    /// Interaction logic for MyDataWindow.xaml
    /// </summary>
    public partial class MyDataWindow : Window
    {

        public MyDataWindow()
        {
            InitializeComponent();
            DataContext = new MyDataWindowViewModel();
          

        }
        private void Window_Closing(object sender, EventArgs e)
        {
            MyDataView.Close();
        }
    }
}
