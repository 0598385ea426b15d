using System;
using System.Collections.Generic;
using System.Linq;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.Editors.SoundstageEditor;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Tests.AssetDb;
using vfcore;
using Xunit;

namespace Tests.Editors
{
	/// <summary>
	/// The soundstage editor joined to the program with the soundtrack providers' service and the
	/// asset database: its factory takes a song clip of the provider whose songs it edits, and
	/// saving writes the provider's selection on the song through the variation commands of
	/// S_iaf_NGEBase.
	/// </summary>
	[Collection("AssetDb")]
	public unsafe class SoundstageEditorTests : IDisposable
	{
		/// <summary>The parts the soundstage editors' jobs need, joined as the program's start joins them.</summary>
		internal const string Parts = "S_CommandSequence.dll,S_SystemN.dll,S_iaf_NGEBase.dll,X_ElromexTools.dll,X_SoundstageEditor.dll,X_SoundstageExtEditor.dll,S_SoundstageProviders.dll";

		static uint _nextDoc = 500;

		readonly ExtenderManager _extenders = new ExtenderManager { Pattern = Parts, bCustomerReleaseBuild = true };
		readonly AssetDbFixture _fixture;

		public SoundstageEditorTests(AssetDbFixture fixture)
		{
			_fixture = fixture;
			_extenders.Initialize(true);
		}

		public void Dispose()
		{
			_extenders.Shutdown();
		}

		/// <summary>The published service's provider with or without an external UI.</summary>
		internal static ISoundstageProviderDescription Provider(bool externalUi)
		{
			return new List<ISoundstageProviderDescription>(PublicInterface.Get<ISoundstageService>().Providers).Find(p => p.HasExternalUi == externalUi);
		}

		/// <summary>Clip 1 of a timeline document whose root is its sequence: a song of the provider with the cookie, on track 2 where it lasts the given time.</summary>
		internal static IObjectsInDocument SongClip(uint doc, Guid provider, string cookie, double onTrack)
		{
			NativeDocumentStore.Create(doc, new uint[0]);
			NativeDocumentStore.Create(doc, new uint[] { 1 });
			NGID root = ObjectIds.Of(doc, 0), clip = ObjectIds.Of(doc, 1), track = ObjectIds.Of(doc, 2);
			object song = null, sequence = null, trackSnapshot = null;
			song = Fake<ISoundstageVariation>.Of((name, args) => name.StartsWith("As<") ? (name == "As<ISoundstageVariation>" ? song : null)
				: name.StartsWith("Is<") ? (object)(name == "Is<ISoundstageVariation>") : name == "get_ProviderID" ? (object)provider
				: name == "get_SelectionCookie" ? cookie : name == "get_DefaultDuration" ? (object)new MTime(30.0) : name == "get_Name" ? string.Empty : null);
			sequence = Fake<ISequence>.Of((name, args) => name.StartsWith("As<") ? sequence : name.StartsWith("Is<") ? (object)(name == "Is<ISequence>") : null);
			trackSnapshot = Fake<ITrack>.Of((name, args) => name.StartsWith("As<") ? trackSnapshot
				: name == "GetClipIndex" ? (object)0u : name == "GetDuration" ? (object)new MTime(onTrack) : null);
			IDocument document = Fake<IDocument>.Of((name, args) => name == "get_RootObjectId" ? root
				: name == "GetObject" ? (root.Equals(args[0]) ? sequence : track.Equals(args[0]) ? trackSnapshot : song) : null);
			return Fake<IObjectsInDocument>.Of((name, args) => name == "get_Document" ? document : name == "get_ObjectID" ? clip
				: name == "get_AllObjects" ? new ID[] { clip, root, track } : name == "get_ContainsEffect" ? (object)false : null);
		}

		/// <summary>
		/// The editor as its factory makes it (the factory's Create loads WPF for a command
		/// sequence of its own): its commands a sub-sequence of the movie's.
		/// </summary>
		internal static SoundstageEditorModel Open(object data, string hint)
		{
			SoundstageEditorModel model = new SoundstageEditorModel();
			model.CommandSequence = PublicInterface.Get<ICommandSequenceManager>().CreateCommandSequence("Movie").CreateCommandSubSequence("Soundstage");
			model.IsSoundstageNewSong = hint == "SoundstageNewSong";
			model.objData = data;
			return model;
		}

