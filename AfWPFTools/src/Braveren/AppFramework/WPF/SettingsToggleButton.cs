using System.Windows;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// The toggle button of a settings panel.
    /// </summary>
    public class SettingsToggleButton : System.Windows.Controls.Primitives.ToggleButton
    {

    }
}
