/*
 * Turns a string-valued property into a button. The constructors store the caption as the value
 * through Init. Fire raises OnChange under the fixed name TriggeredPropertyName, so a handler can
 * tell a press from other changes by that name.
 */
using System;

namespace Braveren.AppFramework
{
    /// <summary>
    /// A button: its value is the caption, and Fire tells the ChangeEvent subscribers that it was
    /// pressed.
    /// </summary>
    [Serializable]
    public class ValuePropertyTrigger : ValueProperty<string>
    {
        public const string TriggeredPropertyName = "Trigger";

        /// <summary>
        /// This constructor takes no id and chains to the full constructor with a null ID.
        /// </summary>
        public ValuePropertyTrigger(string name, string hint, string caption, bool visible, bool enabled, bool selected, string customizedControlType, ChangeEventHandler change)
            : this(null, name, hint, caption, visible, enabled, selected, customizedControlType, change)
        {
        }

        /// <summary>
        /// This constructor passes null for both the control type and the change handler.
        /// </summary>
        public ValuePropertyTrigger(string id, string name, string hint, string caption, bool visible, bool enabled, bool selected)
            : this(id, name, hint, caption, visible, enabled, selected, null, null)
        {
        }

        public ValuePropertyTrigger(string id, string name, string hint, string caption, bool visible, bool enabled, bool selected, string customizedControlType, ChangeEventHandler change)
        {
            ID = id;
            Init(name, hint, caption, visible, enabled, selected, customizedControlType, change);
        }

        public double CustomizedBottonWidth { get; set; }

        /// <summary>
        /// Presses the button.
        /// </summary>
        public void Fire()
        {
            // Passes only the fixed name and never touches the value, so the caption stays as it
            // was.
            OnChange(TriggeredPropertyName);
        }
    }
}
