using System.Windows;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Puts the CustomToolTip on an element before anything is set through CustomToolTipService,
    /// so later changes of its caption or content only change that tool tip's text.
    /// </summary>
    public static class CustomToolTipExtension
    {
        /// <summary>
        /// Keeps a CustomToolTip the element has; otherwise gives it a new one showing what
        /// CustomToolTipService holds for it.
        /// </summary>
        public static void AttachToolTip(this FrameworkElement element)
        {
            if (element == null || element.ToolTip is CustomToolTip)
            {
                return;
            }
            CustomToolTip toolTip = new CustomToolTip();
            toolTip.Content = CustomToolTipService.Shown(element);
            element.ToolTip = toolTip;
        }
    }
}
