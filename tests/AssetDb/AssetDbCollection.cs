using Xunit;

namespace Tests.AssetDb
{
	/// <summary>
	/// The media database keeps one session per process, so these tests share it and run in turn.
	/// </summary>
	[CollectionDefinition("AssetDb")]
	public class AssetDbCollection : ICollectionFixture<AssetDbFixture>
	{
	}
}
