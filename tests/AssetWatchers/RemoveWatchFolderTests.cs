using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Braveren.AppFramework;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.AssetWatcherService;
using Tests.AssetDb;
using Xunit;

namespace Tests.AssetWatchers
{
	/// <summary>
	/// A watch folder the user removes, as the watch-folder editor saves its list and restarts the
	/// watcher, with the watchers joined to the running asset database as the program joins them.
	/// </summary>
	[Collection("AssetDb")]
	public class RemoveWatchFolderTests : IDisposable
	{
		private readonly AssetDbFixture _fixture;
		private readonly ExtenderManager _extenders;
		private readonly IStatistics _statistics = new Statistics();
		private readonly List<string> _folders = new List<string>();

		public RemoveWatchFolderTests(AssetDbFixture fixture)
		{
			_fixture = fixture;
			PublicInterface.Publish<IStatistics>(_statistics);
			_extenders = new ExtenderManager { Pattern = "S_SystemN.dll,S_CommandSequence.dll,S_iaf_NGEBase.dll,S_AssetWatcherService.dll,S_AssetWatchers.dll" };
			_extenders.Initialize(true);
		}

		[Fact]
		public void ARemovedFolderImportsNoMore()
		{
			IFolderWatcher watcher = (IFolderWatcher)PublicInterface.Get<IAssetWatcherService>().GetWatcherByName("watchfolders");
			watcher.TrackedEvents = FolderWatcherEvents.All;
			// The editor's list replaces what earlier starts stored.
			watcher.RemoveAllFolders();
			string kept = Watched(watcher, "KeptClips");
			string removed = Watched(watcher, "RemovedClips");
			using (ManualResetEvent scanned = new ManualResetEvent(false))
			{
				EventHandler<AssetWatcherActivityEventArgs> onActivity = (sender, e) => { if (e.Activity == AssetWatcherActivity.Scanned) scanned.Set(); };
				watcher.Activity += onActivity;
				watcher.IsEnable = true;
				watcher.IsEnable = false;
				Assert.True(scanned.WaitOne(20000));
				watcher.Activity -= onActivity;
			}

			Assert.True(watcher.RemoveFolder(removed));
			watcher.WriteFoldersToStorage();
			watcher.Start(AssetWatcherStartupMode.ScheduleScanAll);

			File.WriteAllText(Path.Combine(removed, "gone.mp4"), "media");
			File.WriteAllText(Path.Combine(kept, "movie.mp4"), "media");

			// The kept folder still takes its media; by then, and a while after, the removed one has none.
			List<DbFileRecord> found = Records(kept);
			for (Stopwatch wait = Stopwatch.StartNew(); (found.Count == 0 || found.Exists(Pending)) && wait.ElapsedMilliseconds < 20000; Thread.Sleep(200))
				found = Records(kept);
			Assert.Single(found);
			Thread.Sleep(3000);
			Assert.Empty(Records(removed));
		}

		private string Watched(IFolderWatcher watcher, string name)
		{
			string folder = Path.Combine(_fixture.DataFolder, name);
			Directory.CreateDirectory(folder);
			_folders.Add(folder);
			Assert.Equal(FolderWatcherError.None, watcher.AddFolder(folder, FolderWatcherOptions.Video | FolderWatcherOptions.AutoClean));
			return folder;
		}

		private static bool Pending(DbFileRecord record)
		{
			return (record.StatusFlags & (DbRecordStatusFlags.ImportPending | DbRecordStatusFlags.FileMetadataPending)) != 0;
		}

		private List<DbFileRecord> Records(string folder)
		{
			return _fixture.Query.Query(InFolder(folder)).ConvertAll(id => (DbFileRecord)_fixture.Query.GetDbObject(id).Record);
		}

		private static string InFolder(string folder)
		{
			return "<SELECT FIELD=\"File.Path\" CONDITION=\"PEQ\">" + folder.Replace('\\', '/') + "/</SELECT>";
		}

		public void Dispose()
		{
			// The next start finds the watcher as a first start does: no folders, not watching.
			IFolderWatcher watcher = (IFolderWatcher)PublicInterface.Get<IAssetWatcherService>().GetWatcherByName("watchfolders");
			watcher.RemoveAllFolders();
			watcher.IsEnable = true;
			watcher.WriteFoldersToStorage();
			_extenders.Shutdown();
			foreach (string folder in _folders)
				_fixture.Db.RemoveRecords(InFolder(folder));
			PublicInterface.Revoke<IStatistics>(_statistics);
		}
	}
}
