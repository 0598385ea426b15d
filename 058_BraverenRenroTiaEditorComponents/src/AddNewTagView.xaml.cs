/*
 * Code-behind for a view whose add button opens a dialog for creating a new collection at the
 * button. The view reports a global or system-tag view name, depending on its hierarchical model's
 * configuration.
 */
using System.Windows.Controls;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Interaction logic for AddNewTagView.xaml.
    /// </summary>
    public partial class AddNewTagView : UserControlView
    {
        public override string ViewName
        {
            get
            {
                HierarchicalTagEditorModel model = Model as HierarchicalTagEditorModel;
                // A configured system tag selects the "Sys" variant of the name, so one control
                // can serve two named views.
                if (model.IsSystemTagConfigured)
                {
                    return "GlobalSysTagEditorAddNew";
                }
                return "GlobalTagEditorAddNew";
            }
        }

        public AddNewTagView()
        {
            InitializeComponent();
        }

        private void OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            CreateNewTag();
        }

        private void CreateNewTag()
        {
            // The dialog is anchored 2 units up and left of the add button's origin, converted to
            // normalized screen coordinates.
            LibraryCollectionsConnector.CreateNewCollectionDialog(StringTranslator.GetString("newCollectionWindowTitleString"), DataContext as TagEditorModel,Screen.PointToNormalizedScreen(addButton, new System.Windows.Point(-2, -2)), null);
        }
    }
}
