extern alias CommandSequence;
extern alias S_TransformService;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Export;
using Xunit;

namespace Tests.Export
{
	/// <summary>
	/// The export modules (stubs/vfcore's stand-in) as the transform service's registration joins them, driven as the
	/// export editor's models drive the service over the document stack of S_iaf_NGEBase's registration: the export
	/// document made from a sequence by the document manager and handed to the service, the target and the
	/// transformer chosen, the transformer and the range set by the export commands of the command registry, the file
	/// and sign-in asked for answered, the progress and the end followed, a cancel asked through an update.
	/// </summary>
	[Collection("Command sequence manager")]
	public class ExportModuleTests : IDisposable
	{
		private static readonly OperatorId Mpeg4 = Module("5C1F3C2E-7A45-4F0B-9D4E-2A6F1B8C0D01");
		private static readonly OperatorId YouTube = Module("BD9A5043-6F22-4700-A61C-194D30B2B97F");

		private const string MovieName = "Summer Trip";

		private readonly string _folder = Path.Combine(Path.GetTempPath(), "ExportModuleTests" + Guid.NewGuid().ToString("N"));
		private readonly CNGEBaseRegistration _documentsRegistration = new CNGEBaseRegistration();
		private readonly ExtenderRegistration _registration = new S_TransformService::Braveren.TaltaNia.Registration();
		private readonly ITransformerService _service;
		private readonly ICommandSequence _commands;
		private readonly IDocument _export;
		private readonly List<UpdateEventArgs> _updates = new List<UpdateEventArgs>();
		private readonly ManualResetEvent _done = new ManualResetEvent(false);
		private TransformationFinishedEventArgs _finished;

		public ExportModuleTests()
		{
			Directory.CreateDirectory(_folder);
			new CommandSequence::Braveren.TaltaNia.Registration().Init();
			if (PublicInterface.Get<ISystem>() == null)
			{
				PublicInterface.Publish<ISystem>(Braveren.TaltaNia.Liquid.CSystem.Instance());
			}
			_documentsRegistration.PreInit(Guid.Empty);
			Assert.Equal(ExtenderRegistration.Error.NoError, _documentsRegistration.Init());
			Assert.Equal(ExtenderRegistration.Error.NoError, _registration.Init());
			_service = PublicInterface.Get<ITransformerService>();
			_commands = PublicInterface.Get<ICommandSequenceManager>().CreateCommandSequence("ExportModel Sequence");
			// As the export model takes the movie: it exports an export collection of it.
			IDocumentManager documents = PublicInterface.Get<IDocumentManager>();
			IDocument movie = documents.GetDocument(documents.NewSequenceDocument(1, new VideoFormat(), new AudioFormat(), MovieName));
			_export = documents.GetDocument(documents.NewExportCollectionDocument(movie.DocumentId, movie.Name));
			Assert.Equal(movie.DocumentId, Collection().SourceDocumentId);
			// As the export progress model and the state manager follow the export.
			_service.Update += (sender, e) => { lock (_updates) _updates.Add(e); };
			_service.TransformationFinished += (sender, e) => { _finished = e; _done.Set(); };
			// As the target drive model answers: a file in the export folder named after the export (the destination
			// view names it after the movie), for an upload the name the export gives (the video's title).
			_service.QueryPathname += (sender, e) => e.PathName = Path.Combine(_folder, (_service.TargetType == ExporterDefines.WebTargetGuid ? e.DefaultName : MovieName) + e.DefaultExtension);
		}

		public void Dispose()
		{
			_registration.ShutDown();
			_documentsRegistration.ShutDown();
			Directory.Delete(_folder, true);
		}

		[Fact]
		public void ExportToAFileWritesTheFileWithProgressAndTheEndNotice()
		{
			Select(ExporterDefines.FileTargetGuid, Mpeg4);
			// As the export view sets the preview's range before it starts.
			Execute<IExportSelectMarkInOutCommand>(command => { command.MarkIn = new MTime(2.0); command.MarkOut = new MTime(8.0); });
			Assert.Equal(new MTime(8.0), Collection().MarkOut);
			Run();

			Assert.True(_finished.IsSucceed);
			Assert.Equal(Mpeg4, _finished.TransformerID);
			Assert.Equal(new uint[] { 100, 200, 300, 400, 500, 600, 700, 800, 900, 1000 }, _updates.Select(u => u.Permille));
			XmlElement record = Record(Path.Combine(_folder, MovieName + ".mp4"));
			Assert.Equal("MPEG-4", record.GetAttribute("Module"));
			Assert.Equal(_export.DocumentId.ToString(), record.GetAttribute("Document"));
			Assert.Equal("2", record.GetAttribute("MarkIn"));
			Assert.Equal("8", record.GetAttribute("MarkOut"));
			Assert.Equal("mp4", ((XmlElement)record.SelectSingleNode("Property/Parameter[@ID='2']")).GetAttribute("Value"));
		}

