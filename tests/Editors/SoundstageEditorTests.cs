using System;
using System.Collections.Generic;
using System.Linq;
using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.Editors.SoundstageEditor;
using Braveren.TaltaNia;
using vfcore;
using Xunit;

namespace Tests.Editors
{
	/// <summary>
	/// The soundstage editor joined to the program with the soundtrack providers' service: its
	/// factory takes a song clip of the provider whose songs it edits, and saving writes the
	/// provider's selection through the variation commands of S_iaf_NGEBase.
	/// </summary>
	[Collection("Command sequence manager")]
	public unsafe class SoundstageEditorTests : IDisposable
	{
		/// <summary>The parts the soundstage editors' jobs need, joined as the program's start joins them.</summary>
		internal const string Parts = "S_CommandSequence.dll,S_SystemN.dll,S_iaf_NGEBase.dll,X_ElromexTools.dll,X_SoundstageEditor.dll,X_SoundstageExtEditor.dll,S_SoundstageProviders.dll";

		static uint _nextDoc = 500;

		readonly ExtenderManager _extenders = new ExtenderManager { Pattern = Parts, bCustomerReleaseBuild = true };

		public SoundstageEditorTests()
		{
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

		[Fact]
		public void TwoSongsChosenInTheListsWithALengthAreSavedAndSavedAsEachAsOneStep()
		{
			uint doc = ++_nextDoc;
			ISoundstageProviderDescription library = Provider(false);
			IObjectsInDocument clip = SongClip(doc, library.ID, "Jazz|Late Night|Full", 12.0);
			Assert.IsType<SoundstageEditorModelFactory>(Assert.Single(PublicInterface.Get<IEditorModelManager>().GetMatchingEditors(clip, null)));

			// As the factory makes it (its command sequence is made through WPF's dispatcher): a
			// sub-sequence of the movie's commands.
			ICommandSequence edits = PublicInterface.Get<ICommandSequenceManager>().CreateCommandSequence("Movie").CreateCommandSubSequence("Soundstage");
			SoundstageEditorModel model = new SoundstageEditorModel();
			model.CommandSequence = edits;
			model.objData = clip;
			Assert.Equal("Jazz - Late Night - Full", model.SelectionName);

			// The editor's lists start on the clip's song; a song chosen in them and a length set
			// in its time control are saved, a song under a second is refused.
			Assert.Equal(new[] { "Genre", "Song", "Version" }, model.Categories.Select(c => c.Name));
			Assert.Equal(new[] { "Jazz", "Late Night", "Full" }, model.Categories.Select(c => c.Selection));
			Assert.Contains("Rock", model.Categories[0].Elements);
			model.Categories[0].Selection = "Rock";
			Assert.Equal(new MTime(12.0), model.Duration);
			model.Duration = new MTime(0.5);
			model.Save();
			Assert.Equal(0, NativeDocumentStore.GetVersion(doc));
			model.Duration = new MTime(20.0);
			Assert.True(model.Save());
			Assert.Equal(1, NativeDocumentStore.GetVersion(doc));
			Assert.Equal(1u, edits.UndoCount);

			// A second song, saved under a name through the editor's Save As: nothing is saved
			// while the name request is declined.
			model.Categories[1].Selection = "Open Road";
			model.Categories[2].Selection = "Light";
			string proposed = null;
			bool? answer = false;
			model.SaveAsNameRequest += (sender, e) => { proposed = e.Name; e.Result = answer; e.Name = "My Rock"; };
			model.SaveAsCommand.Execute(null);
			Assert.Equal(1, NativeDocumentStore.GetVersion(doc));
			answer = true;
			model.SaveAsCommand.Execute(null);
			Assert.Equal("Rock - Open Road - Light", proposed);
			Assert.Equal(2, NativeDocumentStore.GetVersion(doc));
			Assert.Equal(2u, edits.UndoCount);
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
