/*
 * A string value property meant for display, created with selected false, no control type and no
 * change handler.
 */
using System;

namespace Braveren.AppFramework
{
    /// <summary>
    /// A text that is shown, not edited.
    /// </summary>
    [Serializable]
    public class ValuePropertyLabel : ValuePropertyString
    {
        public ValuePropertyLabel()
        {
        }

        /// <summary>
        /// ID null, empty hint, visible and enabled true.
        /// </summary>
        public ValuePropertyLabel(string name, string value)
            : this(null, name, string.Empty, value, true, true)
        {
        }

        public ValuePropertyLabel(string id, string name, string hint, string value, bool visible, bool enabled)
        {
            ID = id;
            Init(name, hint, value, visible, enabled, false, null);
        }
    }
}
