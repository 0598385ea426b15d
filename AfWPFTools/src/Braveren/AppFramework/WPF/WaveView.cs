using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Shows audio wave data.
    /// </summary>
    public class WaveView : Control
    {

    }
}
