/*
 * Code-behind for a view whose add button opens a dialog for creating a new project bin next to
 * that button. The view reports one of two view names, depending on whether its model has a system
 * tag configured.
 */
using System.Windows.Controls;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Interaction logic for AddNewProjectBinTagView.xaml.
    /// </summary>
    public partial class AddNewProjectBinTagView : UserControlView
    {
        public override string ViewName
        {
            get
            {
                ProjectBinTagEditorModel model = Model as ProjectBinTagEditorModel;
                // A configured system tag selects the "Sys" variant of the name, so one control
                // can serve two named views.
                if (model.IsSystemTagConfigured)
                {
                    return "ProjectBinSysTagEditorAddNew";
                }
                return "ProjectBinTagEditorAddNew";
            }
        }

        public AddNewProjectBinTagView()
        {
            InitializeComponent();
        }

        private void OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            CreateNewTag();
        }

        private void CreateNewTag()
        {
            // The dialog is anchored 30 units right of the add button's origin, converted to
            // normalized screen coordinates. A DataContext that isn't a TagEditorModel is passed
            // as null by the `as` cast.
            LibraryProjectBinsConnector.CreateNewProjectBinDialog(StringTranslator.GetString("newProjectBinWindowTitleString"), DataContext as TagEditorModel,Screen.PointToNormalizedScreen(addButton, new System.Windows.Point(30, 0)), null);
        }
    }
}
