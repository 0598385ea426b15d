extern alias CommandSequence;
extern alias S_TransformService;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.Export;
using Braveren.RenroTia.EditorComponents.Export.ExportControlPanel;
using Braveren.RenroTia.EditorComponents.Export.ExportSettingsStorage;
using Braveren.RenroTia.EditorComponents.Export.ExportTypeSelector;
using Braveren.RenroTia.EditorComponents.Export.Settings.ExportFormat;
using Braveren.RenroTia.EditorComponents.Export.Settings.PresetFormat;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Xunit;

namespace Tests.Export
{
	/// <summary>
	/// The export editor's models (069) over the transform service and the export modules' stand-in, as the export
	/// editor (015) starts them and the editor's views drive them. Under Mono 069's registration cannot be compiled
	/// (its device manager holds a WPF HwndSource), so the models it publishes are published here as it publishes
	/// them; the target drive model's answers call Dispatcher.Invoke(Action), which Mono's WindowsBase lacks, so the
	/// files and folders are answered here as the target drive model answers them with autonaming.
	/// </summary>
	[Collection("Command sequence manager")]
	public partial class ExportEditorTests : IDisposable
	{
		private static readonly OperatorId Mpeg4 = Module("5C1F3C2E-7A45-4F0B-9D4E-2A6F1B8C0D01");
		private static readonly OperatorId DeviceFolder = Module("E501EDB9-3135-4FC3-A3F9-ACA187DEFE1E");

		private readonly string _folder = Path.Combine(Path.GetTempPath(), "ExportEditorTests" + Guid.NewGuid().ToString("N"));
		private readonly string _config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
		private readonly CNGEBaseRegistration _documentsRegistration = new CNGEBaseRegistration();
		private readonly ExtenderRegistration _registration = new S_TransformService::Braveren.TaltaNia.Registration();
		private readonly IExportSettingsManager _settings;
		private readonly AutoResetEvent _done = new AutoResetEvent(false);
		private IExportModel _model;
		private string _exportName;
		private bool _stoppedAtFormat;

		public ExportEditorTests()
		{
			Directory.CreateDirectory(_folder);
			// The export settings are kept in the program's settings, here a fresh folder's.
			string config = Directory.CreateDirectory(Path.Combine(_folder, "config")).FullName;
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
			// The user's videos folder, which the control panel takes through the shfolder.dll stand-in, in the folder too.
			File.WriteAllText(Path.Combine(config, "user-dirs.dirs"), "XDG_VIDEOS_DIR=\"" + Path.Combine(_folder, "Videos") + "\"\n");
			new CommandSequence::Braveren.TaltaNia.Registration().Init();
			Assert.Equal(ExtenderRegistration.Error.NoError, new CSystemRegistration().Init());
			_documentsRegistration.PreInit(Guid.Empty);
			Assert.Equal(ExtenderRegistration.Error.NoError, _documentsRegistration.Init());
			Assert.Equal(ExtenderRegistration.Error.NoError, _registration.Init());
			Assert.Equal(ExtenderRegistration.Error.NoError, new ErrorHandlerRegistration().Init());
			// What its registration publishes once it has merged its WPF resources.
			PublicInterface.Publish<IPixieHandler>(PixieHandler.Instance);
			// What 069's registration publishes for the export editor's start and its format choice.
			ClassTypeImplementingInterface.Publish<IExportModel>(typeof(ExportModel));
			ClassTypeImplementingInterface.Publish<IExportControlPanelModel>(typeof(ExportControlPanelModel));
			ClassTypeImplementingInterface.Publish<IExportTypeSelectorModel>(typeof(ExportTypeSelectorModel));
			ClassTypeImplementingInterface.Publish<IExportFormatModel>(typeof(ExportFormatModel));
			ClassTypeImplementingInterface.Publish<IPresetFormatModel>(typeof(PresetFormatModel));
			_settings = new ExportSettingsManager();
			PublicInterface.Publish(_settings);

			// As the target drive model answers with autonaming: the file, or a new folder, in the export folder,
			// named after the export (the destination view names it after the project).
			Service.QueryPathname += (sender, e) => e.PathName = Path.Combine(_folder, _exportName + e.DefaultExtension);
			Service.QueryFolder += (sender, e) => e.Folder = Directory.CreateDirectory(Path.Combine(_folder, _exportName)).FullName;
		}

		public void Dispose()
		{
			// The export model is not shut down: under Mono its preset format model has not started. The
			// registrations' shutdown ends the service it follows.
			PublicInterface.Revoke(_settings);
			PublicInterface.Revoke<IPixieHandler>(PixieHandler.Instance);
			_registration.ShutDown();
			_documentsRegistration.ShutDown();
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _config);
			Environment.SetEnvironmentVariable("DEVICEWRITER_DISC", null);
			Directory.Delete(_folder, true);
		}

