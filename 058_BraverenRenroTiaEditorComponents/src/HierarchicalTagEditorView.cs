using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// This factory creates a new HierarchicalTagEditorView instance
    /// when a new HierarchicalTagEditorModel instance has been created.
    /// </summary>
    public class HierarchicalTagEditorViewFactory : IViewFactory
    {

        /// <inheritdoc />
        public IView Create(IModel model, MvViewHint hint)
        {
            // The string "add" selects the view for adding a tag; any other hint gets the full
            // editor.
            string config = hint.config as string;
            if (!string.IsNullOrEmpty(config) &&   config == "add")
            {
                AddNewTagView newView = new AddNewTagView();
                return newView;
            }

            HierarchicalTagEditorView view = new HierarchicalTagEditorView();
            // A hint that is not a TagEditorViewConfigHint leaves the default texts from the
            // constructor in place.
            view.Configure(hint);
            return view;
        }

        /// <inheritdoc />
        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            // Only this model type ranks Perfect; ProjectBinTagEditorModel derives from
            // TagEditorModel, not from this class, so it is not matched here.
            if (model is HierarchicalTagEditorModel)
                return MvRanking.Perfect;
            return MvRanking.Null;
        }
    }
    /// <summary>
    /// This view represents a HierarchicalTagEditorModel as a stand alone
    /// (non floating) panel on the left hand side of the application.
    /// </summary>
    public class HierarchicalTagEditorView : View
    {
        #region [FIELD]

        /// <summary>
        /// The one and only control used as this views content 
        /// </summary>
        private HierarchicalTagEditorViewControl _viewControl;

        private TagEditorViewConfigHint _config;

        #endregion

        #region [PROPERTY]

        /// <inheritdoc />
        public override string ViewName
        {
            get
            {
                // If sys tag configured then display system tag view else display global tag editor
                HierarchicalTagEditorModel model = Model as HierarchicalTagEditorModel;
                // The model is cast without a null check, so reading this before a
                // HierarchicalTagEditorModel is assigned throws.
                return model.IsSystemTagConfigured ? "GlobalSysTagEditor" : "GlobalTagEditor";
            }
        }
        #endregion



        #region [PROPERTY UIElement]

        /// <inheritdoc />
        public override FrameworkElement UIElement
        {
            get { return _viewControl; }
        }

        #endregion




        #region [METHOD   Configure]

        /// <summary>
        /// This method is used to hand over a configuration hint. The configuration hint
        /// is expected to be an instance of class TagEditorViewConfigHint.
        /// </summary>
        /// <param name="hint">Configuration hint obtained from model provider.</param>
        /// <returns></returns>
        public override bool Configure(MvViewHint hint)
        {
            TagEditorViewConfigHint configHint = hint.config as TagEditorViewConfigHint;
            // On failure the existing configuration, the defaults set in the constructor, is kept
            // and false is returned.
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

        #endregion




        #region [LIFECYCLE]

        public HierarchicalTagEditorView()
        {
            // Default texts, used until Configure receives a TagEditorViewConfigHint.
            _config = new TagEditorViewConfigHint(
            "Create tag",
            "Apply tag",
            "Not tagged",
            "Selected tags are applied to {0} items.\nReally delete and remove from all media?",
            "Delete selected tags"
            );

            _viewControl = new HierarchicalTagEditorViewControl();
            _viewControl.View = this;
        }

        #endregion

        #region [PROPERTY MODEL]

        public override IModel Model
        {
            set
            {
                // The control's DataContext is set before the base model, so bindings see the new
                // model at the same time as the view.
                _viewControl.DataContext = value;
                base.Model = value;
            }
        }

        #endregion
    }
}
