/*
 * Fakes of the asset type registry and the asset database are published for each test and revoked
 * in Dispose, so the model can find them through PublicInterface. Each test builds a fake document
 * whose root sequence has one track of clips. It creates the non-public PlaceHolderSelectModel by
 * reflection, sets its properties, and reads its item lists as guids.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using TemplateEditor;
using Xunit;

namespace Tests.Editors
{
	/// <summary>
	/// The template editor's place-holder list: each media of the document's root sequence is listed
	/// once, under its asset type, and the picture being replaced is left out.
	/// </summary>
	public class PlaceHolderSelectTests : IDisposable
	{
		/// <summary>
		/// A type's id is its index in this array: GetTypeIdByName("Picture") returns 3, and an
		/// unknown name gives IndexOf -1, which Math.Max raises to 0.
		/// </summary>
		static readonly string[] TypeNames = { "", "Video", "Audio", "Picture" };
		readonly Guid _video = Guid.NewGuid(), _picture = Guid.NewGuid(), _replaced = Guid.NewGuid();
		readonly IAssetTypeRegistry _registry;
		readonly IAssetDbQuery _db;
		long _videoSize;

		public PlaceHolderSelectTests()
		{
			_registry = Fake<IAssetTypeRegistry>.Of((name, args) => name == "GetTypeIdByName" ? (object)(uint)Math.Max(0, Array.IndexOf(TypeNames, args[0])) : null);
			// Every record has type 3 (Picture) except the _video guid, which gets 1 (Video). Only
			// the video gets a size, read from _videoSize when the record is fetched, so a test
			// can set that size before it builds the model.
			_db = Fake<IAssetDbQuery>.Of((name, args) => name != "GetDbObject" ? null : Fake<IDbObject>.Of((member, none) => member != "get_Record" ? null
				: new DbFileRecord((Guid)args[0] == _video ? 1u : 3u, "clip.dat") { FileSize = (Guid)args[0] == _video ? _videoSize : 0 }));
			PublicInterface.Publish(_registry);
			PublicInterface.Publish(_db);
		}

		public void Dispose()
		{
			PublicInterface.Revoke(_registry);
			PublicInterface.Revoke(_db);
		}


		/// <summary>A clip whose external media has the given guid.</summary>
		private static IBaseClip Clip(Guid media)
		{
			// Fake.Of answers a member call by its name: a property getter as "get_Name", a
			// generic As<T> call by its written form, and anything else with null.
			IMediaExtern mediaExtern = Fake<IMediaExtern>.Of((name, args) => name == "get_MediaGuid" ? (object)media : null);
			return Fake<IBaseClip>.Of((name, args) => name == "As<IMediaExtern>" ? mediaExtern : null);
		}

		[Fact]
		public void EachMediaIsListedOnceUnderItsTypeAndTheReplacedPictureIsLeftOut()
		{
			// _video appears twice but must be listed once. _replaced is a picture with the same
			// guid as ReplacePictureGuid and must be left out.
			IBaseClip[] clips = { Clip(_video), Clip(_replaced), Clip(_picture), Clip(_video) };
			ITrack track = Fake<ITrack>.Of((name, args) => name == "GetClipCount" ? (object)(uint)clips.Length : name == "GetClip" ? clips[(uint)args[0]] : null);
			ISequence root = null;
			// root is declared as null first, so the lambda can return the sequence itself for
			// As<ISequence>.
			root = Fake<ISequence>.Of((name, args) => name == "GetTrackCount" ? (object)1u : name == "GetTrack" ? track : name == "As<ISequence>" ? root : null);
			IDocument document = Fake<IDocument>.Of((name, args) => name == "GetObject" ? root : null);

			Type modelType = typeof(PlaceItem).Assembly.GetType("TemplateEditor.PlaceHolderSelectModel", true);
			// Passing true lets Activator use a non-public default constructor.
			object model = Activator.CreateInstance(modelType, true);
			modelType.GetProperty("ReplacePictureGuid").SetValue(model, _replaced);
			// Document is set last, and the lists are read right after it with no other call.
			modelType.GetProperty("Document").SetValue(model, document);

			Func<string, Guid[]> listed = list => ((ObservableCollection<PlaceItem>)modelType.GetProperty(list).GetValue(model)).Select(item => item.Guid).ToArray();
			Assert.Equal(new[] { _video }, listed("VideoItems"));
			Assert.Equal(new[] { _picture }, listed("PictureItems"));
			Assert.Empty(listed("AudioItems"));
		}

		[Fact]
		public void AVideoOfTwoTerabytesOrMoreIsListedWithItsSize()
		{
			// The asset database keeps sizes in KB: this is a 3 TB video.
			_videoSize = 3L * 1024 * 1024 * 1024;
			IBaseClip clip = Clip(_video);
			ITrack track = Fake<ITrack>.Of((name, args) => name == "GetClipCount" ? (object)1u : name == "GetClip" ? clip : null);
			ISequence root = null;
			root = Fake<ISequence>.Of((name, args) => name == "GetTrackCount" ? (object)1u : name == "GetTrack" ? track : name == "As<ISequence>" ? root : null);
			IDocument document = Fake<IDocument>.Of((name, args) => name == "GetObject" ? root : null);

			Type modelType = typeof(PlaceItem).Assembly.GetType("TemplateEditor.PlaceHolderSelectModel", true);
			object model = Activator.CreateInstance(modelType, true);
			modelType.GetProperty("Document").SetValue(model, document);

			PlaceItem item = Assert.Single((ObservableCollection<PlaceItem>)modelType.GetProperty("VideoItems").GetValue(model));
			// "F2" formats in the current culture, so the expected text uses the same decimal
			// separator as the model, for example "3.00TB".
			Assert.Equal(3.0.ToString("F2") + "TB", item.FileSize);
		}
	}
}