		[Fact]
		public void TheEditorStartsOnAFreshServiceWithTheChosenFormatsEditorDescription()
		{
			StartEditor();
			_model.InitializeDocument(NewMovie(), true);
			ChooseType(ExporterDefines.DeviceTargetGuid);
			_model.ExportFormatModel.SetTransformer(DeviceFolder);
			// ExportModel.Initialize goes on with the preset format model, so under Mono it is started only here; it
			// takes the editor description, then lays the parameters out in WPF's controls (the property bag).
			if (_stoppedAtFormat)
			{
				FileNotFoundException wpf = Assert.Throws<FileNotFoundException>(() => PresetFormat.Initialize(null));
				Assert.StartsWith("PresentationFramework", wpf.FileName);
			}

			// The preset format model shows the parameters through the chosen transformer's editor description.
			Assert.Equal(DeviceFolder, PresetFormat.OperatorEditorDescription.ID);
			Assert.Equal("Device folder", PresetFormat.OperatorEditorDescription.name);
		}

		[Fact]
		public void AFormatChoiceListsItsPresetsAndOneIsChosen()
		{
			StartEditor();
			_model.InitializeDocument(NewMovie(), true);
			IExportFormatModel format = _model.ExportFormatModel;
			ChooseType(ExporterDefines.FileTargetGuid);
			Assert.Contains(Mpeg4, format.GetTransformers().Select(d => d.ID));

			// As the format view sets the user's choice; the format model then chooses the preset of highest priority.
			format.SetTransformer(Mpeg4);
			Assert.Equal(Mpeg4, format.GetTransformer());
			// The engine's stand-in gives no video format of a movie, so every preset fits.
			Assert.Equal(new[] { "1920x1080 25p", "1280x720 25p", "1920x1080 30p", "1280x720 30p", "720x576 25p", "640x480 30p" }, format.GetPresets().Select(p => p.PresetName));
			Assert.Equal(1, _settings.GetPreset());
			Assert.Equal("1920x1080 25p", format.GetPreset().PresetName);
			format.SetPreset(5);
			Assert.Equal(5, _settings.GetPreset());
			Assert.Equal("720x576 25p", format.GetPreset().PresetName);
		}

		[Fact]
		public void TwoMoviesExportToTwoFilesNamedAfterTheMovies()
		{
			StartEditor();
			NameExportsAfterTheProject();
			Export("Holiday", ExporterDefines.FileTargetGuid, Mpeg4, "1280x720 25p");
			Export("Birthday", ExporterDefines.FileTargetGuid, Mpeg4, "1920x1080 30p");

			Assert.Equal(new[] { "Birthday.mp4", "Holiday.mp4" }, Directory.GetFiles(_folder).Select(Path.GetFileName).OrderBy(n => n));
			Assert.NotEqual(Record(Path.Combine(_folder, "Holiday.mp4")).GetAttribute("Document"), Record(Path.Combine(_folder, "Birthday.mp4")).GetAttribute("Document"));
			Assert.Equal(new[] { "1280", "720", "25" }, Picture(Path.Combine(_folder, "Holiday.mp4")));
			Assert.Equal(new[] { "1920", "1080", "30" }, Picture(Path.Combine(_folder, "Birthday.mp4")));
		}

		[Fact]
		public void ADeviceExportOfTwoMoviesPutsTwoFilesOnTheDevice()
		{
			string disc = Path.Combine(_folder, "disc");
			Environment.SetEnvironmentVariable("DEVICEWRITER_DISC", disc);
			StartEditor();
			_model.InitializeDocument(NewMovie(), true);
			// The device folder is a transformer of the device target; the disc project's target lists only the disc
			// folders (the service's IsDeviceOrMyDVDType).
			ChooseType(ExporterDefines.MyDvdTargetGuid);
			Assert.DoesNotContain(DeviceFolder, _model.ExportFormatModel.GetTransformers().Select(d => d.ID));
			int writes = 0;
			Service.Update += (sender, e) => writes += e.Stage == UpdateEventArgs.UpdateEventArgsStage.WritingDisc && e.Permille == 1000 ? 1 : 0;
			NameExportsAfterTheProject();
			Export("Holiday", ExporterDefines.DeviceTargetGuid, DeviceFolder, "720x576 25p");
			Export("Birthday", ExporterDefines.DeviceTargetGuid, DeviceFolder, "1920x1080 30p");

			Assert.Equal(2, writes);
			Assert.Equal(new[] { "Birthday.m2ts", "Holiday.m2ts" }, Directory.GetFiles(disc).Select(Path.GetFileName).OrderBy(n => n));
			Assert.Equal("Device folder", Record(Path.Combine(disc, "Holiday.m2ts")).GetAttribute("Module"));
			Assert.Equal(new[] { "720", "576", "25" }, Picture(Path.Combine(disc, "Holiday.m2ts")));
			Assert.Equal(new[] { "1920", "1080", "30" }, Picture(Path.Combine(disc, "Birthday.m2ts")));
		}

