/*
 * Code-behind for the pan-zoom XAML control; it only loads the markup, and its bindings come from
 * the DataContext that PanZoomView sets.
 */
using System.Windows.Controls;
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// Interaction logic for PanZoomViewControl.xaml
    /// </summary>
    public partial class PanZoomViewControl : UserControl
    {
        public PanZoomViewControl()
        {
            InitializeComponent();
        }
    }
}
