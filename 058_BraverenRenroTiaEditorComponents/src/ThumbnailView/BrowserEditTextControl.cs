/*
 * Text label for the thumbnail view that enters edit mode on a single left click and selects all
 * text on a double click inside its text box. A left button press records whether editing is
 * allowed. The mouse click helper event, hooked only while the control is loaded, then turns edit
 * mode on. OnApplyTemplate rewires the template text box and caps its length at
 * FileUtil.MaxFileNameLength.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser.ThumbnailView
{
    /// <summary>
    /// Edit text control to be used in the ThumbnailView
    /// </summary>
    internal class BrowserEditTextControl : Braveren.AppFramework.WPF.EditTextControl
    {
        private TextBox tb;
        public BrowserEditTextControl()
        {
            // The click helper is attached on Loaded and removed on Unloaded, so it is only
            // registered while the control is loaded.
            this.Loaded += TextboxSliderCombo_Loaded;
            this.Unloaded += TextboxSliderCombo_Unloaded;
        }

        private void TextboxSliderCombo_Loaded(object sender, RoutedEventArgs e)
        {
            MouseEventsHelper.AddMouseClickHandler(this, OnMouseClickHelperEvent);
        }

        private void TextboxSliderCombo_Unloaded(object sender, RoutedEventArgs e)
        {
            MouseEventsHelper.RemoveMouseClickHandler(this, OnMouseClickHelperEvent);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Detaches from the previous template's text box so a re-applied template does not
            // leave its old handler attached.
            if (tb != null)
            {
                tb.PreviewMouseDoubleClick -= OnTextBoxPreviewMouseDoubleClick;
            }
            tb = this.GetTemplateChild("PART_TextBox") as TextBox;
            if (tb != null)
            {
                tb.PreviewMouseDoubleClick += OnTextBoxPreviewMouseDoubleClick;
                tb.MaxLength = FileUtil.MaxFileNameLength;
            }
        }

        /// <summary>
        /// Ends an edit in progress, keeping the typed text.
        /// </summary>
        public void EndEdit()
        {
            IsInEditMode = false;
        }

        /// <summary>
        /// Set on each left button press and read by the click helper; it keeps its last value
        /// until the next press.
        /// </summary>
        bool _canEdit;

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // A read-only control or a ClickCount above 1 clears the flag.
            _canEdit = (!IsReadOnly && e.ClickCount == 1);
        }

        // Make lable editable if it needed
        private void OnMouseClickHelperEvent(object sender, MouseClickHelperEventArgs e)
        {
            // Edit mode needs both a permitted press and a left-button click event from the
            // helper.
            if (_canEdit && e.MouseEvent != null && e.MouseEvent.ChangedButton == MouseButton.Left)
            {
                IsInEditMode = true;
            }
        }

        private void OnTextBoxPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            (sender as TextBox).SelectAll();
            // Marked handled so the double click goes no further than the text box.
            e.Handled = true;
        }
    }
}