		private static ITransformerService Service
		{
			get { return PublicInterface.Get<ITransformerService>(); }
		}

		private IPresetFormatModel PresetFormat
		{
			get { return (IPresetFormatModel)_model.FindModel(typeof(IPresetFormatModel), false); }
		}

		private static OperatorId Module(string id)
		{
			return new OperatorId(ExporterDefines.EngineGuid, new Guid(id), new Guid(id));
		}

		private static XmlElement Record(string file)
		{
			XmlDocument record = new XmlDocument();
			record.Load(file);
			return record.DocumentElement;
		}

		/// <summary>
		/// The width, height and frame rate of an exported file's parameters.
		/// </summary>
		private static string[] Picture(string file)
		{
			XmlElement record = Record(file);
			return new[] { "Width", "Height", "FrameRate" }.Select(n => ((XmlElement)record.SelectSingleNode(".//Parameter[@Name='" + n + "']")).GetAttribute("Value")).ToArray();
		}

		private static IDocument NewMovie()
		{
			IDocumentManager documents = PublicInterface.Get<IDocumentManager>();
			return documents.GetDocument(documents.NewSequenceDocument(1, new VideoFormat(), new AudioFormat(), string.Empty));
		}

		/// <summary>
		/// As the export editor starts (015's export editor model when it becomes active). Under Mono the format
		/// model's Initialize stops at its 3D modes' names, which 066 looks up in a WPF ResourceDictionary; by then it
		/// has joined the service, the export model, the type selector and the settings, all that the format choice
		/// uses, and ExportModel.Initialize has not reached the preset format model.
		/// </summary>
		private void StartEditor()
		{
			_model = ClassTypeImplementingInterface.CreateInstance<IExportModel>();
			try
			{
				_model.Initialize(null);
			}
			catch (TypeInitializationException)
			{
				_stoppedAtFormat = true;
			}
			// The end of an export, once the state manager has taken it.
			Service.TransformationFinished += (sender, e) => _done.Set();
		}

		/// <summary>
		/// As the destination view names the export after the project of each new document. (A movie handed over
		/// without a name has the default name, which 066 looks up in WPF's resources: the exports name theirs.)
		/// </summary>
		private void NameExportsAfterTheProject()
		{
			_model.PropertyChanged += (sender, e) => _exportName = e.PropertyName == "DocumentIdChanged" ? _model.ProjectName : _exportName;
		}

		/// <summary>
		/// As the type selector model sets the user's choice: on the service and in the settings. (The format model's
		/// answer to the change names the export view's WPF types, so under Mono it cannot be compiled.)
		/// </summary>
		private void ChooseType(Guid target)
		{
			Service.TargetType = target;
			_settings.SelectExportType(target);
		}

		/// <summary>
		/// As the export editor exports a movie: its export document, the type, the transformer listed for it and the
		/// preset chosen applied as 015 applies them, the export started by the state manager.
		/// </summary>
		private void Export(string movie, Guid target, OperatorId transformer, string presetName)
		{
			ChooseFormat(movie, target, transformer, presetName);
			StartExport();
		}

		/// <summary>
		/// As the export editor prepares a movie's export: its export document, the type, the transformer listed for it
		/// and the preset chosen applied as 015 applies them.
		/// </summary>
		private void ChooseFormat(string movie, Guid target, OperatorId transformer, string presetName)
		{
			// The engine's stand-in keeps no document's file, whose name would be the export's: the movie is handed
			// over as 015 hands over a movie's sequence opened as a document of its own, with its name.
			_model.InitializeDocument(NewMovie(), true, true, movie);
			ChooseType(target);
			Assert.Contains(transformer, _model.ExportFormatModel.GetTransformers().Select(d => d.ID));
			Service.CurrentTransformer = transformer;
			_settings.SelectTransformer(transformer.Operator);
			_model.ExecuteSelectTransformerCommand(transformer);
			IOperatorPreset preset = Service.CurrentTransformerPresets.Single(p => p.PresetName == presetName);
			_settings.SelectPreset(preset.PresetID);
			_model.ExecuteApplyPresetCommand(preset);
			// On the document's change the format view lists the presets again and selects the collection's.
			IExportFormatModel format = _model.ExportFormatModel;
			Assert.Equal(presetName, format.GetPresets().Single(p => p.PresetID == format.GetPreset().PresetID).PresetName);
		}

		/// <summary>
		/// The export started by the state manager, to its successful end.
		/// </summary>
		private void StartExport()
		{
			_model.ExportStateManager.Start();
			Assert.True(_done.WaitOne(20000));
			Assert.Equal(LastExportResult.Success, _model.ExportStateManager.LastExportResult);
		}
	}
}
