using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// The frame of an inspector.
    /// </summary>
    public class InspectorFrame : ContentControl
    {

    }
}
