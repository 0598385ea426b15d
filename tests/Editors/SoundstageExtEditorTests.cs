extern alias CommandSequence;
using System;
using Braveren.AppFramework;
using Braveren.RenroTia.Editors.SoundstageExtEditor;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using vfcore;
using Xunit;

namespace Tests.Editors
{
	/// <summary>
	/// The soundstage editor opened on a clip of the timeline: the model sets the clip's variation
	/// through the variation command of S_iaf_NGEBase, run in its command sequence.
	/// </summary>
	public unsafe class SoundstageExtEditorTests : IDisposable
	{
		static uint _nextDoc = 400;

		readonly IErrorHandler _errors = Fake<IErrorHandler>.Of((name, args) => null);
		readonly IDocumentManager _documents = Fake<IDocumentManager>.Of((name, args) => null);
		readonly ISoundstageService _soundstage = Fake<ISoundstageService>.Of((name, args) => name == "GetProvider"
			? Fake<ISoundstageProvider>.Of((member, none) => member == "get_Organization" ? "Style" : member == "get_SelectionName" ? "Beat" : null) : null);

		public SoundstageExtEditorTests()
		{
			PublicInterface.Publish(_errors);
			PublicInterface.Publish(_documents);
			PublicInterface.Publish(_soundstage);
		}

		public void Dispose()
		{
			PublicInterface.Revoke(_errors);
			PublicInterface.Revoke(_documents);
			PublicInterface.Revoke(_soundstage);
		}


		private static NGID Id(uint doc, uint element) => ObjectIds.Of(doc, element);

		/// <summary>A timeline document whose clip 1 is a variation (30 s by default) with the given cookie, on track 2 where it lasts the given time.</summary>
		private static SoundstageExtEditorModel OpenOnTimelineClip(uint doc, string cookie, double onTrack, ICommandSequence sequence)
		{
			NativeDocumentStore.Create(doc, new uint[] { 1 });
			NGID clip = Id(doc, 1), track = Id(doc, 2);
			object variation = null;
			variation = Fake<ISoundstageVariation>.Of((name, args) => name.StartsWith("As<") ? variation : name.StartsWith("Is<") ? (object)false
				: name == "get_SelectionCookie" ? cookie : name == "get_DefaultDuration" ? (object)new MTime(30.0) : name == "get_Name" ? string.Empty : name == "get_ProviderID" ? (object)Guid.Empty : null);
			ITrack trackSnapshot = null;
			trackSnapshot = Fake<ITrack>.Of((name, args) => name.StartsWith("As<") ? trackSnapshot : name == "GetClipIndex" ? (object)0u : name == "GetDuration" ? (object)new MTime(onTrack) : null);
			IDocument document = Fake<IDocument>.Of((name, args) => name == "get_RootObjectId" ? Id(doc, 0)
				: name == "GetObject" ? (track.Equals(args[0]) ? trackSnapshot : variation) : null);

			SoundstageExtEditorModel model = new SoundstageExtEditorModel();
			model.CommandSequence = sequence;
			model.objData = Fake<IObjectsInDocument>.Of((name, args) => name == "get_Document" ? document : name == "get_ObjectID" ? clip
				: name == "get_AllObjects" ? new ID[] { clip, null, track } : null);
			return model;
		}

		[Fact]
		public void TheClipsVariationIsSetWithItsCookieAndItsLengthOnTheTrack()
		{
			new CommandSequence::Braveren.TaltaNia.Registration().Init();
			ICommandRegistry registry = PublicInterface.Get<ICommandRegistry>();
			registry.RegisterCommandClass(typeof(NGID).Assembly.GetType("CSetSoundstageVariationCommand", true));
			ICommandSequence sequence = PublicInterface.Get<ICommandSequenceManager>().CreateCommandSequence("Soundstage");

			uint doc = ++_nextDoc;
			Assert.True(OpenOnTimelineClip(doc, "cookie-7", 12.0, sequence).SetVariation("Beat 2"));
			Assert.Equal(1u, sequence.UndoCount);
			Assert.Equal(1, NativeDocumentStore.GetVersion(doc));

			uint uncookied = ++_nextDoc, tooShort = ++_nextDoc;
			OpenOnTimelineClip(uncookied, string.Empty, 12.0, sequence).SetVariation(null);
			OpenOnTimelineClip(tooShort, "cookie-7", 0.5, sequence).SetVariation(null);
			Assert.Equal(1u, sequence.UndoCount);
			Assert.Equal(0, NativeDocumentStore.GetVersion(uncookied));
			Assert.Equal(0, NativeDocumentStore.GetVersion(tooShort));
		}
	}
}
