/*
 * Code-behind for a drop-zone user control that does nothing beyond loading its XAML layout in the
 * constructor.
 */
using System.Windows;
using System.Windows.Controls;


namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// Interaction logic for MotionTrackInspectorDropZoneControl.xaml
    /// </summary>
    public partial class MotionTrackInspectorDropZoneControl : UserControl
    {
        public MotionTrackInspectorDropZoneControl()
        {
            InitializeComponent();
        }
    }
}
