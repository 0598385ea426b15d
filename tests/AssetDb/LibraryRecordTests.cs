/*
 * Drives the asset database through the shared fixture. File records are added, edited by title,
 * rating and tag commands from the command registry, found by XML queries and removed, while
 * AssetDbChanged events are collected. A query is a string of SELECT elements, each naming a field
 * and a condition, which AND can combine, and it returns record ids. Further tests send empty and
 * malformed queries, and rename and delete a tag across records before undoing the delete.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Braveren.AppFramework;
using Braveren.TaltaNia.AssetDb;
using Xunit;

namespace Tests.AssetDb
{
	[Collection("AssetDb")]
	public class LibraryRecordTests
	{
		private readonly AssetDbFixture _fixture;
		/// <summary>
		/// xUnit builds a new instance of the class for each test, so this list starts empty in
		/// every test that fills it.
		/// </summary>
		private readonly List<AssetDbChangedEventArgs> _events = new List<AssetDbChangedEventArgs>();

		public LibraryRecordTests(AssetDbFixture fixture)
		{
			_fixture = fixture;
		}

		private DbFileRecord AddFile(string folder, string name)
		{
			DbFileRecord record = AssetDbFixture.NewFileRecord("Video", folder, name);
			// AddRecord must succeed. The record then carries the Id that the tests compare and
			// query by.
			Assert.True(_fixture.Db.AddRecord(record));
			return record;
		}

		private static string TagQuery(string tag)
		{
			// Builds an equality query on the Tag field, with the tag text placed between the tags
			// unescaped.
			return "<SELECT FIELD=\"Tag\" CONDITION=\"EQU\">" + tag + "</SELECT>";
		}

		[Fact]
		public void RecordsAreAddedChangedThroughCommandsQueriedAndRemoved()
		{
			string folder = Path.Combine(_fixture.DataFolder, "Holiday");
			// Subscribing before the first AddFile lets the RecordAdded events of both files be
			// caught.
			_fixture.Query.AssetDbChanged += (s, e) => _events.Add(e);
			DbFileRecord beach = AddFile(folder, "beach.mp4");
			DbFileRecord hotel = AddFile(folder, "hotel.mp4");
			Assert.NotEqual(beach.Id, hotel.Id);

			ICommandRegistry registry = PublicInterface.Get<ICommandRegistry>();
			var title = registry.CreateCommand<IAssetDbRecordSetTitleCmd>();
			title.RecordId = beach.Id;
			title.Title = "At the beach";
			// Each command runs through the fixture's Run helper and must report success before
			// the next one is built.
			Assert.True(AssetDbFixture.Run(title));
			var rating = registry.CreateCommand<IAssetDbRecordSetRatingCmd>();
			rating.RecordId = beach.Id;
			rating.Rating = 4;
			Assert.True(AssetDbFixture.Run(rating));
			var tags = registry.CreateCommand<IAssetDbRecordAddTagsCmd>();
			tags.RecordIds.Add(beach.Id);
			tags.RecordIds.Add(hotel.Id);
			tags.Tags = new List<string> { "summer" };
			Assert.True(AssetDbFixture.Run(tags));

			DbRecord stored = _fixture.Query.GetDbObject(beach.Id).Record;
			Assert.Equal("At the beach", stored.DisplayName);
			Assert.Equal(4, stored.Rating);
			// With no sort given, the expected ids are in the order the records were added, beach
			// then hotel.
			Assert.Equal(new[] { beach.Id, hotel.Id }, _fixture.Query.Query(TagQuery("summer")));
			// PEQ matches on part of the value. Here hot picks hotel.mp4 out of the two summer
			// records.
			Assert.Equal(new[] { hotel.Id }, _fixture.Query.Query("<AND>" + TagQuery("summer") +
				"<SELECT FIELD=\"File.Name\" CONDITION=\"PEQ\">hot</SELECT></AND>"));
			// The folder path is written with forward slashes and a trailing slash, and it selects
			// both files in it.
			Assert.Equal(new[] { beach.Id, hotel.Id }, _fixture.Query.Query(
				"<SELECT FIELD=\"File.Path\" CONDITION=\"PEQ\">" + folder.Replace('\\', '/') + "/</SELECT>"));
			// The second sort key is None, so only DisplayName orders the result, descending,
			// which puts hotel before beach.
			Assert.Equal(new[] { hotel.Id, beach.Id }, _fixture.Query.Query(TagQuery("summer"),
				DbRecordSortKey.DisplayName, DbRecordSortOrder.Descending, DbRecordSortKey.None, DbRecordSortOrder.Ascending, -1));

			Assert.True(_fixture.Db.RemoveRecord(beach.Id));
			// The removed record is gone both from GetDbObject, which now gives null, and from the
			// tag query.
			Assert.Null(_fixture.Query.GetDbObject(beach.Id));
			Assert.Equal(new[] { hotel.Id }, _fixture.Query.Query(TagQuery("summer")));

			// The event checks run last, so they see every add, change and delete made above.
			Assert.Contains(_events, e => e.Action == AssetDbChangedAction.RecordAdded && e.RecordIds.Contains(hotel.Id));
			Assert.Contains(_events, e => e.Action == AssetDbChangedAction.RecordChanged && e.RecordIds.Contains(beach.Id));
			Assert.Contains(_events, e => e.Action == AssetDbChangedAction.RecordDeleted && e.RecordIds.Contains(beach.Id));
		}

		[Fact]
		public void EmptyOrMalformedQueriesFindNothing()
		{
			// A record exists, so the empty results below come from the queries themselves, not
			// from an empty database.
			AddFile(Path.Combine(_fixture.DataFolder, "Misc"), "clip.mp4");
			// Each of these is expected to give an empty result: empty text, an unclosed element,
			// an unknown field, and a non-numeric value in a Rating comparison.
			Assert.Empty(_fixture.Query.Query(""));
			Assert.Empty(_fixture.Query.Query("<SELECT FIELD=\"Tag\" CONDITION=\"EQU\">open"));
			Assert.Empty(_fixture.Query.Query("<SELECT FIELD=\"Nothing\" CONDITION=\"EQU\">x</SELECT>"));
			Assert.Empty(_fixture.Query.Query("<SELECT FIELD=\"Rating\" CONDITION=\"GTE\">many</SELECT>"));
		}

		[Fact]
		public void TagsAreRenamedAndDeletedAcrossRecords()
		{
			string folder = Path.Combine(_fixture.DataFolder, "Party");
			DbFileRecord cake = AddFile(folder, "cake.mp4");
			DbFileRecord dance = AddFile(folder, "dance.mp4");
			// The tags are added to the in-memory records and reach the database only through the
			// UpdateRecord calls.
			cake.TagList.Add("party");
			dance.TagList.Add("party");
			dance.TagList.Add("music");
			Assert.True(_fixture.Db.UpdateRecord(cake));
			Assert.True(_fixture.Db.UpdateRecord(dance));

			ICommandRegistry registry = PublicInterface.Get<ICommandRegistry>();
			var rename = registry.CreateCommand<IAssetDbRenameTagCmd>();
			rename.Tag = "party";
			rename.NewTag = "birthday";
			Assert.True(AssetDbFixture.Run(rename));
			Assert.Equal(new[] { cake.Id, dance.Id }, _fixture.Query.Query(TagQuery("birthday")));
			Assert.Empty(_fixture.Query.Query(TagQuery("party")));
			Assert.Contains("birthday", _fixture.Query.GetDbObject(cake.Id).Record.Tags);

			var delete = registry.CreateCommand<IAssetDbDeleteTagsCmd>();
			delete.Tags = new List<string> { "birthday" };
			Assert.True(AssetDbFixture.Run(delete));
			// QueryTag reports whether any record still carries the tag, and after the delete none
			// does.
			Assert.False(_fixture.Query.QueryTag("birthday"));
			Assert.Equal(new[] { "music" }, _fixture.Query.GetDbObject(dance.Id).Record.Tags);

			// Undoing the delete puts birthday back on both records, in their original order.
			Assert.True(delete.Undo());
			Assert.Equal(new[] { cake.Id, dance.Id }, _fixture.Query.Query(TagQuery("birthday")));
		}
	}
}
