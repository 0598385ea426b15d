using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A button that highlights under the mouse; its tool tip settings are shared by the
    /// program's other tool tips.
    /// </summary>
    public class HighlightableButton : Button
    {
        public static readonly int ToolTipInitialShowDelay = 500;

        public static readonly int ToolTipShowDuration = 5000;

        public static readonly double ToolTipXOffset = 0.0;

        public static readonly double ToolTipYOffset = 0.0;
    }
}
