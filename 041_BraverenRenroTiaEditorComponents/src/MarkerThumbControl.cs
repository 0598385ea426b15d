/*
 * Lets the user drag a marker along the detail view's timeline, or stretch its duration while
 * Shift is held, and picks a marker template by marker type. A mouse down on a MarkersListItem
 * selects it. A double click opens editing instead of dragging. A single click captures the mouse,
 * snapshots the marker and stores the gap between the marker start and the pointer's time. Each
 * move turns the pointer X into a time through the parent panel and sends an uncommitted update
 * through UpdateDragPos, and mouse up or lost capture sends a final committed one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MTime = Braveren.TaltaNia.MTime;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// Behavior for the Marker Line in the Detail View
    /// </summary>
    public class MarkerThumbControl : MarkerThumbControlBase
    {
        private bool bMouseCaptured;				// Flag indicating whether the mouse is captured or not
        private bool bDurationMode;					// Flag indicating whether to change duration instead of position
        private bool bMouseIn;						// Flag indicating whether the mouse is above the element
        /// <summary>
        /// Title, comment, colour and the unchanged part of start or duration are taken from this
        /// snapshot, so each update rewrites the marker from its pre-drag values.
        /// </summary>
        private MarkersListItem mli_clone;			// Copy of the marker as it was when dragging started
        /// <summary>
        /// For example, a marker starting at 10s grabbed at pointer time 12s gives -2s, so moving
        /// the pointer to 15s puts the start at 13s.
        /// </summary>
        private MTime DragTimeOffset = new MTime(0d);	// Offset between the marker start and the mouse position
        private int iDragMarkerIdx = -1;			// Index of the original marker that was draged by user
        
        #region ctor & events

        public MarkerThumbControl()
        {
            // Ends the drag with a committed update if capture is taken away by the system rather
            // than by a mouse up.
            this.LostMouseCapture += new MouseEventHandler(MarkerThumbControl_LostMouseCapture);
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            if (this.DataContext != null && this.DataContext is MarkersListItem)
            {
                MarkersListItem mli = (this.DataContext as MarkersListItem);

                mli.parent.CommitPos = true;
                mli.Select();

                // Just start the editing mode on double click
                if (e.ClickCount > 1)
                {
                    mli.DoEdit();
                    e.Handled = true;
                }
                else
                {
                    // Start dragging on single click
                    if ((object)mli.parent.parent_panel != null && CaptureMouse())
                    {
                        iDragMarkerIdx = mli.ItemIndex;

                        // The copy has a null parent and serves only as a record of the marker's
                        // values when the drag began.
                        mli_clone = new MarkersListItem(null, mli.Title, mli.StartTime, mli.Duration, mli.Comment, mli.MarkerColor, mli.NumberEndLinks, mli.NumberBeginLinks, mli.AssociatedMarkers);

                        // Determine whether the Shift key was pressed
                        bDurationMode = (Keyboard.Modifiers == ModifierKeys.Shift);
						
                        Point p_mouse = e.GetPosition(mli.parent.parent_panel);
                        MTime t_mouse = (MTime)mli.parent.parent_panel.GetTimeFromX(p_mouse.X, mli.parent.parent_panel.ActualWidth);

                        // The offset is applied only in position mode, so the marker does not jump
                        // to the pointer when grabbed.
                        DragTimeOffset = mli.StartTime - t_mouse;
                        bMouseCaptured = true;
                        e.Handled = true;
                    }
                }
            }

        }

        private void MarkerThumbControl_LostMouseCapture(object sender, MouseEventArgs e)
        {
            if (bMouseCaptured)
            {
                // Mouse capturing has been ended due to system actions (e.g. dialog box) - terminate dragging the marker anyway
                if (this.DataContext != null && this.DataContext is MarkersListItem)
                {
                    MarkersListItem mli = (this.DataContext as MarkersListItem);
                    Point p_mouse = e.GetPosition(mli.parent.parent_panel);
                    MTime t_mouse = (MTime)mli.parent.parent_panel.GetTimeFromX(p_mouse.X, mli.parent.parent_panel.ActualWidth);

                    mli.parent.CommitPos = true;
                    // Commits the marker at the pointer position at the moment capture was lost.
                    UpdateDragPos(t_mouse, true);
                }

                bMouseCaptured = false;
                e.Handled = true;
            }
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);

            if (bMouseCaptured)
            {
                if (this.DataContext != null && this.DataContext is MarkersListItem)
                {
                    MarkersListItem mli = (this.DataContext as MarkersListItem);
                    Point p_mouse = e.GetPosition(mli.parent.parent_panel);
                    MTime t_mouse = (MTime)mli.parent.parent_panel.GetTimeFromX(p_mouse.X, mli.parent.parent_panel.ActualWidth);

                    mli.parent.CommitPos = true;
                    UpdateDragPos(t_mouse, true);
                }

                // The flag is cleared before releasing capture, so the LostMouseCapture handler
                // that the release triggers finds it false and does not commit a second time.
                bMouseCaptured = false;
                ReleaseMouseCapture();
                e.Handled = true;
            }

        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            // Pressing or releasing Shift while the pointer is over the marker switches the cursor
            // at once.
            SetCursorToModifiers();
        }

        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            base.OnPreviewKeyUp(e);
            SetCursorToModifiers();
        }

        private void UpdateDragPos(MTime newTime, bool bCommit)
        {
            MarkersListItem mli = this.DataContext as MarkersListItem;

            // The lower clamp is time zero, not the visible start, while the upper clamp is the
            // end of the visible range.
            MTime startTime = new MTime(0d);
            MTime endTime = (MTime)(mli.parent.parent_panel.VisibleStartTime + mli.parent.parent_panel.VisibleTimespan);


            if (bDurationMode)
            {
                // The duration is the pointer time minus the marker's current start, floored at
                // zero. For example, a start of 10s with the pointer at 14s gives 4s, and the
                // pointer at 8s gives 0.
                mli.parent.SetModifyMarker(iDragMarkerIdx, mli_clone.Title, mli_clone.StartTime, (newTime >= mli.StartTime) ? newTime - mli.StartTime : startTime, mli_clone.Comment, mli_clone.MarkerColor, bCommit);
            }
            else
            {
                newTime = newTime + this.DragTimeOffset;

                // Keep the marker start within the visible bounds
                newTime = ((newTime > endTime) ? endTime : ((newTime < startTime) ? startTime : newTime));

                mli.parent.SetModifyMarker(iDragMarkerIdx, mli_clone.Title, newTime, mli_clone.Duration, mli_clone.Comment, mli_clone.MarkerColor, bCommit);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // If usere is dragging the marker, update the associated data
            if (bMouseCaptured)
            {
                if (this.DataContext != null && this.DataContext is MarkersListItem)
                {
                    MarkersListItem mli = (this.DataContext as MarkersListItem);
                    Point p_mouse = e.GetPosition(mli.parent.parent_panel);
                    MTime t_mouse = (MTime)mli.parent.parent_panel.GetTimeFromX(p_mouse.X, mli.parent.parent_panel.ActualWidth);

                    // Moves mark the position as uncommitted; only mouse up or lost capture
                    // commits.
                    mli.parent.CommitPos = false;
                    UpdateDragPos(t_mouse, false);
                }

                e.Handled = true;
            }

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
            // The resize cursor signals duration mode, shown only while the pointer is over the
            // marker and Shift alone is held.
            Cursor = bMouseIn && (Keyboard.Modifiers == ModifierKeys.Shift) ? Cursors.SizeWE : Cursors.Arrow;
        }

        #endregion
    }

    #region Marker DataTemplate Selector

    /// <summary>
    /// This Marker DataTemplate Selector supports two different marker DataTemplates
    ///  - NormalMarkerTemplate and ChapterMarkerTemplate
    /// </summary>
    public class MarkerTypeTemplateSelector : DataTemplateSelector
    {
        public DataTemplate NormalMarkerTemplate
        { get; set; }

        public DataTemplate ChapterMarkerTemplate
        { get; set; }

        /// <summary>
        /// Raised on every template selection with the chosen template and the list's marker type.
        /// </summary>
        public event DataTemplateChangedHandler DataTemplateChangedEvent;

        /// <summary>
        /// Select the corresponding DataTemplate for the Marker based on the
        /// marker type.
        /// </summary>
        public override DataTemplate SelectTemplate
          (object item, DependencyObject container)
        {
            // Items that are not MarkersListItem get null, leaving the choice to the default
            // lookup.
            if (item is MarkersListItem)
            {
                MarkersListItem markersItem = item as MarkersListItem;
                DataTemplate dataTemplate;

                // The type is read from the item's parent list, so all markers in one list share a
                // template, and any type other than Normal gets the chapter template.
                if (markersItem.parent.MarkerType == Api.MarkerTypes.Normal)
                {
                    dataTemplate = NormalMarkerTemplate;
                }
                else
                {
                    dataTemplate = ChapterMarkerTemplate;
                }

                // Fires even when the chosen template property was never set and is null.
                if (DataTemplateChangedEvent != null)
                    DataTemplateChangedEvent(dataTemplate, markersItem.parent.MarkerType);

                return dataTemplate;
            }

            return null;
        }
    }

    #endregion

}
