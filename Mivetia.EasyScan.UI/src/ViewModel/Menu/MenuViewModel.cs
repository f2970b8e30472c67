/*
 * Keeps one collection of menu entries and exposes it as two filtered views, top and bottom, split
 * by each entry's IsBottom flag. Adding or clearing entries raises change notifications by
 * property name so that bound lists read the filters again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Mivetia.EasyScan.UI.ViewModel.Menu;

namespace Mivetia.EasyScan.UI.ViewModel.Menu
{
    public class MenuViewModel : LocalizedModelBase<object>
    {
        #region Constructors
        public MenuViewModel()
            : base()
        { 
        }
        #endregion

        #region Properties
        /// <summary>
        /// Each read runs the filter again over the live collection, so bindings pick up new
        /// entries only once the matching notification is raised.
        /// </summary>
        public IEnumerable<MenuElementModel> TopElements { get { return _menuElements.Where(me => !me.IsBottom); } }
        public IEnumerable<MenuElementModel> BottomElements { get { return _menuElements.Where(me => me.IsBottom); } }
        #endregion

        #region Public members
        public void AddMenuElement(string text, Action action, bool isBottom = false)
        {
            AddMenuElement(text, null, action, isBottom);
        }

        public void AddMenuElement(string text, string toolTip, Action action, bool isBottom = false)
        {
            _menuElements.Add(new MenuElementModel(text, toolTip, action, isBottom));
            // Only the view the new entry lands in is notified; a bottom entry leaves TopElements
            // unchanged.
            if (isBottom)
            {
                RaisePropertyChanged("BottomElements");
            }
            else
            {
                RaisePropertyChanged("TopElements");
            }
        }

        public void ClearMenuElements()
        {
            _menuElements.Clear();
            RaisePropertyChanged("TopElements");
            RaisePropertyChanged("BottomElements");
        }
        #endregion

        #region Private Member
        private ObservableCollection<MenuElementModel> _menuElements = new ObservableCollection<MenuElementModel>();
        #endregion
    }
}
