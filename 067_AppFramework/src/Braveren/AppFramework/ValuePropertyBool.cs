/*
 * Wraps a boolean setting whose text form comes from the base converter, "True" or "False". Every
 * shorter constructor fills in the missing arguments and chains to the nine-argument one. When not
 * given, ID is null, selected is false, and the control type and change handler are null.
 */
using System;

namespace Braveren.AppFramework
{
    /// <summary>
    /// A yes or no setting.
    /// </summary>
    [Serializable]
    public class ValuePropertyBool : ValueProperty<bool>
    {
        /// <summary>
        /// Example: new ValuePropertyBool("Grid", "Show grid", true, true, true) gives ID null,
        /// Value and Default true, selected false. The id overloads are told apart by a string, not
        /// a bool, in the third position.
        /// </summary>
        public ValuePropertyBool(string name, string hint, bool defaultValue, bool visible, bool enabled)
            : this(null, name, hint, defaultValue, visible, enabled, false, null, null)
        {
        }

        public ValuePropertyBool(string name, string hint, bool defaultValue, bool visible, bool enabled, bool selected)
            : this(null, name, hint, defaultValue, visible, enabled, selected, null, null)
        {
        }

        public ValuePropertyBool(string id, string name, string hint, bool defaultValue, bool visible, bool enabled)
            : this(id, name, hint, defaultValue, visible, enabled, false, null, null)
        {
        }

        public ValuePropertyBool(string id, string name, string hint, bool defaultValue, bool visible, bool enabled, bool selected)
            : this(id, name, hint, defaultValue, visible, enabled, selected, null, null)
        {
        }

        public ValuePropertyBool(string id, string name, string hint, bool defaultValue, bool visible, bool enabled, bool selected, string customizedControlType)
            : this(id, name, hint, defaultValue, visible, enabled, selected, customizedControlType, null)
        {
        }

        /// <summary>
        /// The only constructor that does the work; all the others reach it.
        /// </summary>
        public ValuePropertyBool(string id, string name, string hint, bool defaultValue, bool visible, bool enabled, bool selected, string customizedControlType, ChangeEventHandler change)
        {
            ID = id;
            Init(name, hint, defaultValue, visible, enabled, selected, customizedControlType, change);
        }

        public ValuePropertyBool(string id, string name, string hint, bool defaultValue, bool visible, bool enabled, bool selected, string customizedControlType, ChangeEventHandler change, string tooltip)
            : this(id, name, hint, defaultValue, visible, enabled, selected, customizedControlType, change)
        {
            // Set after the chained constructor, so Init has already run.
            Tooltip = tooltip;
        }

        /// <summary>The key of the action the check box stands for.</summary>
        public string ActionKey { get; set; }

        /// <summary>A text shown beside the check box.</summary>
        public string DisplayText { get; set; }

        /// <summary>The resource key of the icon of the check box.</summary>
        public string PathResourceKey { get; set; }
    }
}
