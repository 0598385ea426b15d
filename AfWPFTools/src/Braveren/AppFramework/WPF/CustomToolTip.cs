using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// The tool tip that CustomToolTipService puts on elements.
    /// </summary>
    public class CustomToolTip : ToolTip
    {
    }
}
