using System.Windows.Controls;
using Braveren.RenroTia.Api;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    public class ChapterTrackListBoxItem : ListBoxItem
    {
        public ChapterTrackListBoxItem()
        {
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(ChapterTrackListBoxItem_DataContextChanged);
            this.SizeChanged += new SizeChangedEventHandler(ChapterTrackListBoxItem_SizeChanged); 
        }

        private void ChapterTrackListBoxItem_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateMarkerPosition();
        }

        private void ChapterTrackListBoxItem_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateMarkerPosition();
        }

        private void UpdateMarkerPosition()
        {
            // Only chapter items are shifted; other item types keep their layout position.
            if (DataContext is IChapterListItem && (DataContext as IChapterListItem).ItemType == ChapterListItemType.Chapter)
            {
                // Shifts the marker left by its own width so its right edge sits at the chapter
                // time. A 12-pixel-wide item is drawn 12 pixels left of its layout position.
                TranslateTransform transform = new TranslateTransform(-this.ActualWidth, 0);
                RenderTransform = transform;
            }
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // Do not mark as handled or else the bubbling up from children will be cut short.
            e.Handled = false;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Do not mark as handled or else the bubbling up from children will be cut short.
            e.Handled = false;
        }

        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            // Do not mark as handled or else the bubbling up from children will be cut short.
            e.Handled = false;
		}
    }
}
