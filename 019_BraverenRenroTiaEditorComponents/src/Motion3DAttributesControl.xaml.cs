/*
 * Code-behind for the 3D motion attributes panel; the constructor only loads the XAML layout, and
 * Motion3DAttributesView later supplies the DataContext that its bindings read.
 */
using System.Windows;
using System.Windows.Controls;

using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    /// <summary>
    /// Interaction logic for Motion3DAttributesControl.xaml
    /// </summary>
    public partial class Motion3DAttributesControl : UserControl
    {
        
        
        public Motion3DAttributesControl()
        {
            InitializeComponent();
        }
    }
}
