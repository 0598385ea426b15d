using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Control for what we call the icon zoom slider
    /// This include the :( and :) buttons and the slider between them.
    /// </summary>
    public partial class IconZoomSlider : UserControl
    {
        public IconZoomSlider()
        {
            InitializeComponent();
        }

        /// <summary>
        /// More tiles per row means smaller tiles, so the step is allowed only while the size is
        /// above the minimum.
        /// </summary>
        void OnMoreItemsButtonClicked(object sender, RoutedEventArgs e)
        {
            // Assumes the DataContext is a MediaLibraryView with a library model; otherwise this
            // throws.
            MediaLibraryView view = this.DataContext as MediaLibraryView;
            var library = view.Model as IMediaLibraryModel;

            // Increase the number of tiles displayed per row.
            if (library.ItemDisplaySize > library.ItemDisplayMinSize)
            {
                view.ItemsPerRow++;
            }
        }

        /// <summary>
        /// Fewer tiles per row makes them larger, so the size must be below the maximum.
        /// </summary>
        void OnFewerItemsButtonClicked(object sender, RoutedEventArgs e)
        {
            MediaLibraryView view = this.DataContext as MediaLibraryView;
            var library = view.Model as IMediaLibraryModel;

            // Decrease the number of tiles displayed per row.
            if (library.ItemDisplaySize < library.ItemDisplayMaxSize)
            {
                view.ItemsPerRow--;
            }
        }

        /// <summary>
        /// Flags zooming for the duration of a thumb drag; the flag is cleared only on
        /// DragCompleted.
        /// </summary>
        private void SetLibraryIsZooming(bool isZooming)
        {
            MediaLibraryView view = this.DataContext as MediaLibraryView;
            var library = view.Model as IMediaLibraryModel;
            library.IsZooming = isZooming;
        }

        void OnSliderDragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            SetLibraryIsZooming(true);
        }

        void OnSliderDragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            SetLibraryIsZooming(false);
        }
    }
}
