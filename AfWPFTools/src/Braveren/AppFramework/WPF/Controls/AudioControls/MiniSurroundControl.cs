using System.Windows.Controls;

namespace Braveren.AppFramework.WPF.Controls.AudioControls
{
    /// <summary>
    /// A small surround panner that shows the surround position of its data context.
    /// </summary>
    public class MiniSurroundControl : Control
    {
    }
}
