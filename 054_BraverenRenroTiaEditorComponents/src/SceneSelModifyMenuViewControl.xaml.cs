/*
 * Code-behind of a user control whose constructor only builds the content its XAML markup
 * declares.
 */
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    /// <summary>
    /// Interaction logic for SceneSelModifyMenuViewControl.xaml
    /// </summary>
    public partial class SceneSelModifyMenuViewControl : UserControl
    {
        public SceneSelModifyMenuViewControl()
        {
            // Loads the XAML-declared elements; until this runs, the control has no content and
            // its named elements are null.
            InitializeComponent();
        }
    }
}
