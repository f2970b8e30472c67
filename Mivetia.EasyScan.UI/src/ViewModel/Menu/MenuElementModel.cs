using System;
using GalaSoft.MvvmLight.Command;

namespace Mivetia.EasyScan.UI.ViewModel.Menu
{
    /// <summary>
    /// One menu button: its text, tool tip and the command running its action.
    /// </summary>
    public class MenuElementModel
    {
        public MenuElementModel(string text, string toolTip, Action action, bool isBottom)
        {
            Text = text;
            ToolTip = toolTip;
            Command = new RelayCommand(action);
            IsBottom = isBottom;
        }

        public string Text { get; private set; }

        public string ToolTip { get; private set; }

        public RelayCommand Command { get; private set; }

        public bool IsBottom { get; private set; }
    }
}
