/*
 * Adds tagged video records through the shared AssetDb fixture and runs replace-tag and rename-tag
 * commands. Undo must restore each record's own tag list rather than one common state. A system
 * tag whose class name holds a space must also be found by a tag query.
 */
using System.IO;
using Braveren.AppFramework;
using Braveren.TaltaNia.AssetDb;
using Xunit;

namespace Tests.AssetDb
{
	/// <summary>
	/// Tag commands of the library's tag editor, done and undone through the command registry.
	/// </summary>
	[Collection("AssetDb")]
	public class TagEditingTests
	{
		private readonly AssetDbFixture _fixture;

		public TagEditingTests(AssetDbFixture fixture)
		{
			_fixture = fixture;
		}

		private DbFileRecord AddFile(string folder, string name, params string[] tags)
		{
			DbFileRecord record = AssetDbFixture.NewFileRecord("Video", folder, name);
			Assert.True(_fixture.Db.AddRecord(record));
			// The tags are attached after AddRecord and stored by the single UpdateRecord that
			// follows.
			foreach (string tag in tags)
			{
				record.TagList.Add(tag);
			}
			Assert.True(_fixture.Db.UpdateRecord(record));
			return record;
		}

		private static string TagQuery(string tag)
		{
			return "<SELECT FIELD=\"Tag\" CONDITION=\"EQU\">" + tag + "</SELECT>";
		}

		[Fact]
		public void ReplacedTagIsUndoneToEachRecordsOwnTags()
		{
			string folder = Path.Combine(_fixture.DataFolder, "Pets");
			DbFileRecord cat = AddFile(folder, "cat.mp4", "crimson", "navy");
			DbFileRecord dog = AddFile(folder, "dog.mp4", "crimson");

			var replace = PublicInterface.Get<ICommandRegistry>().CreateCommand<IAssetDbRecordReplaceTagCmd>();
			replace.RecordIds.Add(cat.Id);
			replace.RecordIds.Add(dog.Id);
			replace.Tag = "crimson";
			replace.NewTag = "navy";
			// Cat already holds navy. After the run, no record carries crimson.
			Assert.True(AssetDbFixture.Run(replace));
			Assert.Empty(_fixture.Query.Query(TagQuery("crimson")));

			// Undo must give cat back both tags in order and dog only crimson. Because cat held
			// navy before, undo cannot simply take navy off every record.
			Assert.True(replace.Undo());
			Assert.Equal(new[] { "crimson", "navy" }, _fixture.Query.GetDbObject(cat.Id).Record.Tags);
			Assert.Equal(new[] { "crimson" }, _fixture.Query.GetDbObject(dog.Id).Record.Tags);
		}

		[Fact]
		public void RenameOntoAnExistingTagIsUndone()
		{
			string folder = Path.Combine(_fixture.DataFolder, "Garden");
			DbFileRecord lawn = AddFile(folder, "lawn.mp4", "picnic");
			DbFileRecord pond = AddFile(folder, "pond.mp4", "picnic", "outing");
			DbFileRecord hill = AddFile(folder, "hill.mp4", "outing");

			var rename = PublicInterface.Get<ICommandRegistry>().CreateCommand<IAssetDbRenameTagCmd>();
			rename.Tag = "picnic";
			rename.NewTag = "outing";
			// Pond held both tags. After the rename, all three records carry outing.
			Assert.True(AssetDbFixture.Run(rename));
			Assert.Equal(new[] { lawn.Id, pond.Id, hill.Id }, _fixture.Query.Query(TagQuery("outing")));

			// Undo puts picnic back on lawn and pond and keeps outing on pond and hill, so the
			// outing that pond held before the rename survives.
			Assert.True(rename.Undo());
			Assert.Equal(new[] { lawn.Id, pond.Id }, _fixture.Query.Query(TagQuery("picnic")));
			Assert.Equal(new[] { pond.Id, hill.Id }, _fixture.Query.Query(TagQuery("outing")));
		}

		[Fact]
		public void SystemTagOfAClassWithASpaceIsFound()
		{
			DbFileRecord wide = AddFile(Path.Combine(_fixture.DataFolder, "Formats"), "wide.mp4");
			// System tags are kept per class. The query names one as systag:, then the class, a
			// colon and the value, and the space in the class name must not break that.
			wide.GetSystemTagList("Color Space").Add("Wide");
			Assert.True(_fixture.Db.UpdateRecord(wide));

			Assert.Equal(new[] { wide.Id }, _fixture.Query.Query(TagQuery("systag:Color Space:Wide")));
		}
	}
}
