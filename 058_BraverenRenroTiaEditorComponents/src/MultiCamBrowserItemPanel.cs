/*
 * Canvas that lays track thumbnails out in one horizontal row, one ControlWidth-wide slot per
 * child, each centred vertically on the panel's Height. Items can be added as elements or by
 * record id; for an id, a BrowserItemModel is built from the DataContext library model and wrapped
 * in a 70×59 thumbnail control. The panel subscribes to each thumbnail control's drag-enter event
 * and unsubscribes when it is removed. DragIndex opens a one-slot gap at the hovered position.
 * Each mutation, resize or drag event calls OnFresh to place all children again, and GetTrackInfo
 * collects their records in order.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    internal class MultiCamBrowserItemPanel : Canvas
    {
        public enum MultiCamTrackType
        {
            Video,
            Audio
        };

        public MultiCamTrackType multiCamTrackType = MultiCamTrackType.Video;

        /// <summary>
        /// Ignores any drag gap. Example: 3 children give 3 × 75 + 5 = 230.
        /// </summary>
        public double GetItemsWidth()
        {
            return ControlWidth * Children.Count + 5;
        }

        public MultiCamBrowserItemPanel()
        {
            // Resizing calls OnFresh again so children stay vertically centred on the new Height.
            SizeChanged += new SizeChangedEventHandler(MultiCamBrowserItemPanel_SizeChanged);
        }

        /// <summary>
        /// Inserting closes any drag gap. Elements that are not thumbnail controls are positioned
        /// but get no drag-enter handler.
        /// </summary>
        public void Insert(int nIndex, UIElement element)
        {
            Children.Insert(nIndex, element);
            if (element is BrowserItemMultiCamTrackThumbnailControl)
                (element as BrowserItemMultiCamTrackThumbnailControl).OnEventDragEnter += new BrowserItemMultiCamTrackThumbnailControl.EventDragEnter(OnItemDragEnter);
            DragIndex = -1;
            OnFresh();
        }

        /// <summary>
        /// DataContext must be an IMediaLibraryModel; otherwise Init receives null.
        /// </summary>
        public void Insert(int nIndex, uint item)
        {
            BrowserItemModel itemmodel = new BrowserItemModel();

            itemmodel.Init(DataContext as IMediaLibraryModel, item);
            //we only need one property: The height only at the moment.
            BrowserItemMultiCamTrackThumbnailControl tmpBi = new BrowserItemMultiCamTrackThumbnailControl();
            tmpBi.DataContext = itemmodel;

            //this is just temporary, until we get some better layout
            tmpBi.Width = 70;
            tmpBi.Height = 59;

            Insert(nIndex, tmpBi);
        }

        /// <summary>
        /// Unlike Insert, Add keeps the current DragIndex, so an open gap stays open.
        /// </summary>
        public void Add(UIElement element)
        {
            Children.Add(element);
                if (element is BrowserItemMultiCamTrackThumbnailControl)
                ((element as BrowserItemMultiCamTrackThumbnailControl)).OnEventDragEnter += new BrowserItemMultiCamTrackThumbnailControl.EventDragEnter(OnItemDragEnter);
            OnFresh();
        }

        private void MultiCamBrowserItemPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            OnFresh();
        }

        public void Add(uint item)
        {
            BrowserItemModel itemmodel = new BrowserItemModel();

            itemmodel.Init(DataContext as IMediaLibraryModel, item);
            //we only need one property: The height only at the moment.
            BrowserItemMultiCamTrackThumbnailControl tmpBi = new BrowserItemMultiCamTrackThumbnailControl();
            tmpBi.DataContext = itemmodel;

            //this is just temporary, until we get some better layout
            tmpBi.Width = 70;
            tmpBi.Height = 59;

            Add(tmpBi);
        }

        public void ResetDragIndex()
        {
            DragIndex = -1;
            OnFresh();
        }

        /// <summary>
        /// A newly created delegate unsubscribes correctly because delegates compare equal by
        /// target and method.
        /// </summary>
        public void Remove(BrowserItemMultiCamTrackThumbnailControl item)
        {
            (item).OnEventDragEnter -= new BrowserItemMultiCamTrackThumbnailControl.EventDragEnter(OnItemDragEnter);
            Children.Remove(item);
            ResetDragIndex();
        }

        /// <summary>
        /// An index past the last child is ignored. Other elements are removed without
        /// unsubscribing, since they never got a handler.
        /// </summary>
        public void RemoveAt(int nIndex)
        {
            if (nIndex > Children.Count - 1)
                return;
            BrowserItemMultiCamTrackThumbnailControl bi = Children[nIndex] as BrowserItemMultiCamTrackThumbnailControl;
            if (bi == null)
            {
                Children.RemoveAt(nIndex);
                ResetDragIndex();
                return;
            }
            (bi).OnEventDragEnter -= new BrowserItemMultiCamTrackThumbnailControl.EventDragEnter(OnItemDragEnter);
            Children.RemoveAt(nIndex);
            ResetDragIndex();
        }

        /// <summary>
        /// Runs through the list of Children and removes any BrowserItemMultiCamTrackThumbnailControl items
        /// that have the correct ID. This cleans the Child list without messing with the order of the other
        /// items.
        /// </summary>
        public void RemoveItem(uint RecordID)
        {
            bool dirty = false;
            for (int i = 0; i < Children.Count; ++i )
            {
                BrowserItemMultiCamTrackThumbnailControl bi;
                bi = Children[i] as BrowserItemMultiCamTrackThumbnailControl;
                if (bi == null)
                    continue;
                BrowserItemModel bim = bi.DataContext as BrowserItemModel;
                if (bim.RecordId == RecordID)
                {
                    Children.RemoveAt(i);
                    dirty = true;
                    // Stepping back re-checks the same index, which now holds the next child.
                    // Example: ids [5, 5, 7] and RecordID 5: A at 0 is removed, i returns to 0, B
                    // is removed, and 7 stays.
                    --i;
                }
            }
            // The layout is only recalculated if something was removed.
            if (dirty)
                ResetDragIndex();
        }

        /// <summary>
        /// With no gap, child i sits at x = i × ControlWidth. With a gap, children at or after
        /// DragIndex shift one slot right. Example: DragIndex 2 and 4 children give x = 0, 75, 225,
        /// 300, leaving 150 empty. Top is (Height − child Height) / 2, e.g. (80 − 59) / 2 = 10.5.
        /// Every child must be a FrameworkElement for the cast.
        /// </summary>
        private void OnFresh()
        {
            if (DragIndex == -1)
            {
                    for (int i = 0; i < Children.Count; ++i)
                    {
                        UIElement e = Children[i];
                        SetLeft(e, i * ControlWidth);
                        SetTop(e, (Height - (e as FrameworkElement).Height) / 2);
                    }
            }
            else
            {
                for (int i = 0; i < Children.Count; ++i)
                {
                    UIElement e = Children[i];
                    SetLeft(e, i >= DragIndex ? (i + 1) * ControlWidth : i * ControlWidth);
                    SetTop(e, (Height - (e as FrameworkElement).Height) / 2);
                }
            }
        }

        /// <summary>
        /// −1 means no drag gap is open.
        /// </summary>
        private int DragIndex
        {
            get { return dragIndex; }
            set
            {
                dragIndex = value;
            }
        }

        /// <summary>
        /// Matches by reference; returns −1 when the element is not a child.
        /// </summary>
        private int FindElementIndex(UIElement e)
        {
            for (int i = 0; i < Children.Count; ++i)
                if (Children[i] == e)
                    return i;

            return -1;
        }

        /// <summary>
        /// The first enter opens the gap at the hovered item's index, pushing that item right.
        /// Later, hovering an item before the gap moves the gap to it; otherwise the gap moves just
        /// after it. Example: gap 2, hover the item at index 3, and the gap becomes 4; then hover
        /// index 1, and the gap becomes 1.
        /// </summary>
        private void OnItemDragEnter(BrowserItemMultiCamTrackThumbnailControl item)
        {
            //do not accept if it isn't allowed
            if (AllowDrop == false)
                return;

            if (DragIndex == -1)
                DragIndex = FindElementIndex(item);
            else
            {
                if (FindElementIndex(item) < DragIndex)
                    DragIndex = FindElementIndex(item);
                else
                    DragIndex = FindElementIndex(item) + 1;
            }
            OnFresh();
        }

        public void DragIn()
        {

        }

        /// <summary>
        /// Closes the gap and packs the children again.
        /// </summary>
        public void DragOut()
        {
            DragIndex = -1;
            OnFresh();
        }

        /// <summary>
        /// Records are collected in child order, and children that are not thumbnail controls are
        /// skipped.
        /// </summary>
        public TrackInfo GetTrackInfo()
        {
            TrackInfo t = new TrackInfo();

            foreach (UIElement item in Children)
            {
                BrowserItemMultiCamTrackThumbnailControl bimctc;
                bimctc = item as BrowserItemMultiCamTrackThumbnailControl;
                if (bimctc == null)
                    continue;
                BrowserItemModel bim = bimctc.DataContext as BrowserItemModel;
                t.ClipList.Add(bim.Record);
            }
            return t;
        }

        private int dragIndex = -1;
        /// <summary>
        /// Slot width; with thumbnails 70 wide this leaves 5 units between them.
        /// </summary>
        private double ControlWidth = 75;
    }

}
