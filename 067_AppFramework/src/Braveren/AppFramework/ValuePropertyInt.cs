/*
 * Holds an int setting with a MinRange and a MaxRange, plus display extras for its slider such as
 * gradient colours and a text converter parameter. The constructors fill in defaults and chain
 * into the eleven-argument one, which stores the range in fields before Init. Construction
 * therefore raises no range notifications, and later range changes raise PropertyChanged only.
 */
using System;
using System.Windows.Media;

namespace Braveren.AppFramework
{
    /// <summary>
    /// A whole number between Min and Max.
    /// </summary>
    [Serializable]
    public class ValuePropertyInt : ValueProperty<int>
    {
        private int _min;
        private int _max;

        /// <summary>
        /// The hint becomes an empty string here, while ID stays null.
        /// </summary>
        public ValuePropertyInt(string name, int min, int max, int defaultValue)
            : this(null, name, string.Empty, min, max, defaultValue, true, true, false, null, null)
        {
        }

        public ValuePropertyInt(string name, string hint, int min, int max, int defaultValue)
            : this(null, name, hint, min, max, defaultValue, true, true, false, null, null)
        {
        }

        public ValuePropertyInt(string id, string name, string hint, int min, int max, int defaultValue, bool visible, bool enabled, bool selected)
            : this(id, name, hint, min, max, defaultValue, visible, enabled, selected, null, null)
        {
        }

        public ValuePropertyInt(string id, string name, string hint, int min, int max, int defaultValue, bool visible, bool enabled, bool selected, string customizedControlType)
            : this(id, name, hint, min, max, defaultValue, visible, enabled, selected, customizedControlType, null)
        {
        }

        public ValuePropertyInt(string id, string name, string hint, int min, int max, int defaultValue, bool visible, bool enabled, bool selected, string customizedControlType, ChangeEventHandler change)
        {
            ID = id;
            _min = min;
            _max = max;
            Init(name, hint, defaultValue, visible, enabled, selected, customizedControlType, change);
        }

        public ValuePropertyInt(string id, string name, string hint, int min, int max, int defaultValue, bool visible, bool enabled, bool selected, string customizedControlType, ChangeEventHandler change, string tooltip)
            : this(id, name, hint, min, max, defaultValue, visible, enabled, selected, customizedControlType, change)
        {
            Tooltip = tooltip;
        }

        public int MinRange
        {
            get { return _min; }
            // The range setters raise PropertyChanged but not OnChange.
            set { _min = value; OnPropertyChanged("MinRange"); }
        }

        public int MaxRange
        {
            get { return _max; }
            set { _max = value; OnPropertyChanged("MaxRange"); }
        }

        /// <summary>The step of the up and down buttons.</summary>
        public int UpDownGranularity { get; set; }

        /// <summary>Handed to the converter that shows the value as text.</summary>
        public object TextConverterParam { get; set; }

        /// <summary>The colours of the slider's background gradient.</summary>
        public Color BgStartColor { get; set; }

        /// <summary>
        /// Like BgStartColor and BgEndColor, this stays default(Color) unless a caller sets it; no
        /// constructor assigns the three colours.
        /// </summary>
        public Color BgCenterColor { get; set; }

        public Color BgEndColor { get; set; }

        public override void SetMinRange(double min)
        {
            // The double is truncated toward zero: 2.9 gives 2 and -2.9 gives -2.
            MinRange = (int)min;
        }
    }
}
