/*
 * Code-behind for the control that shows export preset details; it only loads its XAML, and
 * ExportFormatDetailsView supplies its DataContext.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.ExportFormat
{
    /// <summary>
    /// Interaction logic for ExportFormatDetailsControl.xaml
    /// </summary>
    public partial class ExportFormatDetailsControl : UserControl
    {
        public ExportFormatDetailsControl()
        {
            InitializeComponent();
        }
    }
}
