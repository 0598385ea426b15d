extern alias CommandSequence;
using System.Collections.Generic;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using vfcore;
using Xunit;

namespace Tests.Disc
{
	/// <summary>
	/// The DVD editor's chapter track: chapters set, moved and deleted through the DVD bucket
	/// commands of S_iaf_NGEBase, filled in as the chapter list model fills them and run through
	/// the command sequence manager.
	/// </summary>
	[Collection("Command sequence manager")]
	public unsafe class ChapterTrackCommandTests
	{
		[Fact]
		public void ChaptersAreSetMovedAndDeletedAsStepsThatUndoTakesBack()
		{
			new CommandSequence::Braveren.TaltaNia.Registration().Init();
			ICommandRegistry registry = PublicInterface.Get<ICommandRegistry>();
			foreach (string name in new[] { "CDVDBucketAnchorSetCommand", "CDVDBucketAnchorMoveCommand", "CDVDBucketChaptersDeleteCommand" })
				registry.RegisterCommandClass(typeof(NGID).Assembly.GetType(name, true));
			ICommandSequence sequence = PublicInterface.Get<ICommandSequenceManager>().CreateCommandSequence("DVDChapters");
			const uint doc = 900;
			NativeDocumentStore.Create(doc, new uint[] { 1 });
			NGID project = ObjectIds.Of(doc, 1);

			IDVDBucketAnchorSetCommand set = registry.CreateCommand<IDVDBucketAnchorSetCommand>();
			set.DVDProjectId = project;
			set.BucketId = project;
			set.Position = new MTime(2.0);
			set.AnchorName = "Anchor with no chapter links";
			set.PTT = true;
			// Without its pinned flag the anchor is not ready.
			Assert.False(((CCommand)set).IsInitialized);
			set.Pinned = false;
			sequence.Execute(set);

			IDVDBucketAnchorMoveCommand move = registry.CreateCommand<IDVDBucketAnchorMoveCommand>();
			move.DVDProjectId = project;
			move.BucketId = project;
			move.AnchorUID = 1;
			move.Position = new MTime(4.0);
			Assert.False(((CCommand)move).IsInitialized);
			move.SnapFrames = 5;
			sequence.Execute(move);

			IDVDBucketChaptersDeleteCommand delete = registry.CreateCommand<IDVDBucketChaptersDeleteCommand>();
			delete.DVDProjectId = project;
			delete.BucketId = project;
			delete.AnchorUids = new List<uint> { 1 };
			sequence.Execute(delete);

			Assert.Equal(3u, sequence.UndoCount);
			Assert.Equal(3, NativeDocumentStore.GetVersion(doc));
			Assert.True(sequence.Wind(-3));
			Assert.Equal(0, NativeDocumentStore.GetVersion(doc));
		}
	}
}
