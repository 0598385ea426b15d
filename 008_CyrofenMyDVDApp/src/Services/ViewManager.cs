/*
 * Creates the three work pages' view models once, in the constructor, and their views lazily, each
 * kept in a dictionary keyed by ViewMode. The constructor gives the MagicDVD and advanced pages
 * each their own disc space indicator, gives the MagicDVD page a theme selector whose style list
 * covers every UEMenuStyle, and starts loading the advanced page's themes without waiting. Theme
 * lists therefore arrive asynchronously after construction. GetView builds a mode's view once,
 * binds it to that mode's view model and returns the same view on every later call.
 */
using Cyrofen.MyDVDApp.Interfaces;
using Cyrofen.MyDVDApp.Models.DVDProject;
using Cyrofen.MyDVDApp.Utility.General;
using Cyrofen.MyDVDApp.ViewModels;
using Cyrofen.MyDVDApp.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace Cyrofen.MyDVDApp.Services
{
    /// <summary>
    /// The work pages: each ViewMode's view model, made at the start with its theme list and disc
    /// space indicator, so that both project pages hear the project events from the first one on;
    /// each page's view is made when it is first shown.
    /// </summary>
    public class ViewManager : IViewManager
    {
        /// <summary>
        /// Filled only in the constructor, with exactly MagicDVD, AdvancedDVDMaker and
        /// TemplateDesigner.
        /// </summary>
        private readonly Dictionary<ViewMode, ViewModelBase> _ViewModels = new Dictionary<ViewMode, ViewModelBase>();
        /// <summary>
        /// One view per mode for the manager's lifetime, added at the first GetView for that mode.
        /// </summary>
        private readonly Dictionary<ViewMode, object> _Views = new Dictionary<ViewMode, object>();
        private readonly IApplicationController _AppController;

        public ViewManager(IApplicationController appController)
        {
            _AppController = appController;
            MagicDVDMakerViewModel magic = new MagicDVDMakerViewModel(appController);
            AdvancedDVDMakerViewModel advanced = new AdvancedDVDMakerViewModel(appController);
            foreach (DVDMakerViewModelBase vm in new DVDMakerViewModelBase[] { magic, advanced })
            {
                DVDMakerViewModelBase page = vm;
                page.DiscSpaceIndicatorCtrlVM = new DiscSpaceIndicatorControlViewModel(appController);
                // The indicator's overflow report drives this page's IsDiscOverflow flag.
                page.DiscSpaceIndicatorCtrlVM.ProjectSizeChanged += (overflow) => page.IsDiscOverflow = overflow;
                // This handler always allows leaving the page.
                page.BeforeSwitchWorkViewDelegate = () => true;
            }

            ThemeSelectionControlViewModel themes = new ThemeSelectionControlViewModel(appController);
            themes.MenuStyleList = new ObservableCollection<KeyValuePair<string, UEMenuStyle>>();
            // One entry per UEMenuStyle value, labelled with its enum name, for example "HD".
            foreach (UEMenuStyle style in Enum.GetValues(typeof(UEMenuStyle)))
                themes.MenuStyleList.Add(new KeyValuePair<string, UEMenuStyle>(style.ToString(), style));
            // The handler returns to whoever raised the event at its first await; ThemeList is
            // assigned only when loading finishes.
            themes.UEMenuStyleChanged += async (style) =>
            {
                string customThemes = appController.GetStringResource("Custom_Themes_Folder");
                // HD loads the HD themes; any other style loads the SD themes, with the 16:9 flag
                // true only for DVD16x9.
                if (style == UEMenuStyle.HD)
                    themes.ThemeList = await ThemeContainer.GetHDThemesAsync(appController.AppRootPath, customThemes);
                else
                    themes.ThemeList = await ThemeContainer.GetSDThemesAsync(appController.AppRootPath, customThemes, style == UEMenuStyle.DVD16x9);
            };
            // The handler is attached before this assignment, so if the setter raises
            // UEMenuStyleChanged, the first list loads for this style.
            themes.SelectedMenutStyleValue = appController.DefaultProjectAspectIs16x9 ? UEMenuStyle.DVD16x9 : UEMenuStyle.DVD4x3;
            magic.ThemeSelectionCtrlVM = themes;
            // Not awaited: the constructor goes on, and the advanced page's ThemeList is filled
            // later.
            LoadAdvancedThemes(advanced);

            _ViewModels[ViewMode.MagicDVD] = magic;
            _ViewModels[ViewMode.AdvancedDVDMaker] = advanced;
            _ViewModels[ViewMode.TemplateDesigner] = new TemplateDesignerViewModel(appController);
        }

        /// <summary>
        /// async void, so the caller cannot wait for the load or catch its exceptions; ThemeList
        /// changes only once the load completes.
        /// </summary>
        private async void LoadAdvancedThemes(AdvancedDVDMakerViewModel advanced)
        {
            advanced.ThemeList = await ThemeContainer.GetAllThemesAsync(_AppController.AppRootPath, _AppController.GetStringResource("Custom_Themes_Folder"), _AppController.DefaultProjectAspectIs16x9);
        }

        public object GetView(ViewMode mode)
        {
            object view;
            if (!_Views.TryGetValue(mode, out view))
            {
                // Any mode other than these two gets a TemplateDesignerView; for a mode with no
                // view model, GetViewModel then throws and nothing is cached.
                if (mode == ViewMode.MagicDVD)
                    view = new MagicDVDMakerView();
                else if (mode == ViewMode.AdvancedDVDMaker)
                    view = new AdvancedDVDMakerView();
                else
                    view = new TemplateDesignerView();
                ((FrameworkElement)view).DataContext = GetViewModel(mode);
                // The DataContext is set before caching, so a cached view is always bound to its
                // mode's view model.
                _Views[mode] = view;
            }
            return view;
        }

        public ViewModelBase GetViewModel(ViewMode mode)
        {
            // Throws KeyNotFoundException for a mode missing from the constructor's dictionary.
            return _ViewModels[mode];
        }
    }
}
