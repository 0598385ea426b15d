using Cyrofen.MyDVDApp.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Cyrofen.MyDVDApp.Views
{
    /// <summary>
    /// The chapter editor of one title (ChapterDetWindowViewModel): the video in its preview
    /// window, the slider, the chapters found or added, and the automatic detection every given
    /// interval.
    /// </summary>
    public partial class ChapterDetWindow : Window
    {
        public ChapterDetWindow()
        {
            InitializeComponent();
            Loaded += (s, e) =>
            {
                ViewModel.SetPreviewSize(PreviewPanel.Width, PreviewPanel.Height);
                ViewModel.Init(PreviewPanel.Handle);
            };
        }

        private ChapterDetWindowViewModel ViewModel
        {
            get { return (ChapterDetWindowViewModel)DataContext; }
        }

        private void OnSliderDragStarted(object sender, DragStartedEventArgs e)
        {
            ViewModel.OnSeekStarted();
        }

        private void OnChapterSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ChapterDetWindowViewModel.ChapterInfo chapter = ((ListBox)sender).SelectedItem as ChapterDetWindowViewModel.ChapterInfo;
            if (chapter != null)
                ViewModel.OnThumbnailSelectionChanged(chapter);
        }
    }
}
