using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// An inspector entry that only shows a label.
    /// </summary>
    public class InspectorItemLabel : Control
    {
    }
}
