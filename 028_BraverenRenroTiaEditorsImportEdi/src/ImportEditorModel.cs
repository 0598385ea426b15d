/*
 * Editor model that wraps one inner import model, which is created and initialized in Initialize
 * and closed and shut down with this model. Each time it becomes active, a uint objData is treated
 * as an asset id: if the asset database returns a file record for it, the inner model switches to
 * stop-motion mode with that file's full path. Any other data or lookup result falls back to video
 * mode. Both activation and deactivation are then forwarded to the inner model through its
 * EditorModel base.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.Editors.ImportEditor
{
	internal class ImportEditorModel : RenroTia.ElromexTools.EditorModel, Api.Import.IImportEditorModel
	{
		private EditorComponents.Import.IImportModel _importModel;

		public EditorComponents.Import.IImportModel ImportModel
		{
			get { return _importModel; }
			set
			{
				if (value != _importModel)
				{
					_importModel = value;
				}
			}
		}

		public ImportEditorModel() : base()
		{
		}

		public override string Describe => "ImportEditorModel";

		public override object objData
		{
			set
			{
				base.objData = value;
			}
		}

		public override void Initialize(MVCInfo info)
		{
			base.Initialize(info);
			_importModel = AppFramework.ClassTypeImplementingInterface.CreateInstance<EditorComponents.Import.IImportModel>();
			_importModel.Initialize(new MVCInfo());
		}

		public override bool Shutdown()
		{
			_importModel.Close();
			_importModel.Shutdown();
			return base.Shutdown();
		}

		public override bool IsActive
		{
			get { return base.IsActive; }
			set {
				base.IsActive = value;
				if (IsActive)
				{
					if (objData is uint)
					{
						var dbquery = AppFramework.PublicInterface.Get <Braveren.TaltaNia.AssetDb.IAssetDbQuery>();

						var assetId = (uint)objData;
						var dbo = dbquery.GetDbObject(assetId);
						if (dbo != null && dbo.Record!=null && dbo.Record is Braveren.TaltaNia.AssetDb.DbFileRecord)
						{
							var dbf = dbo.Record as Braveren.TaltaNia.AssetDb.DbFileRecord;
							_importModel.StopMotionProjectFilePath = dbf.FullPath;
							_importModel.ActiveMode = Api.Import.ImportMode.StopMotion;
						}
						else
						{
							_importModel.ActiveMode = Api.Import.ImportMode.Video;
						}
				}
					else
					{
						_importModel.ActiveMode = Api.Import.ImportMode.Video;
					}
				}

				(_importModel as RenroTia.ElromexTools.EditorModel).IsActive = value;
			}
}

		/// <summary>
		/// Always reports no unsaved changes.
		/// </summary>
		public override bool Dirty => false;
	}
}
