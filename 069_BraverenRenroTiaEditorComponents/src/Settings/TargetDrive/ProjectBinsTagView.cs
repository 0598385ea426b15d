/*
 * Wraps a ProjectBinsTagControl as a framework view. On initialization it finds a tag-tree view by
 * id under the root view and configures it with translated prompt strings. It then hosts that
 * tree's UI element inside the control and subscribes to its tag collection. The model must be set
 * before Initialize, because the control's DataContext is bound to it there.
 */
using System.Windows;
using Braveren.AppFramework.WPF;

using Braveren.RenroTia.EditorComponents.MediaBrowser;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.TargetDrive
{
    public class ProjectBinsTagView : View
    {
        public const string ViewId = "ProjectBinsTagView";

        private ProjectBinsTagControl _userControl;
        private ProjectBinsTagModel _model;
		private TagEditorModel _projectBinEditorModel;

        public ProjectBinsTagView()
        {
			_userControl = new ProjectBinsTagControl();
        }

		public override IModel Model
		{
			set 
			{ 
				base.Model = value;
				// The cast uses as, so _model is null when the assigned model is not a
				// ProjectBinsTagModel; the getter stays the inherited one.
				_model = Model as ProjectBinsTagModel;
			}
		}

        public override string ViewName
        {
            get { return ViewId; }
        }

        public override FrameworkElement UIElement
        {
			get { return _userControl;  }
        }

        public override void Initialize(MVCInfo info)
        {
			base.Initialize(info);
			// This captures the model current at this moment; a model assigned after Initialize
			// does not reach the control's DataContext through this line.
			_userControl.DataContext = Model;
			GetChildViews();
        }

		public void GetChildViews()
		{
			IView projectBinTagEditorView = FindRootView().FindView("ProjectBinsTagTreeView", true);
			// Without the tree view the control gets no bins editor and no collection subscription
			// is made.
			if (projectBinTagEditorView == null)
				return;

			projectBinTagEditorView.Configure(new MvViewHint(MvExpertLevel.Popular, new TagEditorViewConfigHint(
				StringTranslator.GetString("clickToAddProjectBinString"),
				StringTranslator.GetString("addToNewProjectBinString"),
				StringTranslator.GetString("notInProjectBinString"),
				StringTranslator.GetString("reallyDeleteProjectBinsString"),
				StringTranslator.GetString("deleteProjectBinsString"))));
			_projectBinEditorModel = projectBinTagEditorView.Model as TagEditorModel;

			_userControl.ProjectBinsControl = projectBinTagEditorView.UIElement;
			_userControl.ProjectBinsHeaderControl = null;
			_projectBinEditorModel.Tags.CollectionChanged += OnProjectBinsChanged;
		}

		private void OnProjectBinsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
		}

        public override void Shutdown()
        {
            base.Shutdown();
        }

    }
}
