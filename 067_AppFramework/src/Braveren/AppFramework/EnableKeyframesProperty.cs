using System;

namespace Braveren.AppFramework
{
    /// <summary>
    /// The toggle of a keyframed parameter that switches its keyframes on and off.
    /// </summary>
    [Serializable]
    public class EnableKeyframesProperty : ValuePropertyBool
    {
        public EnableKeyframesProperty(string name, string hint, bool defaultValue, bool visible, bool enabled, bool selected, string customizedControlType, ChangeEventHandler change)
            : base(null, name, hint, defaultValue, visible, enabled, selected, customizedControlType, change)
        {
        }
    }
}
