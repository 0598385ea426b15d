using System;
using System.Windows.Threading;
using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.Editors.SoundstageExtEditor;
using Braveren.TaltaNia;
using vfcore;
using Xunit;

namespace Tests.Editors
{
	/// <summary>
	/// The external soundstage editor on a timeline clip of the provider with its own window,
	/// joined to the program with the providers' service: the selection made in the provider's
	/// window is set on the clip through the variation command of S_iaf_NGEBase.
	/// </summary>
	[Collection("Command sequence manager")]
	public class SoundstageExtEditorTests : IDisposable
	{
		static uint _nextDoc = 400;

		readonly ExtenderManager _extenders = new ExtenderManager { Pattern = SoundstageEditorTests.Parts, bCustomerReleaseBuild = true };

		public SoundstageExtEditorTests()
		{
			_extenders.Initialize(true);
		}

		public void Dispose()
		{
			_extenders.Shutdown();
		}

		/// <summary>
		/// The editor as 003's factory makes it (the factory and 003's registration need WPF), its
		/// commands in the sequence given; the provider's window is opened and the dispatcher runs
		/// until the editor shuts down, or ten seconds.
		/// </summary>
		private static bool EditInProvidersWindow(IObjectsInDocument clip, ICommandSequence edits)
		{
			SoundstageExtEditorModel model = new SoundstageExtEditorModel();
			model.CommandSequence = edits;
			model.objData = clip;
			DispatcherFrame frame = new DispatcherFrame();
			bool shutDown = false;
			model.ShuttingDown += (sender, e) => { shutDown = true; frame.Continue = false; };
			DispatcherTimer limit = new DispatcherTimer { Interval = TimeSpan.FromSeconds(10) };
			limit.Tick += (sender, e) => frame.Continue = false;
			limit.Start();
			Assert.True(model.ExtUiActivate());
			Dispatcher.PushFrame(frame);
			limit.Stop();
			return shutDown;
		}

		[Fact]
		public void TheSelectionOfTheProvidersWindowIsSetWithTheClipsLengthOnTheTrack()
		{
			Guid composer = SoundstageEditorTests.Provider(true).ID;
			uint doc = ++_nextDoc, tooShort = ++_nextDoc;
			IObjectsInDocument clip = SoundstageEditorTests.SongClip(doc, composer, "Jazz|Open Road|Light", 12.0);
			// The soundstage editor (005) declines it; this editor's factory, which its registration
			// adds, is made only with WPF.
			Assert.Empty(PublicInterface.Get<IEditorModelManager>().GetMatchingEditors(clip, null));
			ICommandSequence edits = PublicInterface.Get<ICommandSequenceManager>().CreateCommandSequence("Movie").CreateCommandSubSequence("Soundstage");

			Assert.True(EditInProvidersWindow(clip, edits));
			Assert.Equal(1, NativeDocumentStore.GetVersion(doc));
			Assert.Equal(1u, edits.UndoCount);

			Assert.True(EditInProvidersWindow(SoundstageEditorTests.SongClip(tooShort, composer, "Jazz|Open Road|Light", 0.5), edits));
			Assert.Equal(0, NativeDocumentStore.GetVersion(tooShort));
			Assert.Equal(1u, edits.UndoCount);
		}

		/// <summary>
		/// The editor closed before its one-second start delay ends: the provider's window is not
		/// opened for it afterwards.
		/// </summary>
		[Fact]
		public void AnEditorClosedBeforeItsToolStartsOpensNoProvidersWindow()
		{
			Guid composer = SoundstageEditorTests.Provider(true).ID;
			uint doc = ++_nextDoc;
			SoundstageExtEditorModel model = new SoundstageExtEditorModel();
			model.CommandSequence = PublicInterface.Get<ICommandSequenceManager>().CreateCommandSequence("Movie").CreateCommandSubSequence("Soundstage");
			model.objData = SoundstageEditorTests.SongClip(doc, composer, "Jazz|Open Road|Light", 12.0);
			ISoundstageProvider provider = PublicInterface.Get<ISoundstageService>().GetProvider(composer);
			int selections = 0;
			EventHandler<SoundstageSelectionEventArgs> counter = (sender, e) => selections++;
			provider.ExtUiSelectionComplete += counter;
			try
			{
				model.StartActiveTimer();
				model.Shutdown();
				DispatcherFrame frame = new DispatcherFrame();
				DispatcherTimer wait = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };
				wait.Tick += (sender, e) => frame.Continue = false;
				wait.Start();
				Dispatcher.PushFrame(frame);
				wait.Stop();
				Assert.Equal(0, selections);
				Assert.Equal(0, NativeDocumentStore.GetVersion(doc));
			}
			finally
			{
				provider.ExtUiSelectionComplete -= counter;
				provider.ExtUiDeactivate();
			}
		}
	}
}
