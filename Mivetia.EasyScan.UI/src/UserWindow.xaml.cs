/*
 * The user change window uses a UserWindowViewModel as its binding source. Once its grid has
 * loaded, it clears the system-menu bit in the native window style through user32 calls, which
 * takes the window menu and caption buttons off the title bar. When the window closes, it also
 * closes UserView.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using Mivetia.EasyScan.UI.ViewModel.Main;
using System.Windows.Interop;

namespace Mivetia.EasyScan.UI {
    public partial class UserChangeWindow : Window {

        #region Constructors

        public UserChangeWindow() {
            InitializeComponent();
            this.DataContext = new UserWindowViewModel();
        }

        #endregion  Constructors


        #region Methods

        /// <summary>
        /// Closing this window closes UserView along with it.
        /// </summary>
        private void Window_Closing(object sender, EventArgs e) {
            UserView.Close();

        }

        #region Constants

        private const int GWL_STYLE = -16; //hex constant for style changing

        private const int WS_SYSMENU = 0x00080000; //window menu contant

        #endregion //Constants

        #region Methods

        [DllImport("user32.dll", SetLastError = true)] //dll import for getting and setting window long value

        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]

        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        #endregion //Methods

        #endregion //Methods

        private void Grid_Loaded(object sender, RoutedEventArgs e) {
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            // The window handle is read in the Loaded handler because it exists only after the
            // native window has been created. The existing style is read and ANDed with the
            // complement of WS_SYSMENU, so only that one bit is cleared and the other style bits
            // stay as they were.
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);
        }
    }
}
