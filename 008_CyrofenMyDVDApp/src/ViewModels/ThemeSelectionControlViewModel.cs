/*
 * Holds the theme list and the menu style list for a theme picker and reports selections through
 * two events. Selecting a theme raises ThemeSelectedEvent with the theme's style name. Selecting a
 * menu style raises UEMenuStyleChanged with the new value.
 */
using Cyrofen.MyDVDApp.Interfaces;
using Cyrofen.MyDVDApp.Utility.General;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace Cyrofen.MyDVDApp.ViewModels
{
    public class ThemeSelectionControlViewModel : ViewModelBase
    {
        private ICollectionView _ThemeList;
        private UEDVDThemeItem _SelectedThemeItem;

        private ObservableCollection<KeyValuePair<string, UEMenuStyle>> _MenuStyleList;
        private UEMenuStyle _SelectedMenutStyleValue;

        public ThemeSelectionControlViewModel(IApplicationController appcontroller) : base(appcontroller)
        { }

        public ICollectionView ThemeList
        {
            get
            {
                return _ThemeList;
            }
            set
            {
                SetProperty(ref _ThemeList, value, "ThemeList");
            }
        }

        public UEDVDThemeItem SelectedThemeItem
        {
            get { return _SelectedThemeItem; }
            set
            {
                // A null selection is dropped, so clearing the selection in the view leaves the
                // previous theme in place.
                if (value == null)
                    return;

                // Themes are compared by ThemeTitle, not by reference, so a different item with
                // the same title is ignored and raises no event.
                if((_SelectedThemeItem == null) || (_SelectedThemeItem.ThemeTitle.CompareTo(value.ThemeTitle) != 0))
                {
                    SetProperty(ref _SelectedThemeItem, value, "SelectedThemeItem");
                    ThemeSelectedEventHandler handler = ThemeSelectedEvent;
                    if (handler != null && value != null)
                    {
                        handler(value.ThemeStyleName);
                    }
                }

            }
        }
        /// <summary>
        /// Although the parameter is named themePath, the setter passes ThemeStyleName.
        /// </summary>
        public delegate void ThemeSelectedEventHandler(string themePath);
        public event ThemeSelectedEventHandler ThemeSelectedEvent;

        //
        // menu style block
        //
        public ObservableCollection<KeyValuePair<string, UEMenuStyle>> MenuStyleList
        {
            get { return _MenuStyleList; }
            set
            {
                SetProperty(ref _MenuStyleList, value, nameof(MenuStyleList));
            }
        }

        public UEMenuStyle SelectedMenutStyleValue
        {
            set
            {
                SetProperty(ref _SelectedMenutStyleValue, value, nameof(SelectedMenutStyleValue));
                // The event fires on every set, whether or not the value differs from the old one.
                if (UEMenuStyleChanged != null)
                {
                    UEMenuStyleChanged(value);
                }
            }
            get { return _SelectedMenutStyleValue; }
        }

        public event System.Action<UEMenuStyle> UEMenuStyleChanged;

    }
}
