using Braveren.AppFramework.WPF;
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// The library's item browser: the browser list box over the library model, which is its
    /// DataContext.
    /// </summary>
    public partial class MediaLibraryView : UserControlView
    {
        public MediaLibraryView()
        {
            InitializeComponent();
        }

        public override string ViewName
        {
            get { return "MediaLibraryView"; }
        }

        public int ItemsPerRow
        {
            get { return mediaFileListBox.ItemsPerRow; }
            set { mediaFileListBox.ItemsPerRow = value; }
        }

        public bool IsAutoSizingItems
        {
            get { return mediaFileListBox.IsAutoSizingItems; }
            set { mediaFileListBox.IsAutoSizingItems = value; }
        }

        public double AutoSizingMaxItemSize
        {
            get { return mediaFileListBox.AutoSizingMaxItemSize; }
            set { mediaFileListBox.AutoSizingMaxItemSize = value; }
        }

        public Rect GetSelectedItemRect()
        {
            return mediaFileListBox.GetSelectedItemRect();
        }

        public UIElement GetControlForItem(uint recordId)
        {
            return mediaFileListBox.GetControlForItem(recordId);
        }

        /// <summary>
        /// The library updates its view only once a view shows it, on this view's dispatcher.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            MediaLibraryModel model = DataContext as MediaLibraryModel;
            if (model == null)
                return;
            model.UiDispatcher = Dispatcher;
            model.IsUpdateViewEnabled = true;
            model.UpdateViewImmediate(false);
        }
    }
}
