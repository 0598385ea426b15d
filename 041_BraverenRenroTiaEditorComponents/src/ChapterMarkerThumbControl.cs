/*
 * Selects the anchors associated with a chapter marker when the marker thumb is pressed. It also
 * records whether the pointer is over the thumb. Key presses, key releases, mouse entry and mouse
 * exit are each followed by a call to SetCursorToModifiers, so the cursor check runs after every
 * change in modifier keys or hover state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Braveren.TaltaNia;
using System.Windows.Media.Animation;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    public class ChapterMarkerThumbControl : MarkerThumbControlBase
    {
        

        /// <summary>
        /// Set to true on mouse enter and false on mouse leave, so it reflects whether the pointer
        /// is currently over the thumb.
        /// </summary>
        private bool bMouseIn = false;

        private MTime DragTimeOffset = new MTime(0d);
        int iDragMarkerIdx = -1;

        MarkersListItem mli_clone;

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // The is test already rejects null, so the as-cast below cannot produce null.
            if (base.DataContext != null && base.DataContext is MarkersListItem)
            {
                MarkersListItem model = base.DataContext as MarkersListItem;
                model.SelectAssociatedAnchors();
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            SetCursorToModifiers(); 
        }

        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            base.OnPreviewKeyUp(e);
            SetCursorToModifiers(); 
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            bMouseIn = true;
            SetCursorToModifiers();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            
            bMouseIn = false;
            SetCursorToModifiers(); 
        }

        protected void SetCursorToModifiers()
        {
            
        }
    }

}
