using System.Windows;
using System.Windows.Controls;


using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// This factory creates a new ProjectBinTagEditorView instance
    /// when a new ProjectBinTagEditorModel instance has been created.
    /// </summary>
    public class ProjectBinTagEditorViewFactory : IViewFactory
    {
        /// <inheritdoc />
        public IView Create( IModel model, MvViewHint hint )
        {
            string config = hint.config as string;

            // The string "add" selects the view for adding a bin; any other hint gets the full
            // editor.
            if ( !string.IsNullOrEmpty( config ) && config == "add" )
            {
                AddNewProjectBinTagView newView = new AddNewProjectBinTagView();
                return newView;
            }

            ProjectBinTagEditorView view = new ProjectBinTagEditorView();

            // A hint that is not a TagEditorViewConfigHint leaves the default texts from the
            // constructor in place.
            view.Configure(hint);
            return view;
        }

        /// <inheritdoc />
        public MvRanking GetRanking( IModel model, MvViewHint hint )
        {
            if ( model is ProjectBinTagEditorModel )
                return MvRanking.Perfect;
            return MvRanking.Null;
        }

    }; // class ProjectBinTagEditorViewFactory
	
    /// <summary>
    /// This view represents a ProjectBinTagEditorModel as a stand alone
    /// (non floating) panel on the left hand side of the application.
    /// </summary>
    public class ProjectBinTagEditorView : View
    {
        #region [FIELD]
        /// <summary>
        /// The one and only control used as this views content 
        /// </summary>
        private ProjectBinTagEditorViewControl _viewControl;

        private TagEditorViewConfigHint _config;

        #endregion

        #region [PROPERTY]

        /// <inheritdoc />
        public override string ViewName
        {
            get
            {
                // If sys tag configured then display system tag view else display project bin tag editor
                ProjectBinTagEditorModel model = Model as ProjectBinTagEditorModel;
                // The model is cast without a null check, so this throws until a
                // ProjectBinTagEditorModel is assigned.
                return model.IsSystemTagConfigured ? "ProjectBinSysTagEditor" : "ProjectBinTagEditor";
            }
        }

        #endregion

        /// <inheritdoc />
        public override FrameworkElement UIElement
        {
            get { return _viewControl; }
        }

        /// <summary>
        /// This method is used to hand over a configuration hint. The configuration hint
        /// is expected to be an instance of class TagEditorViewConfigHint.
        /// </summary>
        /// <param name="hint">Configuration hint obtained from model provider.</param>
        /// <returns></returns>
        public override bool Configure(MvViewHint hint)
        {
            TagEditorViewConfigHint configHint = hint.config as TagEditorViewConfigHint;
            // On failure the defaults set in the constructor are kept and false is returned.
            if (configHint != null)
            {
                _config = configHint;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Provides access to the configuration hint this view has been created with.
        /// </summary>
        public TagEditorViewConfigHint Config
        {
            get { return _config; }
        }

        public ProjectBinTagEditorView()
        {
            // Default texts, used until Configure receives a TagEditorViewConfigHint.
            _config = new TagEditorViewConfigHint(
            "Create tag",
            "Apply tag",
            "Not tagged",
            "Selected tags are applied to {0} items.\nReally delete and remove from all media?",
            "Delete selected tags"
            );
            _viewControl = new ProjectBinTagEditorViewControl();
            _viewControl.View = this;
        }

        #region [PROPERTY MODEL]

        public override IModel Model
        {
            set
            {
                // The DataContext is set before the base model, so control bindings follow the
                // model the view is given.
                _viewControl.DataContext = value;
                base.Model = value;
            }
        }

        #endregion
    }; // class ProjectBinTagEditorView

}
