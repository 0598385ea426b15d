using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Shows audio levels; its look comes from its style.
    /// </summary>
    public class AudioMeter : Control
    {
    }
}
