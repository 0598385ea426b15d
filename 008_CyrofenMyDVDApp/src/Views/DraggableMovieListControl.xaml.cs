/*
 * Code-behind that passes file picks, file drops and delete clicks to the list's view model and
 * awaits each call in an async void handler. The view model is read from DataContext on every use.
 */
using Cyrofen.MyDVDApp.Utility;
using Cyrofen.MyDVDApp.ViewModels;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Cyrofen.MyDVDApp.Views
{
    /// <summary>
    /// The MagicDVD page's titles (DraggableMovieListControlViewModel): files picked or dropped
    /// here are added as titles; a title's button removes it.
    /// </summary>
    public partial class DraggableMovieListControl : UserControl
    {
        public DraggableMovieListControl()
        {
            InitializeComponent();
        }

        private DraggableMovieListControlViewModel ViewModel
        {
            // The cast throws if DataContext is of another type; a null DataContext makes the
            // handlers fail when they call the view model.
            get { return (DraggableMovieListControlViewModel)DataContext; }
        }

        private async void OnAddTitlesClick(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Multiselect = true;
            dlg.Filter = UtilityFunction.FileTypeOf_GetMediaFileExtensionForOpenfileDialog();
            // Only an explicit OK (true) adds titles; cancel gives false, and the dialog is owned
            // by this control's window.
            if (dlg.ShowDialog(Window.GetWindow(this)) == true)
                await ViewModel.AddTitles(new List<string>(dlg.FileNames));
        }

        private async void OnDrop(object sender, DragEventArgs e)
        {
            // Drops that carry no file list give null and are ignored.
            string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (files != null)
                await ViewModel.AddTitles(new List<string>(files));
        }

        private async void OnDeleteTitleClick(object sender, RoutedEventArgs e)
        {
            // The clicked element's DataContext must be a MovieContainerViewModel, or the cast
            // throws.
            await ViewModel.DeleteTitleFromTitleList((MovieContainerViewModel)((FrameworkElement)sender).DataContext);
        }
    }
}
