using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

namespace DesktopNS
{
    /// <summary>
    /// Gives the properties that the inspector frame of a settings page shows their translated
    /// tooltip.
    /// </summary>
    public static class InspectorFrameHelper
    {
        /// <summary>
        /// The tooltip is the text of the key. A change of the value after the page was built
        /// announces the tooltip again, so a tooltip on screen shows the current text.
        /// </summary>
        public static void SetToolTip(ValuePropertyBase property, string key, bool valueChanged, bool isCreated)
        {
            if (property == null)
                return;
            property.Tooltip = StringTranslator.GetString(key);
            if (valueChanged && isCreated)
                property.Notify("Tooltip");
        }
    }
}