		[Fact]
		public void UploadExportAsksForTheSignInBeforeAndHandsTheFileOnAfterItIsWritten()
		{
			List<QueryLoginEventArgs> logins = new List<QueryLoginEventArgs>();
			List<bool> written = new List<bool>();
			// As the export view takes the sign-in (its choices) and then starts the upload, whose progress comes
			// later from the upload's own thread.
			_service.QueryLogin += (sender, e) =>
			{
				logins.Add(e);
				written.Add(File.Exists(Path.Combine(_folder, "Holiday.mp4")));
				if (!e.StartUpload)
				{
					e.VideoFormat = "1080p";
					e.VideoTitle = "Holiday";
					return;
				}
				IUploadLogin login = e.Login;
				ThreadPool.QueueUserWorkItem(delegate
				{
					login.UpdateProgress(1, 100, "http://www.youtube.com/watch?v=Holiday");
					login.UpdateProgress(0, 100, "");
				});
			};
			Select(ExporterDefines.WebTargetGuid, YouTube);
			Run();

			Assert.True(_finished.IsSucceed);
			Assert.Equal(new[] { false, true }, logins.Select(l => l.StartUpload));
			Assert.Equal(new[] { false, true }, written);
			Assert.Equal("YouTube", logins[0].ProviderName);
			Assert.Equal(Path.Combine(_folder, "Holiday.mp4"), logins[1].RenderedFilePath);
			Assert.Equal("1080p", ((XmlElement)Record(logins[1].RenderedFilePath).SelectSingleNode("Upload")).GetAttribute("VideoFormat"));
			Assert.Contains(_updates, u => u.Stage == UpdateEventArgs.UpdateEventArgsStage.LinkToUploadVideo && u.Text == "http://www.youtube.com/watch?v=Holiday");
			Assert.Equal(UpdateEventArgs.UpdateEventArgsStage.UploadCompleted, _updates.Last().Stage);
		}

		[Fact]
		public void CancelledExportStopsWithoutTheFileAndSaysSo()
		{
			// As the state manager asks for the cancel once the export is being stopped.
			_service.Update += (sender, e) => e.CancelTransform = _updates.Count >= 3;
			Select(ExporterDefines.FileTargetGuid, Mpeg4);
			Run();

			Assert.False(_finished.IsSucceed);
			Assert.False(File.Exists(Path.Combine(_folder, MovieName + ".mp4")));
			Assert.Equal(4, _updates.Count);
			Assert.Equal("Export cancelled", _updates.Last().Text);
		}

		[Fact]
		public void ExportWithoutAnExportDocumentEndsAsFailed()
		{
			// An upload needs no source to be offered; the export document was never handed to the service.
			_service.TargetType = ExporterDefines.WebTargetGuid;
			_service.CurrentTransformer = YouTube;
			Run();

			Assert.False(_finished.IsSucceed);
			Assert.Empty(_updates);
		}

		/// <summary>What an export wrote: the stand-in's record of it.</summary>
		private static XmlElement Record(string file)
		{
			XmlDocument record = new XmlDocument();
			record.Load(file);
			return record.DocumentElement;
		}

		private static OperatorId Module(string id)
		{
			return new OperatorId(ExporterDefines.EngineGuid, new Guid(id), new Guid(id));
		}

		/// <summary>
		/// As the export editor readies an export: the export document handed to the service with the export modules'
		/// engine (the export model), the target (the type selector), the transformer (the format model).
		/// </summary>
		private void Select(Guid targetType, OperatorId transformer)
		{
			_service.TargetEngine = ExporterDefines.EngineGuid;
			_service.SetDocument(_export.DocumentId);
			_service.TargetType = targetType;
			Assert.Contains(transformer, _service.Transformers.Select(d => d.ID));
			_service.CurrentTransformer = transformer;
			Execute<IExportSelectTransformerCommand>(command => command.Theme = transformer);
			Assert.Equal(transformer, _service.CurrentTransformer);
			Assert.Equal(transformer, Collection().Transformer);
		}

		/// <summary>As the export model runs an export command on its export collection.</summary>
		private void Execute<T>(Action<T> set) where T : class, IExportEditCommand
		{
			T command = PublicInterface.Get<ICommandRegistry>().CreateCommand<T>();
			Assert.True(command.SetExportCollection(_export.RootObjectId));
			set(command);
			Assert.True(_commands.Execute(command));
		}

		private IExportCollection Collection()
		{
			_export.Refresh();
			return _export.GetObject(_export.RootObjectId).As<IExportCollection>();
		}

		/// <summary>As the state manager starts it; waits for the end notice.</summary>
		private void Run()
		{
			Assert.True(_service.Do(true));
			Assert.True(_done.WaitOne(20000));
		}
	}
}
