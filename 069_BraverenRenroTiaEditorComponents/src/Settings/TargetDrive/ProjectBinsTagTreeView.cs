using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.MediaBrowser;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.TargetDrive
{
    public class ProjectBinsTagTreeView:View
    {
        public const string ViewId = "ProjectBinsTagTreeView";
        private ProjectBinsTagTreeViewControl _viewControl;
        private TagEditorViewConfigHint _config;

        private ProjectBinsTagTreeModel _model;

        /// <summary>
		/// A unique identification string for this view.
		/// </summary>
		public override string ViewName
		{
			get { return ViewId; }
		}

        /// <summary>
        /// The FrameworkElement that represents this View.
        /// </summary>
        public override FrameworkElement UIElement
        {
            get { return _viewControl; }
        }

        public override bool Configure(MvViewHint hint)
        {
            // Only a TagEditorViewConfigHint configures this view; any other hint is refused and
            // the earlier config is kept.
            TagEditorViewConfigHint configHint = hint.config as TagEditorViewConfigHint;
            if (configHint != null)
            {
                _config = configHint;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Access to a config hint
        /// </summary>
        public TagEditorViewConfigHint Config
        {
            get { return _config; }
        }
        /// <summary>
        /// Default constructor.  
        /// </summary>
        public ProjectBinsTagTreeView()
        {
            _viewControl = new ProjectBinsTagTreeViewControl();
        }

        /// <summary>
        /// Sets the model for this view.
        /// </summary>
        /// <remarks>
        /// the View receives a model object to act as a go-between for the 
        /// UI and the data the UI will manipulate and display.
        /// </remarks>
        public override IModel Model
        {
            set
            {
                base.Model = value;
                // Stays null when the model is not a ProjectBinsTagTreeModel.
                _model = Model as ProjectBinsTagTreeModel;
            }
        }

        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);
            // The control gets its model only here, so its Loaded handler relies on Initialize
            // having run first.
            _viewControl.DataContext = Model;
        }

        public override void Shutdown()
        {
            base.Shutdown();
            
        }
    }
}
