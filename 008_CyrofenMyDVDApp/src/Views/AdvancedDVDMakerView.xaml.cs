using Cyrofen.MyDVDApp.Interfaces;
using Cyrofen.MyDVDApp.Models;
using Cyrofen.MyDVDApp.Models.DVDProject;
using Cyrofen.MyDVDApp.Utility;
using Cyrofen.MyDVDApp.Utility.General;
using Cyrofen.MyDVDApp.Utility.General.TransferPackage;
using Cyrofen.MyDVDApp.ViewModels;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace Cyrofen.MyDVDApp.Views
{
    /// <summary>
    /// The advanced page (AdvancedDVDMakerViewModel): the menu tree, where titles, submenus and
    /// chapters are added, the engine's menu editor showing the menu picked in the tree, the
    /// themes, the space the disc takes, preview and burn; the switches to the MagicDVD page and
    /// the template designer.
    /// </summary>
    public partial class AdvancedDVDMakerView : UserControl
    {
        public AdvancedDVDMakerView()
        {
            InitializeComponent();
            Loaded += (s, e) =>
            {
                ViewModel.refThemeCtrl = this;
                ViewModel.SetDVDMenuEditor(MenuEditorHost);
            };
            DVDProjectManager.Inst.ChapterEditingEvent += OnChapterEditing;
            DataContextChanged += (s, e) =>
            {
                ViewModel.SetAppLoadedForCommandLineAction(AddTransferredTitles);
                ViewModel.PropertyChanged += OnViewModelPropertyChanged;
            };
        }

        private AdvancedDVDMakerViewModel ViewModel
        {
            get { return (AdvancedDVDMakerViewModel)DataContext; }
        }

        /// <summary>
        /// Shows the project's theme as the one picked; the view model calls it when a project is
        /// loaded.
        /// </summary>
        public void UESetSelectedThemeItem(UEDVDThemeItem theme)
        {
            ThemeListBox.SelectedItem = theme;
        }

        private void OnThemeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UEDVDThemeItem theme = ThemeListBox.SelectedItem as UEDVDThemeItem;
            if (theme == null || DVDProjectManager.Inst.ProjectDataObj == null || DVDProjectManager.Inst.GetThemeFromProject().CompareTo(theme.ThemeStyleName) == 0)
                return;
            ViewModel.CurrentAppliedTheme = theme;
            ViewModel.AddAppliedThemeList(theme);
            ((IApplicationController)Application.Current).EnableAppWnd(false, false, true);
            ViewModel.ChangeDVDTheme(DVDProjectManager.Inst.ProjectDataObj, theme.ThemeStyleName);
        }

        private void OnTreeSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            UEDVDMenuTreeItemData node = e.NewValue as UEDVDMenuTreeItemData;
            if (node == null)
                return;
            ViewModel.SelectedMenuTreeNode = node;
            object menu = node.DSMenuNodeData != 0 ? DVDProjectManager.Inst.GetMenuFromMenuButton(node.DSMenuNodeData) : DVDProjectManager.Inst.GetRootMenu();
            if (menu != null)
                ViewModel.RefreshDVDMenuEditor(DVDProjectManager.Inst.GetMenuIDFromMenu(menu));
        }

        private static UEDVDMenuTreeItemData NodeOf(object sender)
        {
            return (UEDVDMenuTreeItemData)((FrameworkElement)sender).DataContext;
        }

        private void OnAddTitleClick(object sender, RoutedEventArgs e)
        {
            UEDVDMenuTreeItemData node = NodeOf(sender);
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Multiselect = true;
            dlg.Filter = UtilityFunction.FileTypeOf_GetMediaFileExtensionForOpenfileDialog();
            if (dlg.ShowDialog(Window.GetWindow(this)) != true)
                return;
            AddTitles(dlg.FileNames, node.DSMenuNodeData);
        }

        /// <summary>
        /// The view model's command-line action: a transfer from another program (on the command
        /// line or sent to the running program) is done once its project is there. The view model
        /// runs it when a new project has been made for the transfer; an opened project hands the
        /// transfer on again, marked as waiting for the tree. Its titles (each a file name under
        /// its video folder) go to the root menu as the add-title button adds them, and no
        /// transfer is pending any more.
        /// </summary>
        private void AddTransferredTitles()
        {
            TitleTransfer transfer = ViewModel.TransferVideoFromCommandLine as TitleTransfer;
            if (transfer == null)
                return;
            ViewModel.TransferVideoFromCommandLine = null;
            List<string> files = new List<string>();
            if (transfer.Project.Titles != null)
                foreach (TitleNode title in transfer.Project.Titles)
                    files.Add(Path.Combine(title.titleFilePath, title.titleFileName));
            AddTitles(files, 0);
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            TitleTransfer transfer = ViewModel.TransferVideoFromCommandLine as TitleTransfer;
            if (e.PropertyName == "TransferVideoFromCommandLine" && transfer != null && transfer.WaitForSelectNode)
                AddTransferredTitles();
        }

        private void AddTitles(IEnumerable<string> files, int menuButtonID)
        {
            try
            {
                foreach (string file in files)
                    DVDProjectManager.Inst.AddTitleToProject(file, menuButtonID, true);
            }
            catch (UETitlesReachLimitedException ex)
            {
                MessageBox.Show(ex.Message, ViewModel.GetStringResourceFromApplicationController("AppTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            ViewModel.ReloadDVDMenuTree();
        }

        private void OnAddSubMenuClick(object sender, RoutedEventArgs e)
        {
            DVDProjectManager.Inst.AddSubMenuToProject(NodeOf(sender).DSMenuNodeData);
            ViewModel.ReloadDVDMenuTree();
        }

        private void OnChaptersClick(object sender, RoutedEventArgs e)
        {
            DVDProjectManager.Inst.AddOrEditChapterMenu(NodeOf(sender).DSMenuNodeData, () => ViewModel.ReloadDVDMenuTree());
        }

        /// <summary>
        /// A title's chapters are edited in the chapter editor; each change made there makes the
        /// title's chapter menu again.
        /// </summary>
        private void OnChapterEditing(object production, int dsTitleButtonID, Action doneHandler, DVDProjectManager.ChapterEditingFinishedEventHandler onFinishEditing)
        {
            ChapterDetWindowViewModel chapters = new ChapterDetWindowViewModel((IApplicationController)Application.Current);
            ChapterDetWindow wnd = new ChapterDetWindow();
            wnd.DataContext = chapters;
            wnd.Owner = Window.GetWindow(this);
            wnd.Loaded += (s, e) => chapters.SetProduction(production, dsTitleButtonID, doneHandler, onFinishEditing);
            wnd.ShowDialog();
            chapters.Reset();
        }

        private void OnSwitchWorkViewClick(object sender, RoutedEventArgs e)
        {
            ViewModel.SwitchWorkView(false, false);
        }

        private void OnDesignTemplateClick(object sender, RoutedEventArgs e)
        {
            ViewModel.SwitchWorkView2DesignTemplate();
        }

        private void OnPreviewClick(object sender, RoutedEventArgs e)
        {
            ViewModel.PreviewDVDProject();
        }

        private void OnBurnClick(object sender, RoutedEventArgs e)
        {
            ViewModel.BurnDVDProject();
        }
    }
}
