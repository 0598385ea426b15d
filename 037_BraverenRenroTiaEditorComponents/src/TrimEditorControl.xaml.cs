/*
 * Code-behind for a Grid whose content is defined in XAML and loaded by InitializeComponent.
 */
using Braveren.AppFramework.WPF;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class TrimEditorControl : Grid
    {
        public TrimEditorControl()
        {
            InitializeComponent();
        }
    }
}
