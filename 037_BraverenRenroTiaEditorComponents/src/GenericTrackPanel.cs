/*
 * Lays out and paints a track's clips along a horizontal time axis, converting times to x
 * positions from VisibleStartTime, VisibleTimespan and the panel's ActualWidth. Changes to the
 * visible range are coalesced into a single dispatcher call that refreshes the panel. An enclosing
 * ScrollViewer, when present, is watched so the panel knows when it scrolls back into view. Child
 * controls are created or reused only for clips whose view detail is fullcontrol; clips found to
 * have moved in the sequence are handled first, then the remaining visible indices. OnRender
 * paints clips directly, merging neighbouring simple clips into blocks and drawing selected clips
 * last.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;


namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Both the child update pass and the render pass take the clip range from the sequence for the
    /// visible window, then widen it by at most one clip at each end.
    /// </summary>
    public class GenericTrackPanel : GenericSequencePanel
    {
        /// <summary>
        /// Left edge of the visible window, in the same time units the track uses for clip
        /// positions; defaults to 0, and any change schedules a refresh through
        /// OnVisibleRangeChanged.
        /// </summary>
        public static readonly DependencyProperty VisibleStartTimeProperty =
            DependencyProperty.Register("VisibleStartTime", typeof(double), typeof(GenericTrackPanel),
                new PropertyMetadata(0d, OnVisibleRangeChanged));

        /// <summary>
        /// Length of the visible window, defaulting to 60. At 0 or below, the time-to-pixel methods
        /// return 0.
        /// </summary>
        public static readonly DependencyProperty VisibleTimespanProperty =
            DependencyProperty.Register("VisibleTimespan", typeof(double), typeof(GenericTrackPanel),
                new PropertyMetadata(60d, OnVisibleRangeChanged));

        public double VisibleStartTime
        {
            get { return (double)GetValue(VisibleStartTimeProperty); }
            set { SetValue(VisibleStartTimeProperty, value); }
        }

        public double VisibleTimespan
        {
            get { return (double)GetValue(VisibleTimespanProperty); }
            set { SetValue(VisibleTimespanProperty, value); }
        }

        /// <summary>
        /// Shared change callback for both range properties. It forwards to the instance method,
        /// which coalesces bursts of changes into one refresh.
        /// </summary>
        private static void OnVisibleRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as GenericTrackPanel).OnVisibleRangeChanged();
        }

        protected override void OnLoaded(object sender, RoutedEventArgs e)
        {
            base.OnLoaded(sender, e);

            // Looks up an enclosing ScrollViewer. Without one, visibility falls back to plain
            // IsVisible.
            _scrollViewer = VisualTree.FindAssignableParent<System.Windows.Controls.ScrollViewer>(this);
            if (_scrollViewer != null)
            {
                _scrollViewer.ScrollChanged += OnScrollChanged;
            }
            // Runs once on load so the flag is correct before the first scroll event arrives.
            UpdateIsVisibleInScrollViewer();
        }

        protected override void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (_scrollViewer != null)
            {
                _scrollViewer.ScrollChanged -= OnScrollChanged;
            }

            // Dropping the reference lets a later load attach to whatever ScrollViewer then
            // encloses the panel.
            _scrollViewer = null;

            base.OnUnloaded(sender, e);
        }

        private void UpdateIsVisibleInScrollViewer()
        {
            if (_scrollViewer != null)
            {
                // The panel's top edge, in the ScrollViewer's coordinates; it is negative when the
                // panel starts above the viewport.
                double positionInScrollViewer = this.TranslatePoint(new Point(0, 0), _scrollViewer).Y;
                // Both bounds are inclusive. Example: with ActualHeight 40, a top at -30 gives 30
                // <= 40 and counts as visible, while a top at -50 is hidden; a top at 500 is
                // hidden when ViewportHeight is 400.
                IsVisibleInScrollViewer = IsVisible && -positionInScrollViewer <= this.ActualHeight && positionInScrollViewer <= _scrollViewer.ViewportHeight;
            }
            else
            {
                IsVisibleInScrollViewer = IsVisible;
            }
        }

        private System.Windows.Controls.ScrollViewer _scrollViewer;

        private bool _isVisibleInScrollViewer = true;
        /// <summary>
        /// A refresh is triggered only on the transition to true, so a panel that scrolls back into
        /// view updates. Becoming hidden only stores the flag.
        /// </summary>
        public bool IsVisibleInScrollViewer
        {
            get { return _isVisibleInScrollViewer; }
            set
            {
                if (_isVisibleInScrollViewer != value)
                {
                    _isVisibleInScrollViewer = value;
                    if (_isVisibleInScrollViewer)
                    {
                        RefreshTrigger(ViewChangeStates.VST_200_PIXELS | ViewChangeStates.VST_SCROLL_TO_VIDEO);
                    }
                }
            }
        }

        private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            UpdateIsVisibleInScrollViewer();
        }

        /// <summary>
        /// Set while an OnScroll call is queued on the dispatcher, so further range changes do not
        /// queue more.
        /// </summary>
        private bool _isScrollPending;

        // ----------------------------------------------------------------
        /// <summary>
        /// Handles the scroll
        /// </summary>
        private void OnScroll(ViewChangeStates manualChangeState)
        {
            // Clearing the flag after the refresh lets the next range change queue a new call.
            Refresh(null, manualChangeState, false);
            _isScrollPending = false;
        }

        /// <summary>
        /// Mostly handles the scroll event
        /// </summary>
        private void OnVisibleRangeChanged()
        {
            // Takes the model's ScrollState, or 0 when there is no model. Only the value captured
            // by the change that queues the call reaches OnScroll; later changes within the same
            // burst are absorbed.
            var newMvc = (SequenceModel != null) ? SequenceModel.ScrollState : 0;

            if (!_isScrollPending)
            {
                // Send priority runs the refresh ahead of most other queued dispatcher work, yet
                // still after the current property change returns. Changing start and timespan
                // together therefore yields one refresh.
                Dispatcher.BeginInvoke(
                    System.Windows.Threading.DispatcherPriority.Send,
                    new Action<ViewChangeStates>(OnScroll), newMvc);
            }

            _isScrollPending = true;
        }

        // MPR22122 : We should refresh when RenderSize change as well.
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // ActualWidth feeds every time-to-pixel conversion, so a size change affects clip
            // positions and widths just as a zoom or slider change does.
            RefreshTrigger(ViewChangeStates.VST_200_PIXELS | ViewChangeStates.VST_SLIDER_CHANGE | ViewChangeStates.VST_ZOOM_CHANGE);
        }
        
        // ----------------------------------------------------------------
        /// <summary>
        /// Map a time value to the appropriate X coordinate.
        /// </summary>
        /// <param name="time">time to map to X</param>
        /// <returns>image x coordinate</returns>
        protected double GetXFromTime(double time)
        {
            // Times outside the visible window give x below 0 or above ActualWidth. Example: start
            // 10, span 60, width 600 maps time 25 to (15/60)*600 = 150.
            if (this.VisibleTimespan > 0)
            {
                return ((time - this.VisibleStartTime) / this.VisibleTimespan) * this.ActualWidth;
            }
            return 0;
        }

        /// <summary>
        /// Inverse of GetXFromTime. With the same numbers, x 150 gives 10 + 150*60/600 = 25. A zero
        /// width returns 0 rather than dividing by zero.
        /// </summary>
        public double GetTimeFromX(double x)
        {
            if (this.ActualWidth > 0)
            {
                return this.VisibleStartTime + ((x * this.VisibleTimespan) / this.ActualWidth);
            }
            return 0;
        }

        // ----------------------------------------------------------------
        /// <summary>
        /// Map a time length (value) to the appropriate timeline width.
        /// </summary>
        /// <param name="time">time length to map to X</param>
        /// <returns>image width</returns>
        protected virtual double GetWidthFromTimelength(double time)
        {
            // Same scale as GetXFromTime without the start offset. Example: span 60, width 600
            // makes a 6-unit length 60 pixels wide.
            if (this.VisibleTimespan > 0)
            {
                return (time / this.VisibleTimespan) * this.ActualWidth;
            }
            return 0;
        }
        // ----------------------------------------------------------------
        /// <summary>
        /// Overridden this function because some of the child implementations use a
        /// more restrictive calculation. 
        /// </summary>
        /// <param name="time">The time to convert into width. This units are dependent
        /// on the child implementation</param>
        /// <returns>The number of pixels the specified time would be</returns>
        protected virtual double GetViewDetailWidth(double time)
        {
            // The default uses the plain width. Subclasses may return another width, which then
            // decides the view detail in updateInternalChildByIndex.
            return this.GetWidthFromTimelength(time);
        }

        protected override void OnSetContainerProperties(FrameworkElement element, IReuseRequest request)
        {
            base.OnSetContainerProperties(element, request);

            // The pattern also requires a positive width, which keeps the division on the next
            // lines safe.
            if (element is IBasicClipScrollInfo scrollInfoElement && this.ActualWidth > 0)
            {
                double clipWidth = GetWidthFromTimelength((double)Track.GetDuration(request.ClipIndex));
                // This works back from pixels to time. Example: duration 6, span 60, width 600
                // gives clipWidth 60, then 60*60/600 = 6, the clip's own duration without its
                // overlaps. When VisibleTimespan is 0 or less, clipWidth is 0 and so is the
                // result.
                scrollInfoElement.VisibleTimespan = this.VisibleTimespan * clipWidth / this.ActualWidth;
            }
            if (element is IBasicControlInfo basic)
            {
                // Every IBasicControlInfo child receives the panel's current window, whether or
                // not it also implements IBasicClipScrollInfo.
                basic.ParentVisibleStartTime = VisibleStartTime;
                basic.ParentVisibleTimespan = VisibleTimespan;
            }
        }

        /// <summary>
        /// Attaches the track structure and model to a render info object; OnRemoveRenderInfo
        /// detaches both again.
        /// </summary>
        protected override void OnCreateRenderInfo(IBasicClipRenderInfo renderInfo)
        {
            renderInfo.TrackStructure = this.TrackStructure;
            renderInfo.SequenceModel = SequenceModel;
        }
        
        protected override void OnRemoveRenderInfo(IBasicClipRenderInfo renderInfo)
        {
            renderInfo.TrackStructure = null;
            renderInfo.SequenceModel = null;
        }
        
        private bool _bSpeedUp = false;

        private IStatistics iStat;

        private void SpeedUp()
        {
            if (!ResDebug.Is_wPrintf_User_Level_Active(302, 6)) // WAVEFORM LOG
            {
                return;
            }
            
            if (ResDebug.Is_wPrintf_User_Level_Active(302, 31)) // Disable WAVEFORM Redraw Speedup
            {
                return;
            }

            bool bEnableWaveform = false;
            if (this.ManualViewChangeState == ViewChangeStates.VST_SLIDER_CHANGE)
            {
                if (iStat == null)
                {
                    iStat = PublicInterface.Get<IStatistics>();
                }

                if (iStat == null)
                {
                    return;
                }

                double dist;
                Int32 mps;
                iStat.GetMouseStatistics(out dist, out mps);

                if ((dist > 2) || (mps > 70))
                {
                    if (!_bSpeedUp)
                    {
                        _bSpeedUp = true;
                        DebugLog.Traceln(DebugModules.WAVEFORM, 2, "DISABLE WAVEFORM/PICON dist {0}, mps {1}", dist, mps);

                        ResDebug.Set_wPrintf_Level(302, 0, true); // WAVEFORM
                        ResDebug.Set_wPrintf_Level(302, 1, true); // WAVEFORM SCROLL
                        ResDebug.Set_wPrintf_Level(302, 2, true); // CLIPCHUNK
                    }
                }
                else
                {
                    bEnableWaveform = true;
                }
            }

            if (bEnableWaveform || (this.ManualViewChangeState != ViewChangeStates.VST_SLIDER_CHANGE))
            {
                if (_bSpeedUp)
                {
                    _bSpeedUp = false;
                    DebugLog.Traceln(DebugModules.WAVEFORM, 2, "ENABLE WAVEFORM/PICON");

                    ResDebug.Set_wPrintf_Level(302, 0, false); // WAVEFORM
                    ResDebug.Set_wPrintf_Level(302, 1, false); // WAVEFORM SCROLL
                    ResDebug.Set_wPrintf_Level(302, 2, false); // CLIPCHUNK
                }
            }
        }

        /// <summary>
        /// The element must implement IBasicControlInfo, because the result of the cast is
        /// dereferenced without a null check. Its clip's z-order on the track becomes its
        /// Panel.ZIndex.
        /// </summary>
        protected override void OnSetZOrder(UIElement element)
        {
            if (this.Track != null)
            {
                IBasicControlInfo basic = element as IBasicControlInfo;
                Panel.SetZIndex(element, this.Track.GetZOrder(basic.ClipIndex));
            }
        }

        /// <summary>
        /// Both checks run only for a non-empty range, and each side widens by at most one clip.
        /// The end grows when it is below the clip count and the last in-range clip's recIn +
        /// duration - recFadeOut is positive. The start shrinks when it is above 0 and the first
        /// in-range clip's recFadeIn - recIn is positive.
        /// </summary>
        private void ExtendRangeToTransitions(ITrack track, ref uint startClipIndex, ref uint endClipIndex)
        {
            if (endClipIndex - startClipIndex > 0)
            {
                // Check for incoming transition (for the last clip in the range)
                if (endClipIndex < track.GetClipCount())
                {
                    Double transitionScale = track.GetRecIn(endClipIndex - 1)
                        + track.GetDuration(endClipIndex - 1)
                        - track.GetRecFadeOut(endClipIndex - 1);

                    if (transitionScale > 0)
                    {
                        endClipIndex++;
                    }
                }

                // Check for outgoing transition (for the first clip in the range)
                if (startClipIndex > 0)
                {
                    Double transitionScale = track.GetRecFadeIn(startClipIndex) - track.GetRecIn(startClipIndex);

                    if (transitionScale > 0)
                    {
                        startClipIndex--;
                    }
                }
            }
        }

        /// <summary>
        /// The width used for the view detail includes both overlaps. Only clips whose detail
        /// resolves to fullcontrol get a container; the request carries the current index and the
        /// index the clip had before.
        /// </summary>
        private void updateInternalChildByIndex(ITrack track, IBasicClipRenderInfo renderInfo, uint clipIndex, uint oldClipIndex)
        {
            Double overlapIn = track.GetOverlapIn(clipIndex);
            Double overlapOut = track.GetOverlapOut(clipIndex);
            Double duration = track.GetDuration(clipIndex);
            Double clipDuration = duration + overlapIn + overlapOut;
            if (GetViewDetail(renderInfo, GetViewDetailWidth(clipDuration), clipIndex, track)
                    == ViewDetail.fullcontrol)
            {
                CreateOrReuseInternalChild(new ReuseRequest(clipIndex, oldClipIndex));
            }
        }
        /// <summary>
        /// Used when the clip has not moved, so the old and new indices are the same.
        /// </summary>
        private void updateInternalChildByIndex(ITrack track, IBasicClipRenderInfo renderInfo, uint clipIndex)
        {
            updateInternalChildByIndex(track, renderInfo, clipIndex, clipIndex);
        }

        /// <summary>
        /// Each pair's Key is a clip's earlier index and its Value is the current one, as the
        /// update call below shows. Pairs are sorted by Key.
        /// </summary>
        private void tryUpdateBestMatchingChildren(uint startClipIndex, uint endClipIndex, out IEnumerable<uint> updatedIndices)
        {
            var allMatchingIndices = RefreshDetection.GetTrackClipIndexChanges(Sequence, _changeInfos, TrackStructure.TrackIndex).OrderBy(x => x.Key);

            List<KeyValuePair<uint, uint>> bestRecentMatches = new List<KeyValuePair<uint, uint>>(allMatchingIndices.Count());

            List<uint> updatedIndicesList = new List<uint>();
            uint previousClipIndex = uint.MaxValue;
            foreach (var changeIndexPair in allMatchingIndices)
            {
                // Keeps the first pair per Key whose new index lies within [start, end).
                // previousClipIndex advances only on acceptance, so a Key whose first pair falls
                // out of range can still match with a later pair. Example: with range [2, 6),
                // pairs (2,3), (2,4), (5,1) keep only (2,3).
                if (changeIndexPair.Key != previousClipIndex && changeIndexPair.Value >= startClipIndex && changeIndexPair.Value < endClipIndex)
                {
                    bestRecentMatches.Add(changeIndexPair);
                    updatedIndicesList.Add(changeIndexPair.Value);
                    previousClipIndex = changeIndexPair.Key;
                }
            }

            IBasicClipRenderInfo renderInfo = GetRenderInfo();
            ITrack track = Track;
            foreach (var updatedIndexPair in bestRecentMatches)
            {
                updateInternalChildByIndex(track, renderInfo, updatedIndexPair.Value, updatedIndexPair.Key);
            }

            // The caller uses these new indices to skip clips it would otherwise update a second
            // time.
            updatedIndices = updatedIndicesList;
        }

        protected override bool OnUpdateInternalChildrenCore()
        {
            using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "GenericTrackPanel.OnUpdateInternalChildren"))
            {
                ITrack track = Track;
                // Nothing is updated unless there is a valid track with clips and a panel of
                // non-zero size; the method returns true in every case.
                if (track != null && track.Valid && track.GetClipCount() > 0 && ActualWidth > 0 && ActualHeight > 0)
                {
                    double start = this.VisibleStartTime;
                    double end = this.VisibleStartTime + this.VisibleTimespan;

                    // Doing this just once because the order of the values are not being used.
                    if (end < start)
                    {
                        double temp = start;
                        start = end;
                        end = temp;
                    }

                    // Gives the half-open clip range [startClipIndex, endClipIndex) overlapping
                    // the window.
                    Sequence.GetRange(this.TrackStructure.TrackIndex, start, end, out uint startClipIndex, out uint endClipIndex);

                    ExtendRangeToTransitions(track, ref startClipIndex, ref endClipIndex);

                    IEnumerable<uint> updatedIndices = new List<uint>();
                    if (endClipIndex > startClipIndex)
                    {
                        // Moved clips are handled first so their containers are requested with
                        // their earlier index.
                        tryUpdateBestMatchingChildren(startClipIndex, endClipIndex, out updatedIndices);
                    }

                    IBasicClipRenderInfo renderInfo = GetRenderInfo();

                    // skip the already updated indices
                    for (uint i = startClipIndex; i < endClipIndex; ++i)
                    {
                        // Contains is a linear search of the matched list for each index in the
                        // range.
                        if (updatedIndices.Contains(i))
                        {
                            continue;
                        }
                        updateInternalChildByIndex(track, renderInfo, i);
                    }
                }
            }
            return true;
        }

        protected override void OnSetInternalContainerSize(FrameworkElement element, IReuseRequest request)
        {
            // The size covers both overlaps, matching the width used in
            // OnGetInternalChildPositionRect. The track must be non-null here.
            element.Width = GetWidthFromTimelength((double)(Track.GetDuration(request.ClipIndex) + Track.GetOverlapIn(request.ClipIndex) + Track.GetOverlapOut(request.ClipIndex)));
            element.Height = this.ActualHeight;
        }

        protected override Rect OnGetInternalChildPositionRect(FrameworkElement element, IBasicControlInfo info)
        {
            ITrack track = Track;
            // Out-of-range or invalid cases yield an empty rect at the origin rather than
            // throwing.
            if (track == null || !track.Valid || info.ClipIndex >= track.GetClipCount())
            {
                return new Rect(0, 0, 0, 0);
            }

            Double overlapIn = track.GetOverlapIn(info.ClipIndex);
            Double overlapOut = track.GetOverlapOut(info.ClipIndex);
            Double recIn = track.GetRecIn(info.ClipIndex);
            Double duration = track.GetDuration(info.ClipIndex);

            Double width = GetWidthFromTimelength(duration + overlapIn + overlapOut); // actual selected part
            // The rect starts at the incoming overlap. Example: recIn 12, overlapIn 1, duration 6,
            // overlapOut 1, start 10, span 60, width 600 give x = 10 and width 80.
            double x = GetXFromTime(recIn - overlapIn);

            // Any width below one millionth of a pixel, negative values included, is clamped to 0.
            if (width < 0.000001) // Workaround for weird case that width is slightly less than 0 for cross-dissolve : A709597
                width = 0;

            return new Rect(new Point(x, 0), new Size(width, ActualHeight));
        }

        private ViewDetail GetViewDetail(IBasicClipRenderInfo renderInfo, double clipWidth, uint clipIndex, ITrack track)
        {
            // An override other than none replaces the width-based detail.
            ViewDetail viewDetail = renderInfo.GetViewDetail(clipWidth);
            ViewDetail overrideViewDetail = renderInfo.GetViewDetailOverride(clipWidth, clipIndex, track);
            if (overrideViewDetail != ViewDetail.none)
            {
                viewDetail = overrideViewDetail;
            }

            return viewDetail;
        }

		/// <summary>
		/// Gathers a run of neighbouring simple-detail clips with the same selection state and
		/// object type into one rectangle, painted with a single RenderBlock call.
		/// </summary>
		private class BlockRenderDescription : IRenderDescription
		{
			/// <summary>
			/// Pixel tolerance: a clip may begin less than this far to the right of the block's
			/// right edge and still join the block.
			/// </summary>
			private const double BLOCK_GAP = 3;

			private IBasicClipRenderInfo _renderInfo;
			private Rect _blockRect;
			private bool _isEmpty;
			private ObjectType _objectType;
			private bool _isSelected;

			public BlockRenderDescription(IBasicClipRenderInfo renderInfo)
			{
				_renderInfo = renderInfo;
				_isEmpty = true;
				_blockRect = new Rect();
			}

			/// <summary>
			/// Only clips with simple detail at their rendered width can join a block. An empty
			/// block accepts any such clip; otherwise the clip must be near enough and must match
			/// the block's selection state and object type.
			/// </summary>
			private bool MatchesBlock(ITrack track, uint clipIndex, Rect renderRect)
			{
				ViewDetail viewDetail = _renderInfo.GetViewDetail(renderRect.Width);

				if (viewDetail != ViewDetail.simple)
				{
					return false;
				}

				if (_isEmpty)
				{
					return true;
				}

				// Only continue the block if the clip is within BLOCK_GAP from it.
				// Also continue the block when the next clip overlaps this one.
				if (renderRect.Left - _blockRect.Right >= BLOCK_GAP || renderRect.Right < _blockRect.Right)
					return false;

				return _isSelected == track.IsSelected(clipIndex)
					&& track.GetClip(clipIndex).ObjectType == _objectType;
			}

			public bool TryBlockClip(ITrack track, uint clipIndex, Rect clipRenderRect)
			{
				if (!MatchesBlock(track, clipIndex, clipRenderRect))
				{
					return false;
				}

				if (_isEmpty)
				{
					// The first accepted clip fixes the block's rectangle, selection state and
					// object type; later clips only enlarge the rectangle through Union.
					_blockRect = clipRenderRect;
					_isSelected = track.IsSelected(clipIndex);
					_objectType = track.GetClip(clipIndex).ObjectType;
					_isEmpty = false;
				}
				else
				{
					_blockRect.Union(clipRenderRect);
				}

				return true;
			}

			public void Render(DrawingContext dc)
			{
				// A block that never accepted a clip draws nothing, so flushing an empty block is
				// harmless.
				if (_isEmpty)
				{
					return;
				}

				_renderInfo.RenderBlock(dc, _blockRect, _objectType,_isSelected);
			}
		}

		/// <summary>
		/// Holds one clip that could not join a block, so it can be drawn now or later.
		/// </summary>
		private class ClipRenderDescription : IRenderDescription
		{
			IBasicClipRenderInfo _renderInfo;
			Rect _renderRect;
			ITrack _track;
			uint _clipIndex;

			public ClipRenderDescription(IBasicClipRenderInfo renderInfo, ITrack track, uint clipIndex, Rect clipRenderRect)
			{
				_renderInfo = renderInfo;
				_track = track;
				_clipIndex = clipIndex;
				_renderRect = clipRenderRect;
			}

			public void Render(DrawingContext dc)
			{
				// The detail is recomputed from the stored width at draw time. Values other than
				// simple and full draw nothing here.
				ViewDetail viewDetail = _renderInfo.GetViewDetail(_renderRect.Width);
				switch (viewDetail)
				{
					case ViewDetail.simple:
						_renderInfo.RenderSimple(dc, _renderRect, _track, _clipIndex, _track.IsSelected(_clipIndex));
						break;
					case ViewDetail.full:
						_renderInfo.RenderFull(dc, _renderRect, _clipIndex);
						break;
				}
			}
		}

		/// <summary>
		/// Lets blocks and single clips share the deferred drawing list.
		/// </summary>
		private interface IRenderDescription
		{
			void Render(DrawingContext dc);
		}

		private void OnRenderPaintClips(DrawingContext dc, uint startClipIndex, uint endClipIndex)
        {
            // An empty range returns early.
            if (endClipIndex - startClipIndex <= 0)
            {
                return;
            }

            using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "GenericTrackPanel.OnRenderPaintClips"))
            {
                ITrack track = Track;
                IBasicClipRenderInfo renderInfo = GetRenderInfo();
                double trackHeight = this.ActualHeight;

                var pendingNonBlockingClips = new LinkedList<IRenderDescription>();
				var blockRenderDescription = new BlockRenderDescription(renderInfo);

                for (uint clipIndex = startClipIndex; clipIndex < endClipIndex; clipIndex++)
                {
                    // Clips the track returns as null are skipped and leave any open block
                    // unchanged.
                    if (track.GetClip(clipIndex) == null)
                    {
                        continue;
                    }

                    // Get the clip's controlling parameters from the sequence
                    Double overlapIn = track.GetOverlapIn(clipIndex);
                    Double overlapOut = track.GetOverlapOut(clipIndex);

                    Double recIn = track.GetRecIn(clipIndex);

                    Double duration = track.GetDuration(clipIndex);

                    Double clipDuration = duration + overlapIn + overlapOut;

                    // This timeline clip scrolls in at start of the workspace
                    // Adjust the displayed clip width accordingly.
                    if (recIn - overlapIn < this.VisibleStartTime)
                    {
                        // Trims the part hidden to the left of the window. Example: start 10, span
                        // 60, width 600, recIn 8, no overlaps, duration 6: clipDuration becomes 4,
                        // so the width is 40. Left starts at -20 and is clamped to 0 below, so the
                        // rect ends at x 40, where time 14 lies.
                        clipDuration -= this.VisibleStartTime - (recIn - overlapIn);
                    }

                    // Get dimensions of the draw space for this clip
                    double clipWidth = GetWidthFromTimelength(clipDuration);
                    double clipLeft = GetXFromTime(recIn - overlapIn);

                    // Any left edge below one millionth, negative ones included, is clamped to 0;
                    // together with the trim above, a clip entering from the left is drawn from
                    // the panel edge.
                    if (clipLeft < 0.000001)
                    {
                        clipLeft = 0;
                    }

                    if (clipWidth < 0.000001) // Workaround for weird case that width is slightly less than 0 for cross-dissolve : A709597
                    {
                        clipWidth = 0;
                    }

                    var clipRenderRect = new Rect(clipLeft, 0, clipWidth, trackHeight);

					// A clip that breaks the current run flushes that block first, so blocks and
					// clips are painted in track order.
					if (!blockRenderDescription.TryBlockClip(track, clipIndex, clipRenderRect))
					{
						blockRenderDescription.Render(dc);

						//Start new block.
						blockRenderDescription = new BlockRenderDescription(renderInfo);
						// A fresh empty block still rejects the clip when its detail is not
						// simple; the empty block then waits for the next simple clip to start it.
						if (!blockRenderDescription.TryBlockClip(track, clipIndex, clipRenderRect))
						{
							// Create clip for rendering.
							var render = new ClipRenderDescription(renderInfo, track, clipIndex, clipRenderRect);

							// Render this clip.
							if (track.IsSelected(clipIndex))
							{
								pendingNonBlockingClips.AddLast(render); // These must be drawn last, otherwise shadow may block other clips.
							}
							else
							{
								// Draw non-selected clips now.
								render.Render(dc);
							}
						}
					}
                }

				// Flushes the last open block before the deferred selected clips are drawn.
				blockRenderDescription.Render(dc);

				//pendingNonBlockingClips contains selected clips and should be painted last.
				foreach(var render in pendingNonBlockingClips)
				{
					render.Render(dc);
				}
			}
        }

        /// <summary>
        /// Whether the panel's sequence model follows simulated (dragged, not yet committed) changes.
        /// </summary>
        public bool IsListenToSimulation
        {
            get { return SequenceModel != null && SequenceModel.IsListenToSimulation; }
        }

        /// <summary>
        /// Hook for panels that want to draw something when the track has no clips or no track
        /// structure; by default it draws nothing.
        /// </summary>
        protected virtual void OnRenderNoClips(DrawingContext dc)
        {
        }

        protected override void OnRender(DrawingContext dc)
        {
            using (new GBMess(DebugUser.Perf.Misc.OpenEditor, string.Format("GenericTrackPanel.OnRender - {0}, {1}", this.IsListenToSimulation, this.TrackStructure?.TrackIndex)))
            {
                base.OnRender(dc);

                // Clip painting happens only when the RenderBlocking flag is set in RenderLogic;
                // panels narrower or shorter than 2 pixels draw nothing more than the base.
                if ((this.RenderLogic & GenericPanelRenderLogic.RenderBlocking) > 0)
                {
                    // A panel below 2 pixels in either dimension, or lacking a valid track, draws
                    // nothing beyond the base render.
                    if (this.ActualWidth < 2 || this.ActualHeight < 2 || Track == null || !Track.Valid)
                    {
                        return;
                    }

                    if ((this.TrackStructure == null) || (Track.GetClipCount() == 0))
                    {
                        OnRenderNoClips(dc);
                        return;
                    }

                    // Determine the clip range in the visible time span of the track panel
                    uint startClipIndex;
                    uint endClipIndex;
                    Sequence.GetRange(this.TrackStructure.TrackIndex, this.VisibleStartTime, this.VisibleStartTime + this.VisibleTimespan,
                        out startClipIndex, out endClipIndex);

                    // Widened the same way as in OnUpdateInternalChildrenCore, so clips at the
                    // window edges are painted when the transition checks call for it.
                    ExtendRangeToTransitions(Track, ref startClipIndex, ref endClipIndex);

                    OnRenderPaintClips(dc, startClipIndex, endClipIndex);
                }
            }
        }
    }
}
