/*
 * A thumbnail whose two dependency properties drive its base DropZoneThumbnail. Setting
 * PopupPosition copies the value into Position, and any change of the OnTrigger number calls
 * Reload. A binding can therefore force a fresh fetch by moving the counter, even when the
 * position stays the same.
 */
using System.Windows;

using Braveren.RenroTia.EditorComponents.Util;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The timeline's popup thumbnail: the frame of its source at PopupPosition, fetched again
    /// each time OnTrigger changes.
    /// </summary>
    public class PopupThumbnailControl : DropZoneThumbnail
    {
        /// <summary>
        /// The change callback runs only when the effective value changes. Setting the same MTime
        /// twice does not touch Position, and the default MTime.Zero reaches Position only after
        /// some other value has been set.
        /// </summary>
        public static readonly DependencyProperty PopupPositionProperty = DependencyProperty.Register(
            "PopupPosition", typeof(MTime), typeof(PopupThumbnailControl),
            new PropertyMetadata(MTime.Zero, (d, e) => ((PopupThumbnailControl)d).Position = (MTime)e.NewValue));

        /// <summary>
        /// A bound counter must move to a new number (say 3 to 4) for Reload to run; writing 4
        /// again does nothing.
        /// </summary>
        public static readonly DependencyProperty OnTriggerProperty = DependencyProperty.Register(
            "OnTrigger", typeof(int), typeof(PopupThumbnailControl),
            new PropertyMetadata(0, (d, e) => ((PopupThumbnailControl)d).Reload()));

        public MTime PopupPosition
        {
            get { return (MTime)GetValue(PopupPositionProperty); }
            set { SetValue(PopupPositionProperty, value); }
        }

        public int OnTrigger
        {
            get { return (int)GetValue(OnTriggerProperty); }
            set { SetValue(OnTriggerProperty, value); }
        }
    }
}
