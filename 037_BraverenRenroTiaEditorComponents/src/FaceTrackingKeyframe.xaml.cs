/*
 * Shows face-tracking data as a row of fixed, display-only timeline items, and lets the user ask
 * to delete part of it. The data context is an ExtendedParameterValueProperty. On load, and
 * whenever the context or its "Value" changes, RefreshItems reads the first binary value. A value
 * of exactly 16 bytes is taken as a Guid whose bytes come from IStaticSourceHelper; any other
 * length is decoded directly. Decoded entries are sorted by time and merged into runs of adjacent
 * frames by GetPathItems, and each run becomes a TimelineItem that hosts a
 * FaceTrackingKeyframePathControl. Opening the context menu asks those child controls for a delete
 * area, and the Delete item raises the bubbling FaceTrackingPathDelete event.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia.Commands.Sequence;

using Braveren.AppFramework;
using Braveren.TaltaNia.AssetDb;
using System.ComponentModel;
using System;

using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Interaction logic for FaceTrackingKeyframe.xaml
    /// </summary>
    public partial class FaceTrackingKeyframe : UserControl
    {
        /// <summary>
        /// Holds the last Guid resolved through the static source, so a repeated Value notification
        /// carrying the same Guid does not rebuild the items.
        /// </summary>
        private System.Guid _guid = System.Guid.Empty;
        public FaceTrackingKeyframe()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The subscription is tied to the load lifetime: it is added here and removed in
        /// UserControl_Unloaded, so an unloaded control gets no change notifications.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ExtendedParameterValueProperty property = DataContext as ExtendedParameterValueProperty;
            if (property != null)
            {
                property.PropertyChanged += OnDataContextPropertyChanged;
            }

            RefreshItems();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            ExtendedParameterValueProperty property = DataContext as ExtendedParameterValueProperty;
            if (property != null)
            {
                property.PropertyChanged -= OnDataContextPropertyChanged;
            }
        }

        /// <summary>
        /// Always unhooks from the old context, but hooks the new one only while loaded, because
        /// the Loaded handler hooks the current context later and would otherwise subscribe twice.
        /// </summary>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ExtendedParameterValueProperty oldProperty = e.OldValue as ExtendedParameterValueProperty;
            if (oldProperty != null)
            {
                oldProperty.PropertyChanged -= OnDataContextPropertyChanged;
            }

            ExtendedParameterValueProperty property = e.NewValue as ExtendedParameterValueProperty;
            if (property != null && IsLoaded)
            {
                property.PropertyChanged += OnDataContextPropertyChanged;
            }

            if (IsLoaded)
            {
                RefreshItems();
            }
        }

        public void OnDataContextPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of "Value" rebuilds the items; other property changes are ignored.
            if (e.PropertyName == "Value")
            {
                RefreshItems();
            }
        }

        private void RefreshItems()
        {
            ExtendedParameterValueProperty property = DataContext as ExtendedParameterValueProperty;
            if (property == null)
            {
                return;
            }

            if (property.ValuePropertyList == null || property.ValuePropertyList.Count == 0)
            {
                return;
            }

            ValuePropertyBinary binaryProperty = property.ValuePropertyList[0] as ValuePropertyBinary;
            if (binaryProperty == null)
            {
                return;
            }

            byte[] packedData = binaryProperty.Value;

            if (packedData == null)
            {
                return;
            }

            // Any length other than 16 is treated as raw face data. Only exactly 16 bytes is read
            // as a Guid reference.
            if (packedData.Length != 16)
            {
                RefreshItems(packedData);
                return;
            }

            // Guid
            Guid guid = new Guid(packedData);
            if (guid.Equals(_guid))
            {
                // Already loaded
                return;
            }

            _guid = guid;

            /// When tracking failed, the property value return static data structure.
            IStaticSourceHelper helper = PublicInterface.Get<IStaticSourceHelper>();
            byte[] arr = helper.GetStaticSource(_guid);
            RefreshItems(arr);
        }

        private void RefreshItems(byte[] arr)
        {
            // If decoding yields no entries, the method returns before Clear, so the items already
            // shown stay in place.
            List<MontionFaceInfo> list = GraphFaceHelper.ConvertArrayToMontionFaceInfos(arr).OrderBy(x => x.Time.Seconds).ToList();
            if (list == null || list.Count == 0)
            {
                return;
            }

            List<FaceTrackTimelinePanelItem> items = GetPathItems(list);

            timelinePanel.Children.Clear();

            foreach (var item in items)
            {
                TimelineItem child = new TimelineItem();
                child.SetValue(TimelinePanel.DurationProperty, item.Duration);
                child.SetValue(TimelinePanel.StartTimeProperty, item.StartTime);
                // Items are display-only, with no resize thumbs, no moving and no highlight.
                child.IsLeftThumbVisible = false;
                child.IsRightThumbVisible = false;
                child.AllowMove = false;
                child.IsHighlighted = false;

                FaceTrackingKeyframePathControl ctrl = new FaceTrackingKeyframePathControl();
                ctrl.DataContext = item;
                ctrl.Background = new SolidColorBrush(Colors.Orange);
                child.Content = ctrl;

                timelinePanel.Children.Add(child);
            }
        }

        /// <summary>
        /// Merges time-sorted frames into runs. start &lt; 0 means no run is open, and end is the
        /// last frame in the run. A frame whose time is end + frameLength, within frameLength/10,
        /// extends the run; any other frame closes it as (start + recIn, end - start +
        /// frameLength). For example, with frameLength 0.04 and times 0, 0.04, 0.08, 0.2, the items
        /// are (recIn, 0.12) and (0.2 + recIn, 0.04). The timelinePanel context must be a
        /// MaskEditorModel, because model is used without a check.
        /// </summary>
        private List<FaceTrackTimelinePanelItem> GetPathItems(List<MontionFaceInfo> list)
        {
            List<FaceTrackTimelinePanelItem> items = new List<FaceTrackTimelinePanelItem>();
            MaskEditorModel model = timelinePanel.DataContext as MaskEditorModel;

            int count = list.Count;
            double start = -1.0;
            double end = 0.0;
            double recIn = model.RecIn;
            double frameLength = model.FrameLength;
            // Because the general time is in Golomb format
            MTime oneSecond = new MTime(1.0);
            for (int i = 0; i < count; i++)
            {
                if (i == count - 1)
                {
                    if (start >= 0)
                    {
                        // The last frame is handled here and always ends the loop. If it is
                        // adjacent, it is folded into the open run, whose duration runs up to and
                        // includes its own frame. Otherwise the open run is closed and the last
                        // frame gets an item of its own.
                        if (System.Math.Abs((double)(list[i].Time * oneSecond - (MTime)end - (MTime)frameLength)) < frameLength / 10)
                        {
                            items.Add(new FaceTrackTimelinePanelItem(start + recIn, (double)(list[i].Time * oneSecond - (MTime)start + (MTime)frameLength)));
                            break;
                        }
                        else
                        {
                            items.Add(new FaceTrackTimelinePanelItem(start + recIn, end - start + frameLength));
                            items.Add(new FaceTrackTimelinePanelItem((double)(list[i].Time * oneSecond + (MTime)recIn), frameLength));
                            break;
                        }
                    }
                    else
                    {
                        // No run is open only when the list has a single entry, which becomes one
                        // item one frame long.
                        items.Add(new FaceTrackTimelinePanelItem((double)(list[i].Time * oneSecond + (MTime)recIn), frameLength));
                        break;
                    }
                }

                if (start < 0)
                {
                    start = (double)(list[i].Time * oneSecond);
                    end = (double)(list[i].Time * oneSecond);
                    continue;
                }

                // The tolerance of a tenth of a frame absorbs rounding in the converted times.
                if (System.Math.Abs((double)(list[i].Time * oneSecond - (MTime)end - (MTime)frameLength)) < frameLength / 10)
                {
                    end = (double)(list[i].Time * oneSecond);
                }
                else
                {
                    items.Add(new FaceTrackTimelinePanelItem(start + recIn, end - start + frameLength));
                    start = (double)(list[i].Time * oneSecond);
                    end = start;
                }
            }

            return items;
        }

        /// <summary>
        /// The event bubbles, with this control as the source. Its owner type is
        /// FaceTrackingKeyframePathControl, and handlers read DeleteStart and DeleteDuration from
        /// the source.
        /// </summary>
        public static readonly RoutedEvent FaceTrackingPathDeleteEvent = EventManager.RegisterRoutedEvent("FaceTrackingPathDelete",
                                                                                                          RoutingStrategy.Bubble,
                                                                                                          typeof(RoutedEventHandler),
                                                                                                          typeof(FaceTrackingKeyframePathControl));
        private double _deleteStart;
        public double DeleteStart
        {
            get
            {
                return _deleteStart;
            }
        }

        private double _deleteDuration;
        public double DeleteDuration
        {
            get
            {
                return _deleteDuration;
            }
        }

        /// <summary>
        /// The delete area is recomputed into the backing fields each time the menu opens, and
        /// Delete is enabled only for a positive duration.
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            if (GetDeleteArea(ref _deleteStart, ref _deleteDuration))
            {
                DeleteMenuItem.IsEnabled = _deleteDuration > 0;                
            }
            else
            {
                DeleteMenuItem.IsEnabled = false;
            }
        }

        /// <summary>
        /// The guard repeats the menu check, because the fields keep their values from the last
        /// time the menu opened.
        /// </summary>
        private void OnDeleteClick(object sender, RoutedEventArgs e)
        {
            if (_deleteDuration <= 0)
            {
                return;
            }
            RaiseEvent(new RoutedEventArgs(FaceTrackingKeyframe.FaceTrackingPathDeleteEvent, this));
        }

        /// <summary>
        /// Returns the first child control that reports an area, with start and duration set by
        /// that child. If none does, both are reset to zero and the method returns false.
        /// </summary>
        public bool GetDeleteArea(ref double start, ref double duration)
        {
            if (this.timelinePanel.Children == null)
            {
                start = 0;
                duration = 0;
                return false;
            }

            foreach (var child in this.timelinePanel.Children)
            {
                if (child == null)
                {
                    continue;
                }

                FaceTrackingKeyframePathControl ctrl = (child as TimelineItem).Content as FaceTrackingKeyframePathControl;
                if (ctrl == null)
                {
                    continue;
                }

                if (ctrl.GetDeleteArea(ref start, ref duration))
                {
                    return true;
                }   
            }

            start = 0;
            duration = 0;
            return false;
        }
    }
}
