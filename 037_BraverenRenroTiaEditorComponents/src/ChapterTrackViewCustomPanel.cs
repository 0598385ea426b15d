/*
 * Lays out chapter marker items along a timeline. Each child whose content is an
 * IChapterMarkerItem is placed at the x that its start time maps to within the visible time
 * window. VisibleStartTime and VisibleTimespan define that window and feed the time and x
 * conversions, and their metadata flags rerun layout when they change. The bound ChapterList only
 * signals refreshes, which re-arrange the panel's own InternalChildren.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;


using Braveren.RenroTia.Api.MovieEditor;
using System.Windows.Media.Effects;

#pragma warning disable CA1416 // UWP警告無視

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class ChapterTrackViewCustomPanel : Panel
    {
        public ChapterTrackViewCustomPanel()
        {
        }

        #region PublicProperty
        public double IntroVideoMarkerWidth
        {
            get
            {
                return (double)GetValue(IntroVideoMarkerWidthProperty);
            }
            set
            {
                SetValue(IntroVideoMarkerWidthProperty, value);
            }
        }

        /// <summary>
        /// This is a plain property, not a dependency property, so changing it does not rerun
        /// arrange. It shifts every marker left by this many pixels.
        /// </summary>
        public double ThumbOffset { get; set;}

        public double VisibleStartTime
        {
            get { return (double)GetValue(VisibleStartTimeProperty); }
            set { SetValue(VisibleStartTimeProperty, value); }
        }

        public double VisibleTimespan
        {
            get
            {
                return (double)GetValue(VisibleTimespanProperty);
            }
            set
            {
                SetValue(VisibleTimespanProperty, value);
            }
        }

        public double PlayerPos
        {
            get
            {
                return (double)GetValue(PlayerPosProperty);
            }
            set
            {
                SetValue(PlayerPosProperty, value);
            }
        }

        public bool IsScrubbing
        {
            get
            {
                return (bool)GetValue(IsScrubbingProperty);
            }
            set
            {
                SetValue(IsScrubbingProperty, value);
            }
        }
        #endregion

        #region 変換

        /// <summary>
        /// Maps a time to an x in a panel of width dWidth. With start 10, span 20 and width 400,
        /// time 15 gives (5 / 20) * 400 = 100. Times before the start give a negative x, and a
        /// non-positive span gives 0.
        /// </summary>
        internal double GetXFromTime(double time, double dWidth)
        {
            if (VisibleTimespan > 0)
            {
                return ((time - VisibleStartTime) / VisibleTimespan) * dWidth;
            }
            return 0;
        }

        /// <summary>
        /// This is the inverse of GetXFromTime. With start 10, span 20 and width 400, x 100 gives
        /// 10 + 100 * 20 / 400 = 15, which is passed through MTime and returned as its Seconds. A
        /// non-positive width gives 0.
        /// </summary>
        public double GetTimeFromX(double x, double dWidth)
        {
            if (dWidth > 0)
            {
                MTime t = new MTime(VisibleStartTime + x * VisibleTimespan / dWidth);
                return t.Seconds;
            }
            return 0;
        }

        /// <summary>
        /// Converts a duration to pixels: span 20, width 400 and time 5 give 100. A non-positive
        /// duration or span gives 0.
        /// </summary>
        internal double GetWidthFromTimelength(double time, double dWidth)
        {
            if (VisibleTimespan > 0 && time > 0)
            {
                return Math.Max(0,((time / VisibleTimespan)) * dWidth);
            }
            return 0;
        }

        /// <summary>
        /// Converts pixels back to a duration: 100 of 400 pixels with span 20 gives 5.
        /// </summary>
        internal double GetTimeLengthFromWidth(double width, double dWidth)
        {
            if (dWidth > 0)
            {
                return (width / dWidth) * VisibleTimespan;
            }
            return 0;
        }
        #endregion

#region DependencyProperty
        public static readonly DependencyProperty IntroVideoMarkerWidthProperty =
            DependencyProperty.Register("IntroVideoMarkerWidth", typeof(double), typeof(ChapterTrackViewCustomPanel),
            new FrameworkPropertyMetadata((double)0));

        /// <summary>
        /// AffectsArrange makes a scroll of the window re-place the markers without measuring them
        /// again.
        /// </summary>
        public static readonly DependencyProperty VisibleStartTimeProperty =
            DependencyProperty.Register("VisibleStartTime", typeof(double), typeof(ChapterTrackViewCustomPanel),
            new FrameworkPropertyMetadata((double)0,
                (FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.None), null));

        /// <summary>
        /// The default span is 10. AffectsMeasure also leads to a new arrange, so zooming re-places
        /// the markers.
        /// </summary>
        public static readonly DependencyProperty VisibleTimespanProperty =
            DependencyProperty.Register("VisibleTimespan", typeof(double), typeof(ChapterTrackViewCustomPanel),
            new FrameworkPropertyMetadata((double)10,
                (FrameworkPropertyMetadataOptions.AffectsMeasure), null));

        /// <summary>
        /// PlayerPos and IsScrubbing carry no layout flags, so changing them moves no marker.
        /// </summary>
        public static readonly DependencyProperty PlayerPosProperty =
            DependencyProperty.Register("PlayerPos", typeof(double), typeof(ChapterTrackViewCustomPanel),
            new FrameworkPropertyMetadata((double)0,
                (FrameworkPropertyMetadataOptions.None), null));

        public static readonly DependencyProperty IsScrubbingProperty =
            DependencyProperty.Register("IsScrubbing", typeof(bool), typeof(ChapterTrackViewCustomPanel),
            new FrameworkPropertyMetadata(false,
                (FrameworkPropertyMetadataOptions.None), null));
        #endregion

        #region Overrides

        protected override Size MeasureOverride(Size availableSize)
        {
            base.MeasureOverride(availableSize);

            // Under an unbounded parent the panel falls back to 200 by 100, so children are
            // measured with a finite size.
            if (Double.IsInfinity(availableSize.Width))
            {
                availableSize.Width = 200;
            }

            if (Double.IsInfinity(availableSize.Height))
            {
                availableSize.Height = 100;
            }

            // The reported height is the smallest desired height among marker children, capped at
            // the available height. With height 100 and markers wanting 30 and 40, it is 30. With
            // no children it is 0. Non-marker children are not measured and do not count.
            double minHeight = availableSize.Height;
            if (InternalChildren.Count == 0)
            {
                minHeight = 0;
            }
            foreach (ContentControl cc in InternalChildren)
            {
                if (cc.Content is IChapterMarkerItem)
                {
                    Size paraSize = new Size(availableSize.Width, availableSize.Height);
                    cc.Measure(paraSize);
                    minHeight = Math.Min(cc.DesiredSize.Height, minHeight);
                }
            }
            return new Size(availableSize.Width, minHeight);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            base.ArrangeOverride(finalSize);
            // Double.MaxValue marks that no position was recorded. In that case, or when the
            // position is negative, IntroVideoMarkerWidth is set to 0 below.
            double minIntroMarkerX = Double.MaxValue;
            foreach (ContentControl cc in InternalChildren)
            {
                if (cc.Content is IChapterMarkerItem)
                {
                    IChapterMarkerItem item = cc.Content as IChapterMarkerItem;
                    // Each marker keeps its measured width and takes the full panel height.
                    // Markers outside the visible window get an x outside 0 to width.
                    double x = GetXFromTime((double)item.StartTime, finalSize.Width) - ThumbOffset;
                    Rect rect = new Rect(new System.Windows.Point(x, 0),
                        new Size(cc.DesiredSize.Width, finalSize.Height));
                    cc.Arrange(rect);
                }
            }
            if (minIntroMarkerX == Double.MaxValue || minIntroMarkerX < 0)
            {
                IntroVideoMarkerWidth = 0;
            }
            else
            {
                IntroVideoMarkerWidth = minIntroMarkerX;
            }
            return new Size(finalSize.Width, finalSize.Height);
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            InvalidateVisual();
        }

        #endregion

        #region Chapter Data

        public static readonly DependencyProperty ChapterListProperty =
            DependencyProperty.Register("ChapterList", typeof(ChapterMarkerCollection), typeof(ChapterTrackViewCustomPanel),
            new FrameworkPropertyMetadata(null,
                (FrameworkPropertyMetadataOptions.None), new PropertyChangedCallback(OnChapterCollectionChanged)));

        public ChapterMarkerCollection ChapterList
        {
            get
            {
                return (ChapterMarkerCollection)GetValue(ChapterListProperty);
            }
            set
            {
                SetValue(ChapterListProperty, value);
            }
        }

        private static void OnChapterCollectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chtProp = d as ChapterTrackViewCustomPanel;
            // Unhooking the old collection stops its refreshes from re-arranging this panel after
            // the collection is replaced. A null old or new value skips that side.
            if (e.OldValue != null)
            {
                (e.OldValue as ChapterMarkerCollection).ListRefresh -= chtProp.ChapterListRefresh;
            }

            if (e.NewValue != null)
            {
                (e.NewValue as ChapterMarkerCollection).ListRefresh += chtProp.ChapterListRefresh;
            }
        }

        /// <summary>
        /// Only the arrangement is invalidated, so positions are recomputed from the start times
        /// while the measured sizes stay as they are.
        /// </summary>
        public void ChapterListRefresh(object sender, EventArgs e)
        {
            InvalidateArrange();
        }

        #endregion
    }// class
}
