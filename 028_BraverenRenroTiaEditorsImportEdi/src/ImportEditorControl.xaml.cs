/*
 * Code-behind for the user control whose MainContent hosts the import view.
 */
using System.Windows.Controls;

namespace Braveren.RenroTia.Editors.ImportEditor
{
    public partial class ImportEditorControl : UserControl
    {
        public ImportEditorControl()
        {
            InitializeComponent();
        }
    }
}
