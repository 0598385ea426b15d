/*
 * Code-behind for a BraverenWindow whose constructor only loads the window content defined in
 * XAML.
 */
using System.Windows.Controls;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.Export.Controls
{
    /// <summary>
    /// Interaction logic for ExportWindow.xaml
    /// </summary>
    public partial class ExportWindow : BraverenWindow
    {
        public ExportWindow()
        {
            InitializeComponent();
        }
    }
}
