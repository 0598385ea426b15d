/*
 * Defines a WPF control for one chapter thumbnail. It holds a DVDChapterListModel and a selection
 * flag as dependency properties, so both can be bound and styled, and it asks for keyboard focus
 * on every mouse press.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    public class ChapterThumbControl : Control
    {
        #region Dependency properties

        /// <summary>
        /// Holds the chapter list model for this thumb. It defaults to null, and the control itself
        /// never reads it in the code shown.
        /// </summary>
        public static readonly DependencyProperty MyModelProperty = DependencyProperty.Register("MyModel", typeof(DVDChapterListModel), typeof(ChapterThumbControl),
                    new UIPropertyMetadata(null));

        /// <summary>
        /// The selection flag defaults to false. Its change callback is registered but does
        /// nothing, so selection only has an effect through bindings or triggers.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(ChapterThumbControl),
                    new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, OnIsSelectedChanged));

        #endregion

        #region Properties

        public DVDChapterListModel MyModel
        {
            get
            {
                return (DVDChapterListModel)GetValue(ChapterThumbControl.MyModelProperty);
            }
            set
            {
                SetValue(ChapterThumbControl.MyModelProperty, value);
            }
        }

        public bool IsSelected
        {
            get
            {
                return (bool)GetValue(ChapterThumbControl.IsSelectedProperty);
            }
            set
            {
                SetValue(ChapterThumbControl.IsSelectedProperty, value);
            }
        }

        #endregion

        private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            // The base handling runs first, then the thumb asks for keyboard focus. WPF grants
            // focus only when the element is focusable and visible.
            this.Focus();
        }
    }
}
