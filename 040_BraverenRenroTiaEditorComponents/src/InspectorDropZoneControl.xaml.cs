/*
 * Code-behind for a XAML user control that only loads its markup through InitializeComponent.
 */
namespace Braveren.RenroTia.EditorComponents.Util
{
    using System.Windows.Controls;

    public partial class InspectorDropZoneControl : UserControl
    {
        public InspectorDropZoneControl()
        {
            this.InitializeComponent();
        }
    }
}
