/*
 * Holds a double setting with a MinRange to MaxRange span and a Granularity step, for editors
 * built on ValuePropertyRange. The many constructors only fill in defaults and chain into the
 * twelve-argument one. That constructor stores the range and step in fields before calling Init,
 * so construction raises no range notifications. Afterwards, the MinRange, MaxRange and
 * Granularity setters raise PropertyChanged but not OnChange, so they refresh bindings without
 * counting as a value change.
 */
using System;

namespace Braveren.AppFramework
{
    /// <summary>
    /// A number between Min and Max, edited in steps of Granularity.
    /// </summary>
    [Serializable]
    public class ValuePropertyDouble : ValuePropertyRange<double, double>
    {
        private double _min;
        private double _max;
        /// <summary>
        /// 1.0 also covers the parameterless constructor, which never assigns the step.
        /// </summary>
        private double _granularity = 1.0;

        /// <summary>
        /// Leaves min, max and the value at zero and the step at 1.0, and does not call Init.
        /// </summary>
        public ValuePropertyDouble()
        {
        }

        /// <summary>
        /// Shortest form: ID null, step 1.0, visible and enabled true, selected false, no control
        /// type or handler.
        /// </summary>
        public ValuePropertyDouble(string name, string hint, double min, double max, double defaultValue)
            : this(null, name, hint, min, max, defaultValue, 1.0, true, true, false, null, null)
        {
        }

        public ValuePropertyDouble(string name, string hint, double min, double max, double defaultValue, bool visible)
            : this(null, name, hint, min, max, defaultValue, 1.0, visible, true, false, null, null)
        {
        }

        /// <summary>
        /// A sixth double and a sixth bool pick different overloads. new
        /// ValuePropertyDouble("Gain", "", 0, 10, 2, 0.5) takes 0.5 as Granularity. An int literal
        /// there also picks this overload, because int converts to double but not to bool.
        /// </summary>
        public ValuePropertyDouble(string name, string hint, double min, double max, double defaultValue, double granularity)
            : this(null, name, hint, min, max, defaultValue, granularity, true, true, false, null, null)
        {
        }

        public ValuePropertyDouble(string name, string hint, double min, double max, double defaultValue, bool visible, bool enabled)
            : this(null, name, hint, min, max, defaultValue, 1.0, visible, enabled, false, null, null)
        {
        }

        public ValuePropertyDouble(string name, string hint, double min, double max, double defaultValue, double granularity, bool visible)
            : this(null, name, hint, min, max, defaultValue, granularity, visible, true, false, null, null)
        {
        }

        public ValuePropertyDouble(string name, string hint, double min, double max, double defaultValue, double granularity, bool visible, bool enabled)
            : this(null, name, hint, min, max, defaultValue, granularity, visible, enabled, false, null, null)
        {
        }

        /// <summary>
        /// The only short overload with an ID; a string in the third position separates it from the
        /// nine-argument granularity overload.
        /// </summary>
        public ValuePropertyDouble(string id, string name, string hint, double min, double max, double defaultValue, bool visible, bool enabled, bool selected)
            : this(id, name, hint, min, max, defaultValue, 1.0, visible, enabled, selected, null, null)
        {
        }

        public ValuePropertyDouble(string name, string hint, double min, double max, double defaultValue, double granularity, bool visible, bool enabled, bool selected)
            : this(null, name, hint, min, max, defaultValue, granularity, visible, enabled, selected, null, null)
        {
        }

        public ValuePropertyDouble(string name, string hint, double min, double max, double defaultValue, bool visible, bool enabled, bool selected, string customizedControlType, ChangeEventHandler change)
            : this(null, name, hint, min, max, defaultValue, 1.0, visible, enabled, selected, customizedControlType, change)
        {
        }

        public ValuePropertyDouble(string name, string hint, double min, double max, double defaultValue, double granularity, bool visible, bool enabled, bool selected, string customizedControlType)
            : this(null, name, hint, min, max, defaultValue, granularity, visible, enabled, selected, customizedControlType, null)
        {
        }

        public ValuePropertyDouble(string name, string hint, double min, double max, double defaultValue, double granularity, bool visible, bool enabled, bool selected, string customizedControlType, ChangeEventHandler change)
            : this(null, name, hint, min, max, defaultValue, granularity, visible, enabled, selected, customizedControlType, change)
        {
        }

        public ValuePropertyDouble(string id, string name, string hint, double min, double max, double defaultValue, double granularity,
            bool visible, bool enabled, bool selected, string customizedControlType, ChangeEventHandler change)
        {
            ID = id;
            // Written to the fields rather than through the properties, so no "MinRange",
            // "MaxRange" or "Granularity" notification goes out before Init.
            _min = min;
            _max = max;
            _granularity = granularity;
            Init(name, hint, defaultValue, visible, enabled, selected, customizedControlType, change);
        }

        public ValuePropertyDouble(string id, string name, string hint, double min, double max, double defaultValue, double granularity,
            bool visible, bool enabled, bool selected, string customizedControlType, ChangeEventHandler change, string tooltip)
            : this(id, name, hint, min, max, defaultValue, granularity, visible, enabled, selected, customizedControlType, change)
        {
            // Set after the chained constructor has run Init.
            Tooltip = tooltip;
        }

        public override double MinRange
        {
            get { return _min; }
            // Raises PropertyChanged only, not OnChange.
            set { _min = value; OnPropertyChanged("MinRange"); }
        }

        public override double MaxRange
        {
            get { return _max; }
            set { _max = value; OnPropertyChanged("MaxRange"); }
        }

        /// <summary>The step of the up and down buttons.</summary>
        public double UpDownGranularity { get; set; }

        /// <summary>Handed to the converter that shows the value as text.</summary>
        public object TextConverterParam { get; set; }

        /// <summary>Handed to the converter that turns typed text into the value.</summary>
        public object StringConverterParam { get; set; }

        /// <summary>Handed to the converter of the value's control.</summary>
        public object ControlConverterParam { get; set; }

        public override void SetMinRange(double min)
        {
            // Goes through MinRange so that bindings hear of the change.
            MinRange = min;
        }

        /// <summary>
        /// Separate from UpDownGranularity, which no constructor sets and which starts at 0;
        /// Granularity gets the constructor's step, 1.0 when none is given.
        /// </summary>
        public double Granularity
        {
            get { return _granularity; }
            set { _granularity = value; OnPropertyChanged("Granularity"); }
        }
    }
}
