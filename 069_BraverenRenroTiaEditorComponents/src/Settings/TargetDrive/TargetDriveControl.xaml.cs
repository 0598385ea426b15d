/*
 * Code-behind for a user control whose content comes entirely from its XAML; the constructor only
 * loads that markup.
 */
using System.Windows;
using System.Windows.Controls;
using Braveren.RenroTia.EditorComponents.Export.Controls;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.TargetDrive
{
    /// <summary>
    /// Interaction logic for TargetDriveControl.xaml
    /// </summary>
    public partial class TargetDriveControl : UserControl
    {
        public TargetDriveControl()
        {
            InitializeComponent();
        }
    }
}
