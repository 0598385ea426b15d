/*
 * Holds the state of one keyframe entry: its time and duration as doubles, mouse-over, selection,
 * drag, default-value, paste and blank flags, a path id and a TimeInterpolation. Every member is a
 * plain get/set with no change notification, and the class does not implement
 * INotifyPropertyChanged, so anything bound to these properties is not told when they change. The
 * inequality checks in some setters only skip redundant writes. No setter validates its value or
 * ties one property to another, so callers must keep Time, Duration and the flags consistent
 * themselves.
 */
#region Using directives

using System.Windows;
using Braveren.TaltaNia;
#endregion

namespace Braveren.RenroTia.EditorComponents.Util
{
    public class KeyframeControlItem
    {
        #region variable
        private double _duration;
        private double _time;

        private bool _isMouseOver = false;

        private bool _isSelected = false;
        private bool _isDragging = false;

        /// <summary>
        /// A new item reports PathID -1 until a caller assigns a real path id.
        /// </summary>
        private int _pathId = -1;
        TimeInterpolation _ti;
        #endregion

        #region Member Function

        /// <summary>
        /// Is this item selected
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }

            set
            {
                // No event follows the assignment; the comparison only avoids writing the same
                // value again.
                if (_isSelected != value)
                {
                    _isSelected = value;
                }
            }
        }

        /// <summary>
        /// Item's Time
        /// </summary>
        public double Time
        {
            get { return _time; }

            set
            {
                // Exact double comparison: a NaN never equals itself, so assigning NaN always
                // writes the field.
                if (_time != value)
                {
                    _time = value;
                }
            }
        }

        /// <summary>
        /// item's duration
        /// </summary>
        public double Duration
        {
            get { return _duration; }

            set
            {
                if (_duration != value)
                {
                    _duration = value;
                }
            }
        }

        /// <summary>
        /// Is Mouse over
        /// </summary>
		public bool IsMouseOver
        {
            get { return _isMouseOver; }
			set
            {
                if (_isMouseOver != value)
                {
                    _isMouseOver = value;
                }
            }
        }

        /// <summary>
        /// Is Drag
        /// </summary>
        public bool IsDragging
        {
            get { return _isDragging; }
            set { _isDragging = value; }
        }


        /// <summary>
        /// Is it equal to default value
        /// </summary>
        public bool IsDefaultValue { get; set; }

        /// <summary>
        /// Is in paste stage
        /// </summary>
        public bool IsPasteStage { get; set; }

        /// <summary>
        /// Is blank
        /// </summary>
        public bool IsBlank { get; set; }

        /// <summary>
        /// Path ID
        /// </summary>
        public int PathID
        {
            get { return _pathId; }
            set { _pathId = value; }
        }

        // Time Interpolation
        public TimeInterpolation TI
        {
            get { return _ti; }
            set { _ti = value; }
        }

        #endregion
    }
}
