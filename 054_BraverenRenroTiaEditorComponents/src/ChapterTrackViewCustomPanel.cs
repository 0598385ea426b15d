/*
 * Lays out chapter item containers along a horizontal time axis. Each item is placed at the X that
 * matches its start time within the visible window, and all items share the panel's height. During
 * arrange, the position of the leftmost first-frame chapter is also published as
 * IntroVideoMarkerWidth. The panel listens to the bound ChapterListCollection, re-arranging when
 * it signals a refresh and restacking items when it signals a z-order change. Helper methods
 * convert between times, durations and pixel positions using the current window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    public class ChapterTrackViewCustomPanel : Panel
    {
        public static readonly DependencyProperty IntroVideoMarkerWidthProperty = DependencyProperty.Register("IntroVideoMarkerWidth", typeof(double), typeof(ChapterTrackViewCustomPanel), new FrameworkPropertyMetadata(0.0));

        /// <summary>
        /// A new visible start only shifts items, so it triggers a re-arrange.
        /// </summary>
        public static readonly DependencyProperty VisibleStartTimeProperty = DependencyProperty.Register("VisibleStartTime", typeof(double), typeof(ChapterTrackViewCustomPanel),
                                                                                                         new FrameworkPropertyMetadata((double)0.0, FrameworkPropertyMetadataOptions.AffectsArrange, null));
        /// <summary>
        /// A new span changes the scale. It is marked as affecting measure, which is then followed
        /// by arrange.
        /// </summary>
        public static readonly DependencyProperty VisibleTimespanProperty = DependencyProperty.Register("VisibleTimespan", typeof(double), typeof(ChapterTrackViewCustomPanel),
                                                                                                         new FrameworkPropertyMetadata((double)10.0, FrameworkPropertyMetadataOptions.AffectsMeasure, null));
        public static readonly DependencyProperty PlayerPosProperty = DependencyProperty.Register("PlayerPos", typeof(double), typeof(ChapterTrackViewCustomPanel),
                                                                                                  new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.None, null));
        public static readonly DependencyProperty IsScrubbingProperty = DependencyProperty.Register("IsScrubbing", typeof(bool), typeof(ChapterTrackViewCustomPanel),
                                                                                             new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, null));

        public static readonly DependencyProperty ChapterListProperty = DependencyProperty.Register("ChapterList", typeof(ChapterListCollection), typeof(ChapterTrackViewCustomPanel), 
            new FrameworkPropertyMetadata((null), FrameworkPropertyMetadataOptions.None, OnChapterCollectionChanged));

#region Constructors

		public ChapterTrackViewCustomPanel()
		{
		}

#endregion Constructors

#region public

        #region Properties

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
        /// Subtracted from every item's X. It is a plain property, so changing it does not re-lay
        /// out the panel by itself.
        /// </summary>
        public double ThumbOffset { get; set; }

        /// <summary>
        /// This is the start timestamp from which the tracks are holding some image and audio.
        /// </summary>
        public double VisibleStartTime
        {
            get
            {
                return (double)GetValue(VisibleStartTimeProperty);
            }
            set
            {
                SetValue(VisibleStartTimeProperty, value);
            }
        }

        /// <summary>
        /// the time span between visible start time and visible end time
        /// </summary>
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


        internal double GetXFromTime(double time, double dWidth)
        {
            if (VisibleTimespan > 0)
            {
                // For example, with start 5, span 10 and width 200, time 7.5 maps to (2.5 / 10) *
                // 200 = 50. Times before the start give negative X.
                return ((time - VisibleStartTime)/VisibleTimespan) * dWidth;
            }
            return 0;
        }

        public double GetTimeFromX(double x, double dWidth)
        {
            if (dWidth > 0)
            {
                // This is the inverse of GetXFromTime: with the same window, X=50 gives back 7.5
                // s.
                Braveren.TaltaNia.MTime time = new Braveren.TaltaNia.MTime(VisibleStartTime + x * VisibleTimespan / dWidth);
                return time.Seconds;
            }
            return 0;
        }

        internal double GetWidthFromTimelength(double time, double dWidth)
        {
            if (VisibleTimespan > 0 && time > 0)
            {
                // Zero or negative lengths give 0. For example, 2 s with span 10 and width 200 is
                // 40 px.
                return Math.Max(0, ((time)/VisibleTimespan) * dWidth);
            }
            return 0;
        }

        internal double GetTimeLengthFromWidth(double width, double dWidth)
        {
            if (dWidth > 0)
            {
                // This is the inverse of GetWidthFromTimelength: 40 px gives back 2 s.
                return width/dWidth*VisibleTimespan;
            }
            return 0;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            base.MeasureOverride(availableSize);

            // An unbounded size falls back to 200 by 100, so the panel always reports a finite
            // size.
            if (Double.IsInfinity(availableSize.Width))
                availableSize.Width = 200;
            if (Double.IsInfinity(availableSize.Height))
                availableSize.Height = 100;
            double maxHeight = availableSize.Height;
            if (InternalChildren.Count == 0)
                maxHeight = 0;

            // Every child must be a ContentControl, or the loop's cast throws. The panel's height
            // shrinks to the smallest desired height among chapter items. For example, with 100
            // available and items wanting 40 and 60, the height is 40.
            foreach (ContentControl item in InternalChildren)
            {
                if (item.Content is IChapterListItem)
                {
                    var size = new Size(availableSize.Width, availableSize.Height);
                    item.Measure(size);
                    maxHeight = Math.Min(item.DesiredSize.Height, maxHeight);
                }
            }

            return new Size(availableSize.Width, maxHeight);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            base.ArrangeOverride(finalSize);
            double smallestChaperTimePosition = Double.MaxValue;
            foreach (ContentControl item in InternalChildren)
            {
                if (item.Content is IChapterListItem)
                {
                    IChapterListItem chapterListItem = (item.Content as IChapterListItem);
                    // Each chapter item is placed at its start-time X minus ThumbOffset, gets its
                    // desired width and fills the full height. Children whose content is not a
                    // chapter item are not arranged.
                    double x = GetXFromTime((double)chapterListItem.StartTime, finalSize.Width) - ThumbOffset;
                    if (chapterListItem.ItemType == ChapterListItemType.FirstFrameChapterPoint)
                    {
                        smallestChaperTimePosition = Math.Min(x, smallestChaperTimePosition);
                    }

                    Rect r = new Rect(new Point(x, 0), new Size(item.DesiredSize.Width, finalSize.Height));
                    item.Arrange(r);
                }
            }

            // The width is 0 when there is no first-frame chapter or when it lies left of the
            // view. For example, with a first-frame chapter at 2 s, start 0, span 10, width 200
            // and ThumbOffset 5, x is 35 and the width becomes 35.
            if ((smallestChaperTimePosition == Double.MaxValue) || (smallestChaperTimePosition < 0))
                IntroVideoMarkerWidth = 0;
            else
                IntroVideoMarkerWidth = smallestChaperTimePosition;

            return new Size(finalSize.Width, finalSize.Height);
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            InvalidateVisual();
        }

        public ChapterListCollection ChapterList
        {
            get
            {
                return (ChapterListCollection)GetValue(ChapterListProperty);
            }
            set
            {
                SetValue(ChapterListProperty, value);
            }   
        }

        private static void OnChapterCollectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pnl = d as ChapterTrackViewCustomPanel;
            // The handlers are removed from the old collection so it stops calling this panel
            // after a new one is bound.
            if (e.OldValue != null)
            {
                (e.OldValue as ChapterListCollection).ListUpdateZOrder -= pnl.ChapterListUpdateZOrder;
                (e.OldValue as ChapterListCollection).ListRefresh -= pnl.ChapterListRefresh;
            }
            if (e.NewValue != null)
            {
                (e.NewValue as ChapterListCollection).ListUpdateZOrder += pnl.ChapterListUpdateZOrder;
                (e.NewValue as ChapterListCollection).ListRefresh += pnl.ChapterListRefresh;
            }
        }

        public void ChapterListRefresh()
        {
            // Only arrange runs again, so items move to their updated start times without being
            // re-measured.
            InvalidateArrange();
        }

        public void ChapterListUpdateZOrder()
        {
            if (VisualChildrenCount > 0 )
            {
                // The first visual child switches between z-index 0 and 1. If that child is also a
                // chapter item, the loop below overrides the value.
                UIElement child = GetVisualChild(0) as UIElement;
                if (child != null)
                    Panel.SetZIndex(child, (Panel.GetZIndex(child) == 0 ? 1 : 0));
            }

            foreach (ContentControl item in InternalChildren)
            {
                if (item.Content is IChapterListItem)
                {
                    // Chapters in the selected scene sequence are raised to 255, so they draw
                    // above all others, and every other chapter goes back to 0.
                    if ((item.Content as IChapterListItem).IsInSelectedSceneSequence)
                    {
                        Panel.SetZIndex(item, 255);
                    }
                    else
                    {
                        Panel.SetZIndex(item,0);
                    }
                }
            }
        }
#endregion
    }

}
