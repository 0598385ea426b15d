using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Braveren.TaltaNia;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The storyline's strip: every story item (clip or gap) gets one cell of ClipSize, side by
    /// side in storyline order, with the drag feedback's fake insertions as extra space before
    /// their index. Only the cells in the scroll owner's viewport get clip controls. The visible
    /// range is handed to the storyline model, and a new visible centre set by the model scrolls
    /// the strip to it.
    /// </summary>
    internal class GenericStorylinePanel : GenericSequencePanel, IStorylinePanel
    {
        /// <summary>
        /// Width of a cell against its height (the panel's height).
        /// </summary>
        private const double CLIP_ASPECT_RATIO = 16.0 / 9.0;

        private ScrollViewer _scrollOwner;
        private IEnumerable<FakeInsertionInfo> _fakeInsertions;
        private IStorylineModelInternal _storylineModel;
        private bool _isUpdatingVisibleRange;

        public GenericStorylinePanel()
        {
            RequestScrollToOffset = Double.NaN;
        }

        /// <summary>
        /// Raised when the visible range changes (scrolling or a new layout).
        /// </summary>
        public event Action VisibleRangeChanged;

        /// <summary>
        /// The horizontal offset a model request is scrolling to; NaN while no request is pending.
        /// </summary>
        public double RequestScrollToOffset { get; set; }

        public ScrollViewer ScrollOwner
        {
            get { return _scrollOwner; }
            set
            {
                if (_scrollOwner != null)
                    _scrollOwner.ScrollChanged -= OnScrollChanged;
                _scrollOwner = value;
                if (_scrollOwner != null)
                    _scrollOwner.ScrollChanged += OnScrollChanged;
            }
        }

        public IEnumerable<FakeInsertionInfo> FakeInsertions
        {
            get { return _fakeInsertions; }
            set { _fakeInsertions = value; }
        }

        public Size ClipSize
        {
            get { return new Size(ActualHeight * CLIP_ASPECT_RATIO, ActualHeight); }
        }

        private IStorylineModelInternal StorylineModel
        {
            get { return _storylineModel; }
        }

        private uint ClipsCount
        {
            get { return StorylineModel != null ? StorylineModel.ClipsCount : 0; }
        }

        #region Translation

        /// <summary>
        /// The extra space the fake insertions put before the cell of storylineIndex (all of them
        /// for uint.MaxValue).
        /// </summary>
        private double GetFakeInsertionOffset(uint storylineIndex)
        {
            double offset = 0;
            if (_fakeInsertions != null)
            {
                foreach (FakeInsertionInfo info in _fakeInsertions)
                {
                    if (info.StorylineIndex <= storylineIndex)
                        offset += info.Size;
                }
            }
            return offset;
        }

        public Rect GetRectByIndex(uint storylineIndex)
        {
            Size clipSize = ClipSize;
            return new Rect(new Point(storylineIndex * clipSize.Width + GetFakeInsertionOffset(storylineIndex), 0), clipSize);
        }

        /// <summary>
        /// The storyline index of the cell under p (panel coordinates), or UInt32.MaxValue when p
        /// is over no cell.
        /// </summary>
        public uint TranslatePoint(Point p)
        {
            uint count = ClipsCount;
            double width = ClipSize.Width;
            if (count == 0 || width <= 0)
                return UInt32.MaxValue;

            for (uint i = 0; i < count; i++)
            {
                double left = i * width + GetFakeInsertionOffset(i);
                if (p.X < left)
                    return UInt32.MaxValue;
                if (p.X < left + width)
                    return i;
            }
            return UInt32.MaxValue;
        }

        /// <summary>
        /// The X (panel coordinates) of a time: the cell of the story item holding it, split in
        /// proportion to the time's place within that item.
        /// </summary>
        public double TranslateTime(MTime time)
        {
            if (ClipsCount == 0)
                return 0;

            uint index = StorylineModel.GetClosestStorylineIndex(time);
            if (index >= ClipsCount)
                index = ClipsCount - 1;

            Rect rect = GetRectByIndex(index);
            double duration = (double)StorylineModel.GetDuration(index);
            double part = duration > 0 ? ((double)time - (double)StorylineModel.GetStart(index)) / duration : 0;
            return rect.Left + Math.Max(0, Math.Min(1, part)) * rect.Width;
        }

        public double TranslateTime(MTime time, UIElement relativeTo)
        {
            Point p = new Point(TranslateTime(time), 0);
            return relativeTo == null ? p.X : TranslatePoint(p, relativeTo).X;
        }

        public UIElement GetChildFromIndex(uint storylineIndex)
        {
            foreach (UIElement element in InternalChildren)
            {
                IStorylineClipModel clip = element as IStorylineClipModel;
                IBasicControlInfo info = element as IBasicControlInfo;
                if (clip != null && info != null && info.IsUsed && clip.StorylineClipIndex == storylineIndex)
                    return element;
            }
            return null;
        }

        public void InvalidateLayout()
        {
            InvalidateMeasure();
            InvalidateArrange();
            Refresh();
        }

        #endregion

        #region Model

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == SequenceModelProperty)
            {
                if (_storylineModel != null)
                {
                    _storylineModel.PropertyChanged -= OnStorylineModelPropertyChanged;
                    _storylineModel.RefreshItems -= OnStorylineModelRefreshItems;
                }
                _storylineModel = e.NewValue as IStorylineModelInternal;
                if (_storylineModel != null)
                {
                    _storylineModel.PropertyChanged += OnStorylineModelPropertyChanged;
                    _storylineModel.RefreshItems += OnStorylineModelRefreshItems;
                }
                InvalidateMeasure();
            }
        }

        private void OnStorylineModelRefreshItems(IList<uint> indices)
        {
            InvalidateMeasure();
            Refresh();
        }

        private void OnStorylineModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ClipsCount":
                    InvalidateMeasure();
                    break;
                case "VisibleCenterIndex":
                    if (!_isUpdatingVisibleRange)
                        ScrollToCenter(StorylineModel.VisibleCenterIndex);
                    break;
            }
        }

        /// <summary>
        /// Scrolls so the cell of storylineIndex is in the middle of the viewport. The request
        /// stays pending (RequestScrollToOffset) until the scroll owner reports the scroll.
        /// </summary>
        private void ScrollToCenter(uint storylineIndex)
        {
            if (_scrollOwner == null || storylineIndex >= ClipsCount)
                return;

            Rect rect = GetRectByIndex(storylineIndex);
            double offset = Math.Max(0, Math.Min(rect.Left + rect.Width / 2 - _scrollOwner.ViewportWidth / 2, _scrollOwner.ScrollableWidth));
            if (Math.Abs(offset - _scrollOwner.HorizontalOffset) < 0.5)
            {
                RequestScrollToOffset = Double.NaN;
                return;
            }
            RequestScrollToOffset = offset;
            _scrollOwner.ScrollToHorizontalOffset(offset);
        }

        #endregion

        #region Visible range

        private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            RequestScrollToOffset = Double.NaN;
            UpdateVisibleRange();
            Refresh(null, ViewChangeStates.Unknown, false);
        }

        /// <summary>
        /// Hands the storyline indices and times shown in the viewport to the model.
        /// </summary>
        private void UpdateVisibleRange()
        {
            uint count = ClipsCount;
            if (count == 0)
                return;

            uint start = 0;
            uint end = count - 1;
            if (_scrollOwner != null && ClipSize.Width > 0)
            {
                uint first = TranslatePoint(new Point(_scrollOwner.HorizontalOffset, 0));
                uint last = TranslatePoint(new Point(_scrollOwner.HorizontalOffset + _scrollOwner.ViewportWidth - 1, 0));
                if (first != UInt32.MaxValue)
                    start = first;
                if (last != UInt32.MaxValue)
                    end = last;
            }

            _isUpdatingVisibleRange = true;
            try
            {
                StorylineModel.VisibleStartIndex = start;
                StorylineModel.VisibleEndIndex = end;
                StorylineModel.VisibleCenterIndex = start + (end - start) / 2;
                StorylineModel.VisibleStartTime = StorylineModel.GetStart(start);
                StorylineModel.VisibleEndTime = StorylineModel.GetStart(end) + StorylineModel.GetDuration(end);
            }
            finally
            {
                _isUpdatingVisibleRange = false;
            }

            if (VisibleRangeChanged != null)
                VisibleRangeChanged();
        }

        #endregion

        #region Children and layout

        protected override bool OnUpdateInternalChildrenCore()
        {
            uint count = ClipsCount;
            if (count == 0 || ActualHeight <= 0)
                return true;

            for (uint i = StorylineModel.VisibleStartIndex; i <= StorylineModel.VisibleEndIndex && i < count; i++)
            {
                uint clipIndex = StorylineModel.StorylineIndexToClipIndex(i);
                CreateOrReuseInternalChild(new StorylineReuseRequest(clipIndex, clipIndex, i, StorylineModel.IsGap(i)));
            }
            return true;
        }

        protected override void OnSetContainerProperties(FrameworkElement element, IReuseRequest request)
        {
            base.OnSetContainerProperties(element, request);

            IStorylineClipModel clip = element as IStorylineClipModel;
            IStorylineReuseRequest storylineRequest = request as IStorylineReuseRequest;
            if (clip != null && storylineRequest != null)
            {
                clip.StorylineModel = StorylineModel;
                clip.StorylineClipIndex = storylineRequest.StorylineClipIndex;
            }
        }

        protected override void OnSetInternalContainerSize(FrameworkElement element, IReuseRequest request)
        {
            Size clipSize = ClipSize;
            element.Width = clipSize.Width;
            element.Height = clipSize.Height;
        }

        protected override Rect OnGetInternalChildPositionRect(FrameworkElement element, IBasicControlInfo info)
        {
            IStorylineClipModel clip = element as IStorylineClipModel;
            return clip != null ? GetRectByIndex(clip.StorylineClipIndex) : new Rect();
        }

        /// <summary>
        /// The strip is as wide as all its cells and fake insertions, and as high as it may be.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            double height = Double.IsInfinity(availableSize.Height) ? 100 : availableSize.Height;
            Size clipSize = new Size(height * CLIP_ASPECT_RATIO, height);
            foreach (UIElement element in InternalChildren)
            {
                if (element.Visibility == Visibility.Visible)
                    element.Measure(clipSize);
            }
            return new Size(ClipsCount * clipSize.Width + GetFakeInsertionOffset(UInt32.MaxValue), height);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // In its scroll owner the owner's ScrollChanged, which follows every size change, does both.
            if (_scrollOwner == null)
            {
                UpdateVisibleRange();
                Refresh(null, ViewChangeStates.Unknown, false);
            }
        }

        #endregion
    }
}
