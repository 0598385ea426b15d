/*
 * Holds keyframes as fixed time, value and property-name entries in an observable list, with
 * lookups for hits near a time and value, neighbour access and element-wise comparison. Keyframe
 * actions go out through KeyFrameActionEvent, and a subscriber is asked which fader key type to
 * use.
 */
using System;
using System.Collections.ObjectModel;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class ViewKeyFrame : IEquatable<ViewKeyFrame>
    {
        private readonly double _value;

        private readonly MTime _time;

        private readonly string _property;

        public ViewKeyFrame(MTime time, double value, string property)
        {
            _time = time;
            _value = value;
            _property = property;
        }

        public double Value
        {
            get { return _value; }
        }

        public MTime Time
        {
            get { return _time; }
        }

        public string Property
        {
            get { return _property; }
        }

        public bool Equals(ViewKeyFrame other)
        {
            return _time.Equals(other._time)
                && DoubleUtil.AreClose(_value, other._value)
                && _property == other._property;
        }
    }

    public class ViewKeyFrameList : ObservableCollection<ViewKeyFrame>, IEquatable<ViewKeyFrameList>
    {
        public double ResetValue { get; set; }

        public event ViewKeyFrameListActionEventHandler KeyFrameActionEvent;

        public event AskForFaderKeyTypeEventHandler AskForFaderKeyTypeCallback;

        public void OnActionEvent(ViewKeyFrameListAction action, MTime position, MTime shift, double value, EditActionType actionType)
        {
            if (KeyFrameActionEvent != null)
                KeyFrameActionEvent(action, position, shift, value, actionType);
        }

        /// <summary>
        /// The handler may change position through the ref parameter; with no handler, position is
        /// left alone and AddKey is returned.
        /// </summary>
        public ViewKeyFrameListAction OnAskForFaderKeyType(ref MTime position, MTime snap)
        {
            if (AskForFaderKeyTypeCallback != null)
                return AskForFaderKeyTypeCallback(ref position, snap);
            else
                return ViewKeyFrameListAction.AddKey;
        }

        /// <summary>
        /// Scans from the last item back, so the latest matching key in the list wins. Time must be
        /// within snapTime inclusive, value within snapValue exclusive: with 0.1 and 2, a key at
        /// time 5.0, value 10 is found for 5.1 and 11.5 but not for value 12.
        /// </summary>
        public ViewKeyFrame GetKeyFrameFromTimeAndValue(MTime position, MTime snapTime, double value, double snapValue)
        {
            for (int kfIndex = Items.Count - 1; kfIndex >= 0; --kfIndex)
            {
                var keyframe = Items[kfIndex];
                if (((MTime)Math.Abs((double)(keyframe.Time - position)) <= snapTime)
                    && Math.Abs(keyframe.Value - value) < snapValue)
                    return keyframe;
            }

            return null;
        }

        /// <summary>
        /// Returns the first key of the first adjacent pair closer than snapTime when position runs
        /// from half a snap before it up to, not including, half a snap after the second. Keys at
        /// 10 and 10.3 with snapTime 0.5 cover 9.75 to just under 10.55.
        /// </summary>
        public ViewKeyFrame IsPositionInSmallRamp(MTime position, MTime snapTime)
        {
            for (int i = 0; i < Count - 1; ++i)
            {
                var keyframe1 = Items[i];
                var keyframe2 = Items[i + 1];
                if ((MTime)Math.Abs((double)(keyframe2.Time - keyframe1.Time)) < snapTime &&
                    position >= keyframe1.Time - snapTime / (MTime)2.0 && position < keyframe2.Time + snapTime / (MTime)2.0)
                    return keyframe1;
            }

            return null;
        }

        /// <summary>
        /// At the last key the key itself comes back; a key not in the list gives index -1, so a
        /// non-empty list returns its first item.
        /// </summary>
        public ViewKeyFrame GetNextKeyFrame(ViewKeyFrame keyframe)
        {
            int keyFrameIndex = IndexOf(keyframe);
            if (keyFrameIndex < Count - 1)
                return Items[keyFrameIndex + 1];

            return keyframe;
        }

        public ViewKeyFrame GetPreviousKeyFrame(ViewKeyFrame keyframe)
        {
            int keyFrameIndex = IndexOf(keyframe);
            if (keyFrameIndex > 0)
                return Items[keyFrameIndex - 1];

            return keyframe;
        }

        /// <summary>
        /// Equal only when counts match, ResetValue is close and keys are pairwise equal in the
        /// same order.
        /// </summary>
        public bool Equals(ViewKeyFrameList other)
        {
            if (other == null || Count != other.Count)
                return false;

            if (!DoubleUtil.AreClose(other.ResetValue, ResetValue))
                return false;

            int i = 0;
            foreach (var viewKeyFrame in other)
            {
                {
                    if (viewKeyFrame.Equals(this[i]) == false)
                        return false;
                }

                i++;
            }

            return true;
        }
    }
}
