/*
 * Shows one control per clip for the chosen mask slot, but only for clips that fall inside the
 * visible time window. VisibleStartTime and VisibleTimespan define the time-to-pixel mapping used
 * for both sizes and positions, and a change to either of them or to ClipMaskIndex triggers a
 * refresh. On each update the panel finds the visible clip range and widens it to neighbouring
 * clips. It then reuses the controls of clips that only changed index and creates or reuses
 * controls for the rest. Clips with no mask at ClipMaskIndex, and clips whose view detail is not
 * full control, get no control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Markup;
using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class GenericClipMaskPanel : GenericSequencePanel
    {
        #region Dependency Properties

        public static readonly DependencyProperty VisibleStartTimeProperty = DependencyProperty.Register(
            "VisibleStartTime", typeof(double), typeof(GenericClipMaskPanel), new PropertyMetadata(0.0, OnVisibleRangeChanged));

        public double VisibleStartTime
        {
            get => (double)GetValue(VisibleStartTimeProperty);
            set => SetValue(VisibleStartTimeProperty, value);
        }

        public static readonly DependencyProperty VisibleTimespanProperty = DependencyProperty.Register(
            "VisibleTimespan", typeof(double), typeof(GenericClipMaskPanel), new PropertyMetadata(60.0, OnVisibleRangeChanged));

        public double VisibleTimespan
        {
            get => (double)GetValue(VisibleTimespanProperty);
            set => SetValue(VisibleTimespanProperty, value);
        }

        public static readonly DependencyProperty ClipMaskIndexProperty = DependencyProperty.Register(
            "ClipMaskIndex", typeof(int), typeof(GenericClipMaskPanel), new PropertyMetadata(0, OnVisibleRangeChanged));

        public int ClipMaskIndex
        {
            get => (int)GetValue(ClipMaskIndexProperty);
            set => SetValue(ClipMaskIndexProperty, value);
        }

        /// <summary>
        /// One change callback serves all three dependency properties, and each routes to the
        /// instance refresh.
        /// </summary>
        private static void OnVisibleRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as GenericClipMaskPanel).OnVisibleRangeChanged();
        }

        #endregion

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            // Pixel widths and positions depend on ActualWidth, so a size change must recompute
            // them as a zoom and scroll change.
            RefreshTrigger(ViewChangeStates.ZoomX | ViewChangeStates.Scroll);
        }

        protected override void OnSetContainerProperties(FrameworkElement element, IReuseRequest request)
        {
            base.OnSetContainerProperties(element, request);

            if (element is IBasicClipScrollInfo scrollInfo && this.ActualWidth > 0)
            {
                double totalWidth = GetWidthFromTimelength(Track.GetDuration(request.ClipIndex));
                // Substituting GetWidthFromTimelength makes this
                // VisibleTimespan*(duration/VisibleTimespan*ActualWidth)/ActualWidth. That is the
                // clip's duration when VisibleTimespan is positive and 0 otherwise: 30 seconds in
                // a 60-second view on 600 pixels gives a width of 300 and then 30 again.
                scrollInfo.VisibleTimespan = this.VisibleTimespan * totalWidth / this.ActualWidth;
            }

            if (element is IBasicControlInfo controlInfo)
            {
                controlInfo.ParentVisibleStartTime = this.VisibleStartTime;
                controlInfo.ParentVisibleTimespan = this.VisibleTimespan;
            }
        }

        protected override void OnCreateRenderInfo(IBasicClipRenderInfo renderInfo)
        {
            // The render info receives the panel's track structure and sequence model when it is
            // created, and both are cleared when it is removed.
            renderInfo.TrackStructure = this.TrackStructure;
            renderInfo.SequenceModel = this.SequenceModel;
        }

        protected override void OnRemoveRenderInfo(IBasicClipRenderInfo renderInfo)
        {
            renderInfo.TrackStructure = null;
            renderInfo.SequenceModel = null;
        }

        protected override bool OnUpdateInternalChildrenCore()
        {
            var track = this.Track;
            // Nothing is created or updated when the track is missing or invalid, has no clips, or
            // the panel has no size yet. true is returned in every case.
            if (track != null && track.Valid && track.GetClipCount() > 0 && this.ActualWidth > 0 && this.ActualHeight > 0)
            {
                // The start index is inclusive and the end index exclusive, which is how the loops
                // below use them.
                Sequence.GetRange(TrackStructure.TrackIndex, this.VisibleStartTime, this.VisibleStartTime + this.VisibleTimespan
                    , out var startClipIndex, out var endClipIndex);
                ExtendRangeToTransitions(track, ref startClipIndex, ref endClipIndex);

                // This starts empty so that Contains below works when the reuse pass is skipped
                // for an empty range.
                IEnumerable<uint> updatedIndices = new List<uint>();
                if (endClipIndex > startClipIndex)
                    tryUpdateBestMatchingChildren(startClipIndex, endClipIndex, out updatedIndices);

                var renderInfo = this.GetRenderInfo();

                // Add or Update
                for (var i = startClipIndex; i < endClipIndex; i++)
                {
                    // Clips already handled by the reuse pass are skipped. Any other clip gets a
                    // child only when its mask effect collection has an entry at ClipMaskIndex, so
                    // a clip with two masks is left out when ClipMaskIndex is 2.
                    if (!updatedIndices.Contains(i))
                    {
                        var effectSourceCollection = track.GetClipMaskEffects(i);
                        if(effectSourceCollection != null && effectSourceCollection.Count > ClipMaskIndex)
                            this.updateInternalChildByIndex(track, renderInfo, i);
                    }    
                }
            }

            return true;
        }

        protected override void OnSetInternalContainerSize(FrameworkElement element, IReuseRequest request)
        {
            // The width covers the overlap before and after the clip as well as its duration,
            // matching the rectangle from OnGetInternalChildPositionRect.
            element.Width = GetWidthFromTimelength(Track.GetDuration(request.ClipIndex)
                                                   + Track.GetOverlapIn(request.ClipIndex)
                                                   + Track.GetOverlapOut(request.ClipIndex));
            element.Height = this.ActualHeight;
        }

        protected override Rect OnGetInternalChildPositionRect(FrameworkElement element, IBasicControlInfo info)
        {
            var track = Track;
            // An empty rectangle is returned for a missing or invalid track or for an index past
            // the last clip.
            if (track == null || !track.Valid || info.ClipIndex >= track.GetClipCount())
                return new Rect(0, 0, 0, 0);

            double overlapIn = track.GetOverlapIn(info.ClipIndex);
            double overlapOut = track.GetOverlapOut(info.ClipIndex);
            double startOffset = track.GetRecIn(info.ClipIndex);
            double duration = track.GetDuration(info.ClipIndex);
            var extendedDuration = duration + overlapIn + overlapOut;
            var childWidth = GetWidthFromTimelength(extendedDuration);
            // The child starts overlapIn before the clip's record-in time: recIn 20, overlapIn 2,
            // visible start 10, span 60 and width 600 give X = (18-10)/60*600 = 80.
            var childPositionX = GetXFromTime(startOffset - overlapIn);

            // Near-zero widths left by floating-point rounding become exactly zero.
            if (childWidth < 0.000001)
                childWidth = 0;

            return new Rect(new Point(childPositionX, 0), new Size(childWidth, this.ActualHeight));
        }

        protected virtual double GetWidthFromTimelength(double time)
        {
            // A non-positive span yields 0 instead of dividing by zero. Otherwise time scales
            // linearly, so 30 seconds in a 60-second span on 600 pixels gives 300.
            if (VisibleTimespan > 0)
                return time / VisibleTimespan * this.ActualWidth;

            return 0;
        }

        protected double GetXFromTime(double time)
        {
            // Uses the same scale as widths, shifted by VisibleStartTime so the start of the
            // window maps to X 0. Times before the window give a negative X.
            if (VisibleTimespan > 0)
                return (time - VisibleStartTime) / VisibleTimespan * this.ActualWidth;

            return 0;
        }

        private void OnVisibleRangeChanged()
        {
            this.Refresh();
        }

        private void ExtendRangeToTransitions(ITrack track, ref uint startClipIndex, ref uint endClipIndex)
        {
            // Nothing changes when the two indices are equal.
            if (endClipIndex - startClipIndex > 0)
            {
                // The checks against the clip count and against index 0 keep the unsigned indices
                // inside the track and stop startClipIndex from wrapping below zero.
                if (endClipIndex < track.GetClipCount())
                {
                    // The end moves out by one clip when the last included clip's record-in plus
                    // duration minus its record fade-out is positive.
                    double inSegWid = track.GetRecIn(endClipIndex - 1)
                                   + track.GetDuration(endClipIndex - 1)
                                   - track.GetRecFadeOut(endClipIndex - 1);

                    if (inSegWid > 0)
                        endClipIndex++;
                }

                if (startClipIndex > 0)
                {
                    // The start moves back by one clip when the first clip's record fade-in
                    // exceeds its record-in.
                    double outSegWid = track.GetRecFadeIn(startClipIndex) - track.GetRecIn(startClipIndex);

                    if (outSegWid > 0)
                        startClipIndex--;
                }
            }
        }

        /// <summary>
        /// Finds updated clips which are known to be the same at the new clip indices based on change infos
        /// and updates the InternalChildren for those clips
        /// </summary>
        /// <param name="startClipIndex">the first index after the change</param>
        /// <param name="endClipIndex">the end index (exclusively) after the change</param>
        /// <param name="updatedIndices">the new indices that got an update</param>
        private void tryUpdateBestMatchingChildren(uint startClipIndex, uint endClipIndex,
            out IEnumerable<uint> updatedIndices)
        {
            // Index changes are pairs of old index (Key) and new index (Value). Sorting by old
            // index puts pairs that share an old index next to each other.
            IEnumerable<KeyValuePair<uint, uint>> sortedKeyValuePairs = RefreshDetection
                .GetTrackClipIndexChanges(Sequence, _changeInfos, TrackStructure.TrackIndex)
                .OrderBy(x => x.Key);

            var matchingPairs = new List<KeyValuePair<uint, uint>>(sortedKeyValuePairs.Count());
            var updatedClipIndices = new List<uint>();

            // take only one candidate pair if multiple old indices are matched to the same new index
            // as it should be changed anyway
            uint prevOldIndex = uint.MaxValue;
            // Only the first in-range pair for each old index is kept. prevOldIndex starts at
            // uint.MaxValue so that the key check does not drop the first pair.
            foreach (var pair in sortedKeyValuePairs)
                if (pair.Key != prevOldIndex && pair.Value >= startClipIndex && pair.Value < endClipIndex)
                {
                    matchingPairs.Add(pair);
                    // The new index counts as handled even if the mask check below creates no
                    // child for it, so the main loop does not try that clip again.
                    updatedClipIndices.Add(pair.Value);
                    prevOldIndex = pair.Key;
                }

            var info = this.GetRenderInfo();
            var track = this.Track;

            foreach (var pair in matchingPairs)
            {
                var effectSourceCollection = track.GetClipMaskEffects(pair.Value);
                // Each kept pair reuses the old index's control for the clip now at the new index,
                // under the same mask-count check as the main loop.
                if (effectSourceCollection != null && effectSourceCollection.Count > ClipMaskIndex)
                    this.updateInternalChildByIndex(
                    track, info, pair.Value, pair.Key);
            }

            updatedIndices = updatedClipIndices;
        }

        /// <summary>
        /// Update the clip control addressed by its index
        /// </summary>
        /// <param name="track">track of the clips</param>
        /// <param name="renderInfo">internal child info data</param>
        /// <param name="clipIndex">clip to be updated or created</param>
        private void updateInternalChildByIndex(ITrack track, IBasicClipRenderInfo renderInfo, uint clipIndex)
        {
            // When no index change is known, the old and new index are the same.
            updateInternalChildByIndex(track, renderInfo, clipIndex, clipIndex);
        }

        private void updateInternalChildByIndex(ITrack track, IBasicClipRenderInfo renderInfo, uint clipIndex,
            uint oldClipIndex)
        {
            double overlapIn = track.GetOverlapIn(clipIndex);
            double overlapOut = track.GetOverlapOut(clipIndex);
            double duration = track.GetDuration(clipIndex);
            var extendedDuration = duration + overlapIn + overlapOut;

            // A child is created or reused only at full-control detail; at any other detail level
            // this call gives the clip no control.
            if (GetViewDetail(renderInfo, GetViewDetailWidth(extendedDuration), clipIndex, track) == ViewDetail.fullcontrol)
            {
                CreateOrReuseInternalChild(new ReuseRequest(clipIndex, oldClipIndex));
            }
                
        }

        /// <summary>
        /// Gets the zoom level dependent width of a clip
        /// </summary>
        /// <param name="time">time from start to end of the clip</param>
        protected virtual double GetViewDetailWidth(double time)
        {
            // The default detail width is the on-screen width, and derived panels can override it.
            return GetWidthFromTimelength(time);
        }

        private ViewDetail GetViewDetail(IBasicClipRenderInfo renderInfo, double l, uint clipIndex, ITrack track)
        {
            // The render info's override replaces the width-based detail unless the override is
            // ViewDetail.none.
            var detail = renderInfo.GetViewDetail(l);
            var detailOverride = renderInfo.GetViewDetailOverride(l, clipIndex, track);

            if (detailOverride != ViewDetail.none)
                detail = detailOverride;

            return detail;
        }

    }
}
