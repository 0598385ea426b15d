/*
 * Adds tagged video, picture and audio records to the shared asset database. It feeds the
 * AssetFilter's XmlQuery to the fixture's query and checks which record ids come back as the tag
 * mode and media type mask change. A second test checks that an unparsable search pattern leaves
 * the query exactly as it is with no search.
 */
using System.Collections.Generic;
using System.IO;
using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.MediaBrowser;
using Braveren.TaltaNia.AssetDb;
using Tests.AssetDb;
using Xunit;

namespace Tests.Library
{
	/// <summary>
	/// The media browser's filter builds the query its back end runs against the asset database.
	/// </summary>
	[Collection("AssetDb")]
	public class MediaBrowserFilterTests
	{
		private readonly AssetDbFixture _fixture;

		public MediaBrowserFilterTests(AssetDbFixture fixture)
		{
			_fixture = fixture;
		}

		/// <summary>
		/// Records go into a Browser folder under the fixture's data folder, with the given tags.
		/// The add must succeed, or the test fails here.
		/// </summary>
		private DbFileRecord AddFile(string typeName, string name, params string[] tags)
		{
			DbFileRecord record = AssetDbFixture.NewFileRecord(typeName, Path.Combine(_fixture.DataFolder, "Browser"), name);
			foreach (string tag in tags)
				record.TagList.Add(tag);
			Assert.True(_fixture.Db.AddRecord(record));
			return record;
		}

		private static uint TypeId(string typeName)
		{
			return PublicInterface.Get<IAssetTypeRegistry>().GetTypeIdByName(typeName);
		}

		[Fact]
		public void TagsAndMediaTypesSelectTheBrowsedRecords()
		{
			DbFileRecord lake = AddFile("Video", "lake.mp4", "trip", "water");
			DbFileRecord hill = AddFile("Picture", "hill.jpg", "trip");
			DbFileRecord song = AddFile("Audio", "song.mp3", "water");

			AssetFilter filter = new AssetFilter();
			filter.SetTags(new List<string> { "trip", "water" }, TagFilterMode.And);
			// And needs both tags, so only lake matches. Or accepts either tag, so all three
			// match, and they come back in the order they were added.
			Assert.Equal(new[] { lake.Id }, _fixture.Query.Query(filter.XmlQuery));

			filter.SetTags(new List<string> { "trip", "water" }, TagFilterMode.Or);
			Assert.Equal(new[] { lake.Id, hill.Id, song.Id }, _fixture.Query.Query(filter.XmlQuery));

			// With the mask on, only pictures and audio pass, so lake drops out even though it
			// matches the tags.
			filter.MediaTypeMask = new AssetTypeSet(TypeId("Picture"), TypeId("Audio"));
			filter.IsMediaTypeMaskEnabled = true;
			Assert.Equal(new[] { hill.Id, song.Id }, _fixture.Query.Query(filter.XmlQuery));

			// NoneOf trip excludes lake and hill, and the mask has already removed lake, so only
			// song is left.
			filter.SetTags(new List<string> { "trip" }, TagFilterMode.NoneOf);
			Assert.Equal(new[] { song.Id }, _fixture.Query.Query(filter.XmlQuery));
		}

		[Fact]
		public void SearchTextEndingInTwoNotsIsSkippedLikeOtherUnparsableText()
		{
			AssetFilter filter = new AssetFilter();
			// The query is captured before any search text is set, to compare against afterwards.
			string unsearched = filter.XmlQuery;
			filter.SearchPattern = "lake not not";
			Assert.Equal(unsearched, filter.XmlQuery);
		}
	}
}
