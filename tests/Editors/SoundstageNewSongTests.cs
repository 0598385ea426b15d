using System;
using System.Collections.Generic;
using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.Editors.SoundstageEditor;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Tests.AssetDb;
using Xunit;

namespace Tests.Editors
{
	/// <summary>
	/// New Song of the soundstage editor over the running asset database, to which the soundtrack
	/// providers' part adds the music library's stock song at its start.
	/// </summary>
	[Collection("AssetDb")]
	public class SoundstageNewSongTests
	{
		internal const string StockSong = "<AND><SELECT FIELD=\"DataType\" CONDITION=\"EQU\">{0}</SELECT><SELECT FIELD=\"Name\" CONDITION=\"EQU\">Classical - Bedside Lullaby</SELECT></AND>";

		readonly AssetDbFixture _fixture;

		public SoundstageNewSongTests(AssetDbFixture fixture)
		{
			_fixture = fixture;
		}

		[Fact]
		public void NewSongOpensTheStockSongThatTheProvidersAddOnce()
		{
			ExtenderManager extenders = new ExtenderManager { Pattern = SoundstageEditorTests.Parts, bCustomerReleaseBuild = true };
			extenders.Initialize(true);
			try
			{
				// As the movie editor's New Song button runs it, with the editor as its host; the
				// host opens the editor that the editor model manager gives for the data.
				object opened = null, hint = null;
				INestedObjectEditorHost host = Fake<INestedObjectEditorHost>.Of((name, args) =>
				{
					if (name != "OpenObjectEditor")
						return null;
					opened = args[0];
					hint = args[1];
					return true;
				});
				SoundstageEditorModelFactory.NewSongCommand.Execute(host);

				IDbObject song = Assert.Single(Assert.IsAssignableFrom<IList<IDbObject>>(opened));
				DbFxRecord record = Assert.IsType<DbFxRecord>(song.Record);
				Assert.Equal("Classical - Bedside Lullaby", record.DisplayName);
				Assert.Equal(SoundstageEditorTests.Provider(false).ID, record.EffectGuid);
				Assert.Equal("SoundstageNewSong", hint);

				// The editor the host opens for it loads the new song of the record's provider.
				Assert.IsType<SoundstageEditorModelFactory>(Assert.Single(PublicInterface.Get<IEditorModelManager>().GetMatchingEditors(opened, (string)hint)));
				SoundstageEditorModel model = SoundstageEditorTests.Open(opened, (string)hint);
				Assert.True(model.IsSoundstageNewSong);
				Assert.Equal("Music Library", model.ProviderName);
				Assert.Equal(3, model.Categories.Count);
				Assert.True(model.Document.GetObject(model.Document.RootObjectId).As<ISoundstageVariation>().IsNewVariation);
			}
			finally
			{
				extenders.Shutdown();
			}

			// A later start finds it there.
			extenders = new ExtenderManager { Pattern = "S_SoundstageProviders.dll" };
			extenders.Initialize(true);
			extenders.Shutdown();
			uint soundStage = PublicInterface.Get<IAssetTypeRegistry>().GetTypeIdByName("SoundStage");
			Assert.Single(_fixture.Query.Query(string.Format(StockSong, soundStage)));
		}
	}
}
