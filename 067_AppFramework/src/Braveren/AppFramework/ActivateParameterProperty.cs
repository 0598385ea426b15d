using System;

namespace Braveren.AppFramework
{
    /// <summary>
    /// The toggle of a parameter that activates it, or resets it when switched off.
    /// </summary>
    [Serializable]
    public class ActivateParameterProperty : ValuePropertyBool
    {
        public ActivateParameterProperty(string name, string hint, bool defaultValue, bool visible, bool enabled, bool selected, string customizedControlType, ChangeEventHandler change)
            : base(null, name, hint, defaultValue, visible, enabled, selected, customizedControlType, change)
        {
        }
    }
}
