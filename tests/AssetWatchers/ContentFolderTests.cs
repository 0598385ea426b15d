using System;
using Braveren.AppFramework;
using Braveren.TaltaNia.AssetWatcherService;
using Tests.AssetDb;
using Xunit;

namespace Tests.AssetWatchers
{
	/// <summary>
	/// The content watchers as the program's start joins them, on a machine where no content is
	/// installed.
	/// </summary>
	[Collection("AssetDb")]
	public class ContentFolderTests : IDisposable
	{
		private readonly ExtenderManager _extenders;
		private readonly IStatistics _statistics = new Statistics();

		public ContentFolderTests(AssetDbFixture fixture)
		{
			PublicInterface.Publish<IStatistics>(_statistics);
			_extenders = new ExtenderManager { Pattern = "S_SystemN.dll,S_CommandSequence.dll,S_iaf_NGEBase.dll,S_AssetWatcherService.dll,S_AssetWatchers.dll" };
			_extenders.Initialize(true);
		}

		[Fact]
		public void WithoutContentNoDefaultFolderIsWatched()
		{
			IAssetWatcherService service = PublicInterface.Get<IAssetWatcherService>();
			Assert.Empty(((IFolderWatcher)service.GetWatcherByName("overlaysfolders")).Folders);
			Assert.Empty(((IFolderWatcher)service.GetWatcherByName("AnimatedTitlesFolders")).Folders);
		}

		public void Dispose()
		{
			_extenders.Shutdown();
			PublicInterface.Revoke<IStatistics>(_statistics);
		}
	}
}
