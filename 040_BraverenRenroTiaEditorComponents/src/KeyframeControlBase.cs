/*
 * A WPF control base that mirrors the keyframes of an ExtendedParameterValueProperty data context
 * into a flat list of KeyframeControlItem entries placed on a timeline, and converts between time
 * and horizontal pixel position. The timeline window comes from a content model found by walking
 * up the visual tree; its VisibleStartTime and VisibleTimespan are read through reflection. Loaded
 * subscribes to the data context and the model, then builds the list; Unloaded removes those
 * subscriptions. Data context notifications rebuild the list in place, and model scrolling or
 * zooming only redraws. Bubbling routed events ask ancestors to seek or react to selection
 * changes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Braveren.RenroTia.Api;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using System.Reflection;
using System.Collections.Generic;

namespace Braveren.RenroTia.EditorComponents.Util
{
    public class KeyframeControlBase : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Bubbles up the tree with the target KeyframeControlItem passed as the event source, so
        /// an ancestor editor can read the time to seek to.
        /// </summary>
        public static readonly RoutedEvent MediaEditorSeekRequireEvent = EventManager.RegisterRoutedEvent("MediaEditorSeekRequire", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(KeyframeControlBase));

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public KeyframeControlBase()
        {
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// Reused across refreshes: entries are overwritten in place, and list order follows the
        /// data context's keyframes, each followed by its anchor points.
        /// </summary>
        private List<KeyframeControlItem> _keyframes = new List<KeyframeControlItem>();
        public List<KeyframeControlItem> Keyframes { get { return _keyframes; } }


        /// <summary>
        /// Walks the visual tree on every access and yields null when no such ancestor exists,
        /// which makes every dependent property fall back to its default.
        /// </summary>
        protected IMediaEditorKeyframeParentControl MediaEditorKeyframeParentControl { get { return VisualTree.FindParentInterface(this, typeof(IMediaEditorKeyframeParentControl)) as IMediaEditorKeyframeParentControl; } }
        protected IMediaEditorKeyframeContentModel MediaEditorKeyframeContentModel { get { return MediaEditorKeyframeParentControl?.MediaEditorKeyframeContentModel; } }

        protected IMediaEditorKeyframeGroupContentModel MediaEditorKeyframeGroupContentModel { get { return MediaEditorKeyframeContentModel as IMediaEditorKeyframeGroupContentModel; } }

        /// <summary>
        /// Returns defaultV when the instance is null, the property is missing, or the boxed value
        /// is not exactly T; for example, a float property read with a double default yields the
        /// default, because a boxed float does not match double.
        /// </summary>
        protected T GetPropertyWithReflection<T>(object instance, string propName, T defaultV)
        {
            if (instance == null || propName == null) return defaultV;
            var t = instance.GetType();
            if (t == null) return defaultV;
            var p = t.GetProperty(propName);
            if (p == null) return defaultV;
            var o = p.GetValue(instance);
            if (o is T)
            {
                return (T)o;
            }
            return defaultV;
        }

        /// <summary>
        /// Both window values are 0 without a model, and the pixel conversions below then return 0.
        /// </summary>
        protected double VisibleStartTime { get { return GetPropertyWithReflection(MediaEditorKeyframeContentModel, "VisibleStartTime", 0.0); } }
        protected double VisibleTimespan { get { return GetPropertyWithReflection(MediaEditorKeyframeContentModel, "VisibleTimespan", 0.0); } }
        protected double FrameLength { get { return MediaEditorKeyframeContentModel != null ? MediaEditorKeyframeContentModel.FrameLength : 0.04; } }
        /// <summary>
        /// Used as the hit width in pixels: hit tests compare half of it against pixel distances.
        /// </summary>
        protected virtual double ItemDuration { get { return 19; } }

        /// <summary>
        /// Wraps the time in a temporary item so the seek event always carries an item.
        /// </summary>
        protected void SeekToTime(double time)
        {
            SeekToKeyframeControlItem(new KeyframeControlItem { Time = time });
        }
        protected void SeekToKeyframeControlItem(KeyframeControlItem item)
        {
            if (item == null) return;
            RaiseEvent(new RoutedEventArgs(MediaEditorSeekRequireEvent, item));
        }

        /// <summary>
        /// index is a cursor into the reused list. If a slot exists at the cursor it is overwritten
        /// when anything compared differs, otherwise a new item with ItemDuration is appended. The
        /// cursor always advances. For example, with 3 cached items and index 3, an item is
        /// appended and index becomes 4. Returns whether the list changed.
        /// </summary>
        protected bool AddKeyframe(KeyframeControlItem it, ref int index)
        {
            bool changed = false;
            bool found = false;
            while (_keyframes.Count > index)
            {
                // A time difference above 1e-5 or any differing flag counts as a change; the
                // existing Duration is kept.
                if (Math.Abs(_keyframes[index].Time - it.Time) > 0.00001 ||
                    _keyframes[index].IsSelected != it.IsSelected ||
                    _keyframes[index].PathID != it.PathID ||
                    _keyframes[index].TI != it.TI ||
                    _keyframes[index].IsBlank != it.IsBlank ||
                    _keyframes[index].IsDefaultValue != it.IsDefaultValue
                    )
                {
                    changed = true;
                    _keyframes[index].Time = it.Time;
                    _keyframes[index].IsSelected = it.IsSelected;
                    _keyframes[index].PathID = it.PathID;
                    _keyframes[index].TI = it.TI;
                    _keyframes[index].IsBlank = it.IsBlank;
                    _keyframes[index].IsDefaultValue = it.IsDefaultValue;
                }
                found = true;
                break;
            }
            if (!found)
            {
                _keyframes.Add(new KeyframeControlItem { Duration = ItemDuration, Time = it.Time, IsSelected = it.IsSelected, PathID = it.PathID, TI = it.TI, IsBlank = it.IsBlank, IsDefaultValue = it.IsDefaultValue });
                changed = true;
            }
            ++index;
            return changed;
        }

        /// <summary>
        /// Converts half of each item's pixel width into time. For example, Duration 19, a 10 s
        /// span and a 950 px width give 9.5 * 10 / 950 = 0.1 s. The first item in list order within
        /// that range wins, not the nearest one.
        /// </summary>
        protected KeyframeControlItem GetKeyframeItem(double time)
        {
            var visibleTimespan = VisibleTimespan;
            foreach (var item in Keyframes)
            {
                var kfTime = item.Time;
                var v = item.Duration;
                var span = v / 2 * visibleTimespan / ActualWidth;
                if (Math.Abs(kfTime - time) < span)
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// Math.Min(hsize, distance) lets a later item replace the candidate only if it is closer.
        /// For example, items at x 100 and 108 with a click at 105 pick the second item (distance 3
        /// &lt; 5). Ties keep the earlier item, and a zero timespan matches nothing.
        /// </summary>
        protected KeyframeControlItem GetKeyframeItemByX(double x)
        {
            var visibleStartTime = VisibleStartTime;
            var visibleTimespan = VisibleTimespan;
            double distance = double.MaxValue;
            KeyframeControlItem found = null;
            foreach (var item in Keyframes)
            {
                var kfTime = item.Time;
                var hsize = item.Duration / 2.0;
                var kfX = (kfTime - visibleStartTime) / visibleTimespan * ActualWidth;
                if (Math.Abs(kfX - x) < Math.Min(hsize, distance))
                {
                    distance = Math.Abs(kfX - x);
                    found = item;
                }
            }
            return found;
        }

        /// <summary>
        /// Same nearest-within-half-width search as GetKeyframeItemByX, returning the list
        /// position, or -1 when nothing is in range.
        /// </summary>
        protected int GetKeyframeIndexByX(double x)
        {
            double visibleStartTime = VisibleStartTime;
            double visibleTimespan = VisibleTimespan;
            double distance = double.MaxValue;
            int foundIndex = -1;
            for (int i = 0; i < Keyframes.Count; ++i)
            {
                var kfTime = Keyframes[i].Time;
                var v = Keyframes[i].Duration;
                var hsize = v / 2.0;
                var kfX = (kfTime - visibleStartTime) / visibleTimespan * ActualWidth;
                if (Math.Abs(kfX - x) < Math.Min(hsize, distance))
                {
                    distance = Math.Abs(kfX - x);
                    foundIndex = i;
                }
            }
            return foundIndex;
        }

        /// <summary>
        /// For example, start 2, span 10, width 500 and time 4 give (4 - 2) / 10 * 500 = 100.
        /// </summary>
        public double GetXFromTime(double time, double dWidth)
        {
            var visibleTimespan = VisibleTimespan;
            if (visibleTimespan <= 0) return 0;
            return (time - VisibleStartTime) / visibleTimespan * dWidth;
        }

        /// <summary>
        /// Inverse of GetXFromTime: x 100 gives 2 + 100 * 10 / 500 = 4. A non-positive width
        /// returns 0, not VisibleStartTime.
        /// </summary>
        public double GetTimeFromX(double x, double dWidth)
        {
            if (dWidth <= 0) return 0;
            return VisibleStartTime + x * VisibleTimespan / dWidth;
        }

        /// <summary>
        /// Kept so Unloaded detaches from the same model even when the visual-tree lookup no longer
        /// finds the parent.
        /// </summary>
        private INotifyPropertyChanged _subscribedContentModel;

        /// <summary>
        /// Removing before adding prevents a double subscription when OnDataContextChanged has
        /// already attached the handler or Loaded fires again.
        /// </summary>
        protected virtual void OnLoaded(object sender, RoutedEventArgs e)
        {
            var vp = DataContext as ExtendedParameterValueProperty;
            if (vp != null)
            {
                vp.PropertyChanged -= OnDataContextPropertyChanged;
                vp.PropertyChanged += OnDataContextPropertyChanged;
            }
            var notifyContentModel = MediaEditorKeyframeContentModel as INotifyPropertyChanged;
            if (notifyContentModel != null)
            {
                notifyContentModel.PropertyChanged -= OnModelPropertyChanged;
                notifyContentModel.PropertyChanged += OnModelPropertyChanged;
                _subscribedContentModel = notifyContentModel;
            }
            RefreshItems(true);
        }

        /// <summary>
        /// The data context handler is detached here; a later Loaded reattaches it.
        /// </summary>
        protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
        {
            var vp = DataContext as ExtendedParameterValueProperty;
            if (vp != null)
            {
                vp.PropertyChanged -= OnDataContextPropertyChanged;
            }
            var notifyContentModel = _subscribedContentModel;
            if (notifyContentModel != null)
            {
                notifyContentModel.PropertyChanged -= OnModelPropertyChanged;
                _subscribedContentModel = null;
            }
        }

        /// <summary>
        /// Only moves the subscription from the old data context to the new one; the list itself is
        /// rebuilt on the next Loaded or data context notification.
        /// </summary>
        protected virtual void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var valueProperty = e.OldValue as ExtendedParameterValueProperty;
            if (valueProperty != null)
            {
                valueProperty.PropertyChanged -= OnDataContextPropertyChanged;
            }
            valueProperty = e.NewValue as ExtendedParameterValueProperty;
            if (valueProperty != null)
            {
                valueProperty.PropertyChanged += OnDataContextPropertyChanged;
            }
        }

        protected virtual void OnDataContextPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a "Keyframes" notification turns on paste-stage selection; "Value" and
            // "KeyframesReset" rebuild without it.
            if (e.PropertyName == "Value" || e.PropertyName == "Keyframes" || e.PropertyName == "KeyframesReset")
            {
                RefreshItems(e.PropertyName == "Keyframes");
                SelectChangedKeyframe();
            }
        }

        protected virtual void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The list stores times, not pixels, so scrolling or zooming only needs a redraw.
            if (e.PropertyName == "VisibleStartTime" || e.PropertyName == "VisibleTimespan")
            {
                InvalidateVisual();
            }
        }

        /// <summary>
        /// Rebuilds the list from the data context in a single pass, writing through AddKeyframe.
        /// The index counts main keyframes and anchor points together, so selection and
        /// default-value lookups use that flattened position. For example, keyframe A with two
        /// anchors followed by B gives A 0, anchors 1 and 2, and B 3.
        /// </summary>
        protected virtual void RefreshItems(bool checkPasteStage)
        {
            var vp = DataContext as ExtendedParameterValueProperty;
            IMediaEditorKeyframeContentModel model = MediaEditorKeyframeContentModel;
            if (model == null || vp == null) return;
            var offset = 0.0;
            // For example, LockTime 5 and CurTime 3 give offset 2, so a keyframe at 1 with RecIn
            // 10 is drawn at 13.
            if (!double.IsNaN(vp.LockTime) && !double.IsNaN(vp.CurTime))
                offset = vp.LockTime - vp.CurTime;
            int index = 0;
            bool changed = false;
            KeyframeControlItem kfItem = null;
            foreach (var kf in vp.Keyframes)
            {
                // Keyframe times are stored relative to the clip, and RecIn moves them onto the
                // timeline. The paste-stage lookup below uses the stored clip-relative time.
                var t = kf.key.Time + offset + model.RecIn;
                kfItem = new KeyframeControlItem { Time = t };

                // An item is selected if the data context selects it, or, when paste checking is
                // on, if both the key and the data context are in paste stage.
                kfItem.IsSelected = vp.IsKeyframeSelected(index) || (checkPasteStage && kf.key.IsPasteStage && vp.IsPasteStage);
                kfItem.PathID = kf.PathID;
                kfItem.TI = kf.TimeInterpolation;
                kfItem.IsBlank = kf.key.IsBlank;
                kfItem.IsPasteStage = kf.key.IsPasteStage && vp.IsPasteStage;
                kfItem.IsDefaultValue = vp.GetKeyframeIsDefaultValue(index);
                changed |= AddKeyframe(kfItem, ref index);

                if (kf.AnchorPoints != null && kf.AnchorPoints.Length > 0)
                {
                    foreach (var fkf2 in kf.AnchorPoints)
                    {
                        t = fkf2.Time + offset + model.RecIn;
                        kfItem = new KeyframeControlItem { Time = t };
                        kfItem.IsSelected = vp.IsKeyframeSelected(index) || (checkPasteStage && fkf2.IsPasteStage && vp.IsPasteStage);
                        // Anchor items take the parent keyframe's PathID and IsBlank and leave TI
                        // unset.
                        kfItem.PathID = kf.PathID;
                        kfItem.IsBlank = kf.key.IsBlank;
                        kfItem.IsPasteStage = fkf2.IsPasteStage && vp.IsPasteStage;
                        kfItem.IsDefaultValue = vp.GetKeyframeIsDefaultValue(index);
                        changed |= AddKeyframe(kfItem, ref index);

                        // A pasted anchor point is selected on the data context by its stored
                        // time; a KeyframeControlUtil instance also announces itself with
                        // KeyframeControlAddToList.
                        if (checkPasteStage && fkf2.IsPasteStage && vp.IsPasteStage)
                        {
                            vp.SelectSubItem(vp.GetKeyframeIndex(fkf2.Time));
                            if (this is KeyframeControlUtil)
                            {
                                RaiseEvent(new RoutedEventArgs(KeyframeControlUtil.KeyframeControlAddToList, this));
                            }
                        }
                    }
                }

                // The main keyframe gets the same paste-stage selection and announcement after its
                // anchors.
                if (checkPasteStage && kf.key.IsPasteStage && vp.IsPasteStage)
                {
                    vp.SelectSubItem(vp.GetKeyframeIndex(kf.key.Time));
                    if (this is KeyframeControlUtil)
                    {
                        RaiseEvent(new RoutedEventArgs(KeyframeControlUtil.KeyframeControlAddToList, this));
                    }
                }
            }
            // Removes slots left over from a longer previous list; for example, 5 cached items and
            // 3 keyframes remove positions 3 and 4.
            while (Keyframes.Count > index)
            {
                changed = true;
                Keyframes.RemoveAt(index);
            }
            // Redraws only when some slot was added, overwritten or removed.
            if (changed)
                InvalidateVisual();
        }

        /// <summary>
        /// Raised with no explicit source, as a plain signal after a data context refresh.
        /// </summary>
        private void SelectChangedKeyframe()
        {
            RaiseEvent(new RoutedEventArgs(KeyframeControlUtil.SelectChangedKeyframeEvent, null));
        }
    }
}
