/*
 * Supplies one shared import editor and the command that opens it. Static fields hold that
 * editor's model, its view and the command, so every factory instance shares them. The editor can
 * be built ahead of time in stages tracked by _Status: create model, create view, then add to the
 * desktop without showing. The command's State is true only while the shared model is the
 * desktop's current editor, and it is refreshed when that model is set or shuts down and when the
 * desktop's CurrentEditor changes.
 */
using System.Text;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.Api.Import;

namespace Braveren.RenroTia.Editors.ImportEditor
{
	public class ImportEditorModelFactory : IEditorModelFactory, IImportEditorModelFactory
	{
		private static StateModelCommand _importCommand;
		private static IEditorModel _SingleEditorModel;
		private static IEditorView _SingleEditorView;
		private ImportModelInitStatus _Status;

		public ImportEditorModelFactory()
		{
			_importCommand = new StateModelCommand(ImportCommandExec, null);
			var desk = PublicInterface.Get<IDesktop>();
			if (desk != null)
			{
				desk.PropertyChanged += desk_PropertyChanged;
			}
		}

		/// <summary>
		/// Reuses the shared model when one exists and only swaps its data. Otherwise it builds a
		/// new model, initializes it and shows it full-sized when a desktop is available, then
		/// makes it the shared model unless one has been set by then.
		/// </summary>
		public IEditorModel Create(object objData, string Hint, ICommandSequence ParentCommandSequence)
		{
			var editorModel = _SingleEditorModel as ImportEditorModel;
			if (editorModel != null)
			{
				editorModel.objData = objData;
				return editorModel;
			}

			editorModel = new ImportEditorModel();
			editorModel.objData = objData;
			var desk2 = PublicInterface.Get<IDesktop>();
			if (desk2 != null) 
			{
				((Model)editorModel).Initialize(new MVCInfo());
				desk2.ShowFullsizedEditorView(editorModel, false);
			}
			if (_SingleEditorModel == null)
			{
				SetSingleModel(editorModel);
			}
			return editorModel;
		}

		private static void SetSingleModel(IEditorModel em)
		{
			_SingleEditorModel = em;
			if (_SingleEditorModel != null)
			{
				RefreshCurrentEditor();

				_SingleEditorModel.ShuttingDown += OnSingleEditorModelShuttingDown;
			}
		}

		/// <summary>
		/// Detaches from the closing model and empties the shared slot, so the next Create builds a
		/// new model; the command state drops to false.
		/// </summary>
		private static void OnSingleEditorModelShuttingDown(object sender, ModelShuttingDownEventArgs e)
		{
			(sender as IEditorModel).ShuttingDown -= OnSingleEditorModelShuttingDown;
			_SingleEditorModel = null;
			RefreshCurrentEditor();
		}

		public string EditorName => StringTranslator.GetString("ImportEditor.ImportModel");

		/// <summary>
		/// Only the exact hint "ImportEditor", which the command handler passes to OpenNewEditor,
		/// is accepted; the data is ignored.
		/// </summary>
		public EditorModelRanking GetRanking(object ObjData, string Hint)
		{
			if (Hint == "ImportEditor")
				return EditorModelRanking.CanHandle;
			return EditorModelRanking.NoMatch;
		}

		public bool CanOpenWhenAdded(object objData, string Hint)
		{
			return false;
		}

		public bool CanOpenFromContextMenu(object objData, string Hint)
		{
			return false;
		}

		public string DataName
		{
			get
			{
				return StringTranslator.GetString("ImportEditor.Import");
			}
		}

		public StateModelCommand OpenStateModelCommand => _importCommand;

		public string Description => "ImportEditorModelFactory";

		public static StateModelCommand ImportCommand
		{
			get { return _importCommand; }
		}

		/// <summary>
		/// Takes the published factory and, under the same lock that Initial uses, runs its staged
		/// setup until it reaches Complete. It then either hands param to the shared model and
		/// activates it, or asks the desktop to open a new editor with the "ImportEditor" hint. It
		/// does nothing when no desktop is available.
		/// </summary>
		private static void ImportCommandExec(object param)
		{
			var desktop = AppFramework.PublicInterface.Get<IDesktop>();
			if (desktop == null)
				return;
			var imFactory = AppFramework.PublicInterface.Get<IImportEditorModelFactory>();
			var factory = imFactory as ImportEditorModelFactory;
			lock (imFactory)
			{
				while (factory._Status != ImportModelInitStatus.Complete)
				{
					factory._InitialImport();
				}

				if (_SingleEditorModel != null)
				{
					_SingleEditorModel.objData = param;
					desktop.ActivateEditor(_SingleEditorModel);
					return;
				}
				desktop.OpenNewEditor(param, "ImportEditor", false, null, false, null);
			}
		}


		#region IEditorModelFactory Members

		public bool Initial()
		{
			lock (this)
			{
				return _InitialImport();
			}
		}

		/// <summary>
		/// Returns true at once when Complete. Otherwise it runs only the stage named by _Status,
		/// which moves _Status forward, so reaching Complete from CreateModel, the default, takes
		/// three calls.
		/// </summary>
		private bool _InitialImport()
		{
			if (_Status == ImportModelInitStatus.Complete)
			{
				return true;
			}

			// Use switch to jump into right place. 
			switch (_Status)
			{
				case ImportModelInitStatus.CreateModel:
					InitialImport_CreateModel();
					break;
				case ImportModelInitStatus.CreateView:
					InitialImport_CreateView();
					break;
				case ImportModelInitStatus.AddToDesktop:
					InitialImport_AddToDesktop();
					break;
			}
			return _Status == ImportModelInitStatus.Complete;
		}

		private void InitialImport_AddToDesktop()
		{
			var desk = PublicInterface.Get<IDesktop>();
			if (desk != null)
			{
				desk.AddFullSizedEditorUIWithOutShow(_SingleEditorModel, _SingleEditorView);
			}
			_Status = ImportModelInitStatus.Complete;
		}

		private void InitialImport_CreateView()
		{
			var view = ModelViewManager.GetView(_SingleEditorModel, new MvViewHint(MvExpertLevel.Manual));
			_SingleEditorView = view as IEditorView;
			_Status = ImportModelInitStatus.AddToDesktop;
		}

		private void InitialImport_CreateModel()
		{
			var mod = new ImportEditorModel();
			mod.objData = null;
			((Model)mod).Initialize(new MVCInfo());
			_SingleEditorModel = mod;
			_Status = ImportModelInitStatus.CreateView;
			SetSingleModel(mod);
		}

		#endregion

		private void desk_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "CurrentEditor")
			{
				RefreshCurrentEditor();
			}
		}

		/// <summary>
		/// True only when a shared model exists and is the desktop's current editor; any other
		/// case, including no desktop, sets false.
		/// </summary>
		private static void RefreshCurrentEditor()
		{
			if (_SingleEditorModel != null)
			{
				var desktop = AppFramework.PublicInterface.Get<IDesktop>();
				if (desktop != null && _SingleEditorModel == desktop.CurrentEditor)
				{
					_importCommand.State = true;
					return;
				}
			}
			_importCommand.State = false;
		}
	}

	public enum ImportModelInitStatus
	{
		CreateModel,
		CreateView,
		AddToDesktop,
		Complete
	}
}