		[Fact]
		public void TwoSongsChosenInTheListsWithALengthAreSavedAndSavedAsOnTheSong()
		{
			// The song document that the library's stock song opens, its song as the clip to edit.
			ISoundstageProviderDescription library = Provider(false);
			uint soundStage = PublicInterface.Get<IAssetTypeRegistry>().GetTypeIdByName("SoundStage");
			Guid record = _fixture.Query.GetDbObject(_fixture.Query.Query(string.Format(SoundstageNewSongTests.StockSong, soundStage)).First()).Record.Guid;
			IDocumentManager documents = PublicInterface.Get<IDocumentManager>();
			IDocument document = documents.GetDocument(documents.OpenDocument(record, false));
			IObjectsInDocument clip = new ObjectsInDocument(document, document.RootObjectId);
			Assert.IsType<SoundstageEditorModelFactory>(Assert.Single(PublicInterface.Get<IEditorModelManager>().GetMatchingEditors(clip, null)));
			SoundstageEditorModel model = Open(clip, null);

			// The lists start with nothing chosen; a song chosen in them and a length set in the
			// time control are saved on the song, a song under a second is refused.
			Assert.Equal(new[] { "Genre", "Song", "Version" }, model.Categories.Select(c => c.Name));
			Assert.All(model.Categories, c => Assert.Null(c.Selection));
			model.Categories[0].Selection = "Jazz";
			model.Categories[1].Selection = "Late Night";
			model.Categories[2].Selection = "Full";
			model.Duration = new MTime(0.5);
			Assert.False(model.Save());
			Assert.True(document.GetObject(document.RootObjectId).As<ISoundstageVariation>().IsNewVariation);
			model.Duration = new MTime(20.0);
			Assert.True(model.Save());
			ISoundstageVariation song = document.GetObject(document.RootObjectId).As<ISoundstageVariation>();
			Assert.Equal(library.ID, song.ProviderID);
			Assert.Equal("Jazz|Late Night|Full", song.SelectionCookie);
			Assert.Equal(new MTime(20.0), song.DefaultDuration);
			Assert.Equal("Classical - Bedside Lullaby", song.Name);
			Assert.False(song.IsNewVariation);

			// A second song, saved under a name through Save As: nothing is saved while the name
			// request is declined.
			model.Categories[0].Selection = "Rock";
			model.Categories[1].Selection = "Open Road";
			model.Categories[2].Selection = "Light";
			string proposed = null;
			bool? answer = false;
			model.SaveAsNameRequest += (sender, e) => { proposed = e.Name; e.Result = answer; e.Name = "My Rock"; };
			model.SaveAsCommand.Execute(null);
			Assert.Equal("Jazz|Late Night|Full", document.GetObject(document.RootObjectId).As<ISoundstageVariation>().SelectionCookie);
			answer = true;
			model.SaveAsCommand.Execute(null);
			Assert.Equal("Rock - Open Road - Light", proposed);
			song = document.GetObject(document.RootObjectId).As<ISoundstageVariation>();
			Assert.Equal("Rock|Open Road|Light", song.SelectionCookie);
			Assert.Equal("My Rock", song.Name);
			Assert.Equal(2u, model.CommandSequence.UndoCount);

			// Opened again, the editor starts on the saved song and length; undo returns to the first.
			SoundstageEditorModel again = Open(clip, null);
			Assert.Equal(new[] { "Rock", "Open Road", "Light" }, again.Categories.Select(c => c.Selection));
			Assert.Equal(new MTime(20.0), again.Duration);
			Assert.True(model.CommandSequence.Wind(-1));
			Assert.Equal("Jazz|Late Night|Full", document.GetObject(document.RootObjectId).As<ISoundstageVariation>().SelectionCookie);
		}

		/// <summary>The movie editor's timeline as the host of a new song: it suggests no length and takes what is inserted.</summary>
		class Host : Model, INestedObjectEditorHost
		{
			public readonly List<object> Inserted = new List<object>();
			public string HostName { get { return "Movie"; } }
			public bool OpenObjectEditor(object objData, string hint) { return true; }
			public MTime GetSuggestedDuration() { return MTime.Unassigned; }
			public bool InsertNewObject(object objData) { Inserted.Add(objData); return true; }
		}

		[Fact]
		public void ANewSongOfALengthTheCommandRefusesIsNotInserted()
		{
			uint soundStage = PublicInterface.Get<IAssetTypeRegistry>().GetTypeIdByName("SoundStage");
			IDbObject stock = _fixture.Query.GetDbObject(_fixture.Query.Query(string.Format(SoundstageNewSongTests.StockSong, soundStage)).First());
			SoundstageEditorModel model = Open(new List<IDbObject> { stock }, "SoundstageNewSong");
			Host host = new Host();
			model.ParentModel = host;
			model.Categories[0].Selection = "Jazz";
			model.Categories[1].Selection = "Late Night";
			model.Categories[2].Selection = "Full";
			model.Duration = new MTime(0.5);
			Assert.False(model.Save());
			Assert.Empty(host.Inserted);
		}

		[Fact]
		public void AClipOfAnUnknownProviderShutsTheEditorDown()
		{
			IObjectsInDocument clip = SongClip(++_nextDoc, Guid.NewGuid(), "Jazz|Late Night|Full", 12.0);
			Assert.Single(PublicInterface.Get<IEditorModelManager>().GetMatchingEditors(clip, null));
			SoundstageEditorModel model = new SoundstageEditorModel();
			bool shutDown = false;
			model.ShuttingDown += (sender, e) => shutDown = true;
			model.objData = clip;
			Assert.True(shutDown);
		}
	}
}
