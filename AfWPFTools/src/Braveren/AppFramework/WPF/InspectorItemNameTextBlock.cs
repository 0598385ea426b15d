using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// The name of an inspector entry.
    /// </summary>
    public class InspectorItemNameTextBlock : Control
    {

    }
}
