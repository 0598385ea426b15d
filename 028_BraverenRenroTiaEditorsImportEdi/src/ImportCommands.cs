using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Import;
using Braveren.RenroTia.EditorComponents.MediaBrowser;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.AssetWatcherService;

namespace Braveren.RenroTia.Editors.ImportEditor
{
	/// <summary>
	/// The library's import commands. ImportEditorCommands.xaml names them "Import.&lt;property&gt;";
	/// the registration binds each name to the property of that name.
	/// </summary>
	public static class ImportCommands
	{
		private static ModelCommand _generalCmd = new ModelCommand(GeneralExec);
		private static ModelCommand _quickCmd = new ModelCommand(QuickExec);

		/// <summary>
		/// Opens the import editor as "ImportEditor.Import" does, for the collection the parameter
		/// names (none when null): its import settings' current collection.
		/// </summary>
		public static ModelCommand General
		{
			get { return _generalCmd; }
		}

		/// <summary>
		/// Imports the files the user picks, as ImportFiles does with the ImportCommandParameters
		/// given; the job runs off the UI thread, as the import screen's jobs do.
		/// </summary>
		public static ModelCommand Quick
		{
			get { return _quickCmd; }
		}

		private static void GeneralExec(object param)
		{
			ImportEditorModelFactory.ImportCommand.Execute(null);
			ImportModel importModel = PublicInterface.Get<IImportModel>() as ImportModel;
			if (importModel != null)
			{
				importModel.Settings.CurrentCollection = param as string;
			}
		}

		private static void QuickExec(object param)
		{
			ImportCommandParameters parameters = param as ImportCommandParameters ?? new ImportCommandParameters();
			string[] files = PickFiles();
			if (files.Length > 0)
			{
				ThreadPool.QueueUserWorkItem(delegate { ImportFiles(files, parameters); });
			}
		}

		// Apart from the import, so that the import needs no WPF loaded.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string[] PickFiles()
		{
			Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
			dialog.Multiselect = true;
			return dialog.ShowDialog(Application.Current.MainWindow) == true ? dialog.FileNames : new string[0];
		}

		/// <summary>
		/// Imports in place, as one job of the program's media import, the files whose asset type
		/// (as the asset database's import gives it) the parameters' asset types hold (any type when
		/// they hold none, as the library's filter reads its mask), into the target collection or,
		/// for the project-bin class, the target project bin, which the library then switches to.
		/// A collection import also goes to the latest import, as the import screen's jobs do. A
		/// file the media import refuses is left out.
		/// </summary>
		public static void ImportFiles(IEnumerable<string> files, ImportCommandParameters parameters)
		{
			IMediaImportAccess importAccess = PublicInterface.Get<IMediaImportAccess>();
			IAssetDbImport assetDbImport = PublicInterface.Get<IAssetDbImport>();
			List<string> taken = new List<string>();
			List<long> sizes = new List<long>();
			foreach (string file in files)
			{
				if (parameters.AssetTypes == null || parameters.AssetTypes.Count == 0 || parameters.AssetTypes.Contains(assetDbImport.GetAssetTypeForFile(file)))
				{
					taken.Add(file);
					sizes.Add(new FileInfo(file).Length);
				}
			}
			if (taken.Count == 0)
			{
				return;
			}

			bool projectBin = parameters.SystemTagsClassType == SystemTagsClass.ProjectBin;
			MediaImportJobSummary jobSummary = new MediaImportJobSummary();
			jobSummary.TotalFileCount = taken.Count;
			jobSummary.TotalByteCount = sizes.Sum();
			jobSummary.AddToLatestImportCollection = !projectBin;
			importAccess.BeginJob(jobSummary);
			try
			{
				for (int i = 0; i < taken.Count; i++)
				{
					MediaImportFileMetaData metaData = new MediaImportFileMetaData();
					metaData.FileSize = sizes[i];
					importAccess.PrepareFileImport(taken[i], metaData);

					MediaImportFilePostMetaData postMetaData = new MediaImportFilePostMetaData();
					if (projectBin)
					{
						postMetaData.SystemTagsClassType = SystemTagsClass.ProjectBin;
					}
					if (!String.IsNullOrEmpty(parameters.TargetCollection))
					{
						postMetaData.Collections = new List<string>(new string[] { parameters.TargetCollection });
					}
					try
					{
						importAccess.ImportFile(postMetaData);
					}
					catch (MediaImportException)
					{
					}
				}
			}
			finally
			{
				importAccess.EndJob(projectBin, parameters.TargetCollection, false);
			}
		}
	}
}
