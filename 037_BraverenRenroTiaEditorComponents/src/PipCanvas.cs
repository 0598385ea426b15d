/*
 * Hosts picture-in-picture overlay items (PipItem) on a WPF canvas, fits a centred, pixel-aligned
 * content rectangle inside the parent, and routes mouse input to those items. Changes to the
 * parent size, FitZoom or OriginalContentSize all go through OnSizeChanged, which recomputes the
 * rectangle and then refreshes every PipItem child. ResetPipItem keeps the PipItem children in
 * step with a PipInfo list, ordered by track index and then clip index. A left-button press that
 * an item handles captures the mouse until the release, and double-clicks are forwarded to the
 * nearest ancestor TimelineEditorPreviewControl.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Braveren.RenroTia.Api;
using Braveren.AppFramework.WPF;
using System.Windows.Input;
using Braveren.TaltaNia;
using System.Collections.Generic;
using System.Linq;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
     public class PipCanvas : Canvas 
    {

        public PipCanvas()
        {
            // Any FitZoom of zero or below tells CalcContentRect to choose the best-fit zoom
            // itself, so -1 starts the canvas in auto-fit mode.
            FitZoom = -1;
            Loaded += new RoutedEventHandler(OnLoaded);
            SizeChanged += new SizeChangedEventHandler(OnSizeChanged);
            MouseMove += new MouseEventHandler(OnMouseMove);
            MouseLeftButtonDown += new MouseButtonEventHandler(OnMouseLeftButtonDown);
            MouseLeftButtonUp += new MouseButtonEventHandler(OnMouseLeftButtonUp);
        }

        #region DependencyProperty
        /// <summary>
        /// The metadata gives no default, so the default is 0, which also means auto-fit; every
        /// change recomputes the layout.
        /// </summary>
        public static readonly DependencyProperty FitZoomProperty = DependencyProperty.Register("FitZoom", typeof(double), typeof(PipCanvas),
            new UIPropertyMetadata(OnFitZoomChanged));

        public double FitZoom
        {
            get { return (double)GetValue(FitZoomProperty); }
            set { SetValue(FitZoomProperty, value); }
        }

        private static void OnFitZoomChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PipCanvas canvas = d as PipCanvas ;
            if (canvas == null)
                return;

            // OnSizeChanged ignores its arguments, so passing nulls simply reruns the
            // recompute-and-refresh step.
            canvas.OnSizeChanged(null, null );
        }

        /// <summary>
        /// The default Size(0,0) keeps CalcContentRect from doing anything until a positive width
        /// is set.
        /// </summary>
        public static readonly DependencyProperty OriginalContentSizeProperty = DependencyProperty.Register("OriginalContentSize", typeof(Size), typeof(PipCanvas),
            new UIPropertyMetadata(OnOriginalContentSizeChanged));

        public Size OriginalContentSize
        {
            get { return (Size)GetValue(OriginalContentSizeProperty); }
            set { SetValue(OriginalContentSizeProperty, value); }
        }

        private static void OnOriginalContentSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PipCanvas canvas = d  as PipCanvas;
            if (canvas == null)
                return;

            canvas.OnSizeChanged(null, null);
        }
        #endregion

        /// <summary>
        /// Only CalcContentRect writes this value; it stays an empty 0,0,0,0 rect until a parent
        /// and a positive original width exist.
        /// </summary>
        public Rect ContentRect
        {
            get
            {
                return _contentRect;
            }
        }

        public void Clear()
        {
            Children.Clear();
        }

        /// <summary>
        /// Two passes are made: the first drops or updates existing items, and the second adds any
        /// missing ones in sorted position. Items are matched by the pair (TrackIndex, ClipIndex).
        /// </summary>
        public void ResetPipItem(IList<PipInfo> list, Braveren.TaltaNia.ISequence sequence)
        {
            //delete the invalid items
            for (int i = 0; i < Children.Count; ++i )
            {
                // Children that are not PipItem are left in place by this pass.
                if (Children[i] is PipItem)
                {
                    PipItem item = Children[i] as PipItem;
                    bool bRes = false;
                    foreach(PipInfo pip in list)
                    {
                        if (pip.TrackIndex == item.TrackIndex && pip.ClipIndex == item.ClipIndex)
                        {
                            item.IsInSplitScreenProject = pip.IsInSplitScreenProject;
                            item.Position = pip.Position;
                            item.EditMode = pip.Mode;
                            bRes = true; 
                            break;
                        }
                    }
                    // The item has no matching PipInfo, so it is removed; i is decremented so the
                    // child that shifts into slot i is not skipped.
                    if (!bRes)
                    {
                        Children.RemoveAt(i);
                        i--;
                    }
                }
            }

            //add the items
            int nCount = list.Count();
            //注意倒序算法
            for (int i = nCount - 1; i >= 0; i--)
            {
                PipInfo pip = list[i];
                uint nTrackIndex = pip.TrackIndex;
                uint nClipIndex = pip.ClipIndex;
                bool bRes = false;
                foreach (UIElement item in Children)
                {
                    // An item that already exists is refreshed in place rather than recreated.
                    if (item is PipItem && (item as PipItem).Equal(nTrackIndex, nClipIndex))
                    {
                        bRes = true;
                        (item as PipItem).Refresh();
                        break;
                    }
                }
                if (!bRes)
                {
                    PipItem pipItem = new PipItem(nTrackIndex, nClipIndex, sequence,pip.Position , pip.Mode );
                    pipItem.IsInSplitScreenProject = pip.IsInSplitScreenProject;
                    int j = 0;
                    // The scan stops at the first child whose (track, clip) key is not less than
                    // the new one, which keeps children ascending. Example: with children (0,1),
                    // (1,0), (1,3), a new (1,2) stops at j=2 and is inserted before (1,3).
                    for (; j < Children.Count; j++)
                    {//find the right position
                        if ((Children[j] as PipItem).TrackIndex < pipItem.TrackIndex ||
                            ((Children[j] as PipItem).TrackIndex == pipItem.TrackIndex && (Children[j] as PipItem).ClipIndex < pipItem.ClipIndex))
                            continue;
                        break;
                    }
                    Children.Insert(j, pipItem);
                }

            }
        }

        public void OnLoaded(object sender, RoutedEventArgs e)
        {
            CalcContentRect();
        }


        /// <summary>
        /// Three passes run in priority order: items first get the move to handle themselves, then
        /// a hovered button sets that item's cursor, then a hovered item area shows the hand
        /// cursor, and otherwise the arrow is shown.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            foreach (UIElement item in Children)
            {
                if (item is PipItem)
                {
                    (item as PipItem).DealMouseMove(e);
                    if (e.Handled)
                        return;
                }
            }

            //test mouse
            foreach (UIElement item in Children)
            {
                if (item is PipItem)
                {
                    PipItem.ButtonType buttontype = PipItem.ButtonType.None ;
                    if ((item as PipItem).TestOverButton(e, out buttontype))
                    {
                        // The current cursor is released through CursorHelper.DeleteCursor before
                        // a new one is taken from GetCursor, unless it is the shared
                        // TitlePlayerRotateCursor resource.
                        if (Cursor != ((Application.Current.FindResource("TitlePlayerRotateCursor")) as CursorHelper).Cursor)//delete the old cursor
                            CursorHelper.DeleteCursor(Cursor);
                        Cursor = (item as PipItem).GetCursor(buttontype); 
                        return;
                    }
                }
            }
            //test cursor
            foreach (UIElement item in Children)
            {
                if (item is PipItem && (item as PipItem).TestOverArea(e))
                {
                    Cursor = Cursors.Hand;
                    return;
                }
            }
            //hit someting or space
            Cursor = Cursors.Arrow;
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            CalcContentRect();

            //relayout all the frames
            foreach (UIElement child in Children)
            {
                if (child as PipItem != null)
                {
                    (child as PipItem).Refresh();
                }
            }
        }

        /// <summary>
        /// Example: a parent of 800x600 and an original size of 1920x1080 give X zoom 0.4167 and Y
        /// zoom 0.5556. Auto-fit takes the minimum, 0.4167, for an 800x450 rect at X=0, Y=75. A
        /// FitZoom of 0.5 instead gives 960x540 at X=-80, Y=30. An early return keeps the previous
        /// rect.
        /// </summary>
        private void CalcContentRect()
        {
            FrameworkElement pParentContainer = Parent as FrameworkElement;
            if (pParentContainer == null || OriginalContentSize.Width <= 0) //not initialized
                return;

            Size parentSize = new Size(pParentContainer.ActualWidth, pParentContainer.ActualHeight);
            if (parentSize.IsEmpty)
                return;

            double fitXZoom = 0;
            double fitYZoom = 0;

            if (OriginalContentSize.Width > 0)
                fitXZoom = parentSize.Width / OriginalContentSize.Width;

            // When the height is zero, fitYZoom stays 0, so auto-fit yields a zero-sized rect.
            if (OriginalContentSize.Height > 0)
                fitYZoom = parentSize.Height / OriginalContentSize.Height;

            double fitZoom = 0;
            if (FitZoom <= 0)
                fitZoom = Math.Min(fitXZoom, fitYZoom);
            else
                fitZoom = FitZoom;

            Size contentSize = new Size(OriginalContentSize.Width * fitZoom,
               OriginalContentSize.Height* fitZoom);


            Rect contentRect = new Rect(contentSize);
            contentRect.X = ( parentSize.Width - contentRect.Width) / 2;
            contentRect.Y = (parentSize.Height - contentRect.Height) / 2;

            //ensure pixelblend
            contentRect.X = (int)contentRect.X;
            // The casts to int truncate toward zero, so each edge lands on a whole
            // device-independent unit.
            contentRect.Y = (int)contentRect.Y;
            contentRect.Width = (int)contentRect.Width;
            contentRect.Height = (int)contentRect.Height;

            _contentRect = contentRect;
        }

        /// <summary>
        /// Items are offered the press once with true and, if none handles it, once more with
        /// false. The first item that handles it makes the canvas record the drag and capture the
        /// mouse, so later moves and the release still arrive here when the pointer leaves the
        /// canvas.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            bKeyDown = true; 
            foreach (UIElement item in Children)
            {
                if (item is PipItem)
                {
                      (item as PipItem).DealLeftButtonMouseDown(e, true );
                }

                if (e.Handled)
                {
                    bDealing = true;
                    CaptureMouse();
                    return;
                }
            }
            foreach (UIElement item in Children)
            {
                if (item is PipItem)
                {
                    (item as PipItem).DealLeftButtonMouseDown(e, false);
                }

                if (e.Handled)
                {
                    bDealing = true;
                    CaptureMouse();
                    return;
                }
            }
        }

        /// <summary>
        /// Capture is released and the arrow restored on every release. A release without a press
        /// seen here is marked handled and is not passed to the items.
        /// </summary>
        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ReleaseMouseCapture();
            Cursor = Cursors.Arrow;
            if (!bKeyDown)
            {
                e.Handled = true; 
                return ;
            }

            bKeyDown = false; 
            foreach (UIElement item in Children)
            {
                if (item is PipItem)
                {
                    (item as PipItem).DealLeftButtonMouseUp(e);
                }

                if (e.Handled)
                {
                    return;
                }
            }

            // No item handled the release, but one had handled the press, so the event is consumed
            // here and the drag flag is cleared.
            if (bDealing)
            {
                bDealing = false;
                e.Handled = true; 
            }
        }

        /// <summary>
        /// The logical Parent chain is walked upward until a TimelineEditorPreviewControl is found;
        /// null is returned if the root is reached first.
        /// </summary>
        private TimelineEditorPreviewControl FindControl()
        {
            for (FrameworkElement el = this.Parent as FrameworkElement; el != null;
            el = el.Parent as FrameworkElement)
            {
                if (el is TimelineEditorPreviewControl)
                    return el as TimelineEditorPreviewControl;
            }
            return null;
        }

        /// <summary>
        /// The double-click is forwarded to the ancestor preview control with a null sender, and
        /// nothing happens when there is no such ancestor.
        /// </summary>
        public void NotifyDoubleClick(MouseButtonEventArgs e)
        {
            TimelineEditorPreviewControl pControl = FindControl();
            if (pControl == null)
                return;

            pControl.UserControl_MouseDoubleClick(null, e);
        }

        /// <summary>
        /// Set when an item handled the left-button press, and cleared on a release that no item
        /// handled.
        /// </summary>
        private bool bDealing;
        /// <summary>
        /// Set on any left-button press on the canvas, and cleared on the next release.
        /// </summary>
        private bool bKeyDown;

        private Rect _contentRect;
    }
}
