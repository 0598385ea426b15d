extern alias CommandSequence;
using System;
using Braveren.AppFramework;
using Braveren.RenroTia.Editors.SoundstageEditor;
using Braveren.TaltaNia;
using vfcore;
using Xunit;

namespace Tests.Editors
{
	/// <summary>
	/// The soundstage editor on a clip: saving under a new name writes the selection the provider
	/// now holds through the variation command of S_iaf_NGEBase.
	/// </summary>
	public unsafe class SoundstageEditorTests : IDisposable
	{
		static uint _nextDoc = 500;
		string _selection;

		readonly IDocumentManager _documents = Fake<IDocumentManager>.Of((name, args) => null);
		readonly ISoundstageService _soundstage;

		public SoundstageEditorTests()
		{
			ISoundstageProvider provider = Fake<ISoundstageProvider>.Of((name, args) => name == "get_SelectionCookie" ? _selection
				: name == "get_Organization" ? "Style" : name == "get_SelectionName" ? "Beat" : null);
			_soundstage = Fake<ISoundstageService>.Of((name, args) => name == "GetProvider" ? provider : null);
			PublicInterface.Publish(_documents);
			PublicInterface.Publish(_soundstage);
		}

		public void Dispose()
		{
			PublicInterface.Revoke(_documents);
			PublicInterface.Revoke(_soundstage);
		}

		[Fact]
		public void SaveAsWritesTheProvidersSelectionUnderTheAnsweredName()
		{
			new CommandSequence::Braveren.TaltaNia.Registration().Init();
			PublicInterface.Get<ICommandRegistry>().RegisterCommandClass(typeof(NGID).Assembly.GetType("CSetSoundstageVariationCommand", true));
			ICommandSequence sequence = PublicInterface.Get<ICommandSequenceManager>().CreateCommandSequence("Soundstage");

			uint doc = ++_nextDoc;
			NativeDocumentStore.Create(doc, new uint[] { 1 });
			NGID clip = ObjectIds.Of(doc, 1);
			object variation = null;
			variation = Fake<ISoundstageVariation>.Of((name, args) => name.StartsWith("As<") ? variation : name.StartsWith("Is<") ? (object)false
				: name == "get_DefaultDuration" ? (object)new MTime(30.0) : name == "get_ProviderID" ? (object)Guid.Empty : null);
			IDocument document = Fake<IDocument>.Of((name, args) => name == "get_RootObjectId" ? clip : name == "GetObject" ? variation : null);

			SoundstageEditorModel model = new SoundstageEditorModel();
			model.CommandSequence = sequence;
			model.objData = Fake<IObjectsInDocument>.Of((name, args) => name == "get_Document" ? document : name == "get_ObjectID" ? clip
				: name == "get_AllObjects" ? new ID[] { clip } : null);
			string proposed = null;
			bool? answer = false;
			model.SaveAsNameRequest += (sender, e) => { proposed = e.Name; e.Result = answer; e.Name = "Beat 2"; };

			// The clip had no selection yet; the user picks one, then cancels, then saves.
			_selection = "cookie-9";
			Assert.False(model.SaveAsSong());
			Assert.Equal(0, NativeDocumentStore.GetVersion(doc));
			answer = true;
			Assert.True(model.SaveAsSong());
			Assert.Equal("Beat", proposed);
			Assert.Equal(1u, sequence.UndoCount);
			Assert.Equal(1, NativeDocumentStore.GetVersion(doc));
		}
	}
}
