/*
 * View for the import editor that wraps an ImportEditorControl whose DataContext follows the
 * assigned model. When child views are created, it asks the view manager for a view of the model's
 * inner import model and hosts it in MainContent only if it is an ImportView. That view starts in
 * Import mode, and the published import model's autoplay controller is set to cancel autoplay by
 * default and then enabled. Shutdown closes the child view before the base view.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.Editors.ImportEditor
{
	internal class ImportEditorView : RenroTia.ElromexTools.EditorView
	{
		private ImportEditorControl _uiElement;
		private ImportEditorModel _model;
		private IView _view;

		public ImportEditorView()
		{
			_uiElement = new ImportEditorControl();
		}

		public override System.Windows.FrameworkElement UIElement => _uiElement;

		public override string ViewName => "Import Editor view";

		public override IModel Model
		{
			set
			{
				base.Model = value;
				_model = Model as ImportEditorModel;
				_uiElement.DataContext = Model;
			}
		}

		public override void CreateChildViews()
		{
			var model = _model.ImportModel;
			_view = ModelViewManager.GetView(model, base.MvViewHint);
			if (_view != null && _view is EditorComponents.Import.ImportView)
			{
				var importView = _view as EditorComponents.Import.ImportView;
				// The view and the model both get Elromex UI mode before the view is
				// initialized.
				importView.ElromexUIMode = true;
				(model as EditorComponents.Import.ImportModel).ElromexUIMode = true;
				importView.Initialize(new MVCInfo());
				importView.SetCurrentImport(Api.Import.ImportMode.Import);

				_uiElement.MainContent.Content = _view.UIElement;
				AppFramework.PublicInterface.Get<EditorComponents.Import.IImportModel>().DeviceManager.AutoplayController.CancelAutoplayByDefault = true;
				AppFramework.PublicInterface.Get<EditorComponents.Import.IImportModel>().DeviceManager.AutoplayController.IsEnabled = true;

			}
		}

		public override void Shutdown()
		{
			_view?.Shutdown();
			base.Shutdown();
		}
	}
}
