/*
 * Checks the asset type registry published through PublicInterface. Built-in types are found by
 * name and carry their Fx flag, and unknown names give id 0. A newly registered type's file-name
 * predicate then classifies files.
 */
using Braveren.AppFramework;
using Braveren.TaltaNia.AssetDb;
using Xunit;

namespace Tests.AssetDb
{
	[Collection("AssetDb")]
	public class AssetTypeRegistryTests
	{
		/// <summary>
		/// The fixture is not used in the body; taking it ties these tests to the shared AssetDb
		/// collection fixture.
		/// </summary>
		public AssetTypeRegistryTests(AssetDbFixture fixture)
		{
		}

		[Fact]
		public void TypesAreRegisteredOnceAndMatchFileNames()
		{
			IAssetTypeRegistry registry = PublicInterface.Get<IAssetTypeRegistry>();
			Assert.Equal(3u, registry.GetTypeIdByName("Video"));
			Assert.True(registry.IsFxAsset(registry.GetTypeIdByName("Transition")));
			Assert.False(registry.IsFxAsset(registry.GetTypeIdByName("Audio")));
			Assert.Equal(0u, registry.GetTypeIdByName("NoSuchType"));

			uint overlay = registry.RegisterAssetType("TestOverlay", AssetTypeOption.Fx, name => name.EndsWith(".ovl"));
			// Newly registered types are expected to get ids of 15 or above.
			Assert.True(overlay >= 15);
			// Registering the same name again returns the first id, even with different options,
			// instead of adding a second type.
			Assert.Equal(overlay, registry.RegisterAssetType("TestOverlay", AssetTypeOption.Fx | AssetTypeOption.DbObject, name => name.EndsWith(".ovl")));
			Assert.Equal("TestOverlay", registry.GetTypeNameById(overlay));
			Assert.Contains(overlay, registry.FxAssetTypeIds);
			Assert.Equal(overlay, registry.MatchFileName("stars.ovl"));
			Assert.Equal(0u, registry.MatchFileName("stars.mp4"));
		}
	}
}
