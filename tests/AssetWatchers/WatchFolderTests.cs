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
	/// Joins the system, the engine's base part (its media and document managers), the watcher
	/// service and the watchers to the running asset database through the ExtenderManager, with the
	/// usage statistics the program's start publishes.
	/// </summary>
	[Collection("AssetDb")]
	public class WatchFolderTests : IDisposable
	{
		private readonly AssetDbFixture _fixture;
		private readonly ExtenderManager _extenders;
		private readonly IStatistics _statistics = new Statistics();
		private readonly List<string> _folders = new List<string>();

		public WatchFolderTests(AssetDbFixture fixture)
		{
			_fixture = fixture;
			PublicInterface.Publish<IStatistics>(_statistics);
			_extenders = new ExtenderManager { Pattern = "S_SystemN.dll,S_CommandSequence.dll,S_iaf_NGEBase.dll,S_AssetWatcherService.dll,S_AssetWatchers.dll" };
			_extenders.Initialize(true);
		}

		[Fact]
		public void DefaultFoldersTakeTheirMediaAndAFileGoneFromThemGoesOffline()
		{
			IFolderWatcher watcher = (IFolderWatcher)PublicInterface.Get<IAssetWatcherService>().GetWatcherByName("watchfolders");
			watcher.TrackedEvents = FolderWatcherEvents.All;
			// As the program's start adds the user's video, music and picture folders.
			string videos = Watched(watcher, "Videos", FolderWatcherOptions.Video | FolderWatcherOptions.AutoClean);
			string music = Watched(watcher, "Music", FolderWatcherOptions.Music | FolderWatcherOptions.AutoClean);
			string pictures = Watched(watcher, "Pictures", FolderWatcherOptions.Still | FolderWatcherOptions.AutoClean);
			// As the watch-folder editor turns watching on: IsEnable false installs the folder watchers
			// and scans the folders; files are dropped once the scan has ended.
			using (ManualResetEvent scanned = new ManualResetEvent(false))
			{
				EventHandler<AssetWatcherActivityEventArgs> onActivity = (sender, e) => { if (e.Activity == AssetWatcherActivity.Scanned) scanned.Set(); };
				watcher.Activity += onActivity;
				watcher.IsEnable = false;
				Assert.True(scanned.WaitOne(20000));
				watcher.Activity -= onActivity;
			}

			File.WriteAllText(Path.Combine(pictures, "notes.txt"), "text");
			string clip = Path.Combine(videos, "movie.mp4");
			File.WriteAllText(clip, "media");
			string song = Path.Combine(music, "song.wav");
			File.WriteAllText(song, "media");
			string photo = Path.Combine(pictures, "photo.jpg");
			File.WriteAllText(photo, "media");

			IAssetTypeRegistry types = PublicInterface.Get<IAssetTypeRegistry>();
			DbFileRecord clipRecord = WaitForRecord(videos);
			Assert.Equal(clip, clipRecord.FullPath);
			Assert.Equal(types.GetTypeIdByName("Video"), clipRecord.AssetType);
			DbFileRecord songRecord = WaitForRecord(music);
			Assert.Equal(song, songRecord.FullPath);
			Assert.Equal(types.GetTypeIdByName("Audio"), songRecord.AssetType);
			DbFileRecord photoRecord = WaitForRecord(pictures);
			Assert.Equal(photo, photoRecord.FullPath);
			Assert.Equal(types.GetTypeIdByName("Picture"), photoRecord.AssetType);

			// Removed from the folder: the record stays, marked offline.
			File.Delete(song);
			for (Stopwatch wait = Stopwatch.StartNew(); (songRecord.StatusFlags & DbRecordStatusFlags.IsOffline) == 0 && wait.ElapsedMilliseconds < 20000; Thread.Sleep(200))
				songRecord = Records(music)[0];
			Assert.NotEqual(0, (int)(songRecord.StatusFlags & DbRecordStatusFlags.IsOffline));
		}

		/// <summary>
		/// A watch folder the user removes, as the watch-folder editor saves its list and restarts the
		/// watcher.
		/// </summary>
		[Fact]
		public void ARemovedFolderImportsNoMore()
		{
			IFolderWatcher watcher = (IFolderWatcher)PublicInterface.Get<IAssetWatcherService>().GetWatcherByName("watchfolders");
			watcher.TrackedEvents = FolderWatcherEvents.All;
			// The editor's list replaces what earlier starts stored.
			watcher.RemoveAllFolders();
			string kept = Watched(watcher, "KeptClips", FolderWatcherOptions.Video | FolderWatcherOptions.AutoClean);
			string removed = Watched(watcher, "RemovedClips", FolderWatcherOptions.Video | FolderWatcherOptions.AutoClean);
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
			WaitForRecord(kept);
			Thread.Sleep(3000);
			Assert.Empty(Records(removed));
		}

		/// <summary>
		/// The content watchers on a machine where no content is installed.
		/// </summary>
		[Fact]
		public void WithoutContentNoDefaultFolderIsWatched()
		{
			IAssetWatcherService service = PublicInterface.Get<IAssetWatcherService>();
			Assert.Empty(((IFolderWatcher)service.GetWatcherByName("overlaysfolders")).Folders);
			Assert.Empty(((IFolderWatcher)service.GetWatcherByName("AnimatedTitlesFolders")).Folders);
		}

		private string Watched(IFolderWatcher watcher, string name, FolderWatcherOptions options)
		{
			string folder = Path.Combine(_fixture.DataFolder, name);
			Directory.CreateDirectory(folder);
			_folders.Add(folder);
			Assert.Equal(FolderWatcherError.None, watcher.AddFolder(folder, options));
			return folder;
		}

		/// <summary>
		/// The one record of the folder once its import has ended.
		/// </summary>
		private DbFileRecord WaitForRecord(string folder)
		{
			List<DbFileRecord> found = Records(folder);
			for (Stopwatch wait = Stopwatch.StartNew(); (found.Count == 0 || found.Exists(Pending)) && wait.ElapsedMilliseconds < 20000; Thread.Sleep(200))
				found = Records(folder);
			Assert.Single(found);
			Assert.False(Pending(found[0]));
			return found[0];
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
			// The database serves the whole collection: the records made here go with the test.
			foreach (string folder in _folders)
				_fixture.Db.RemoveRecords(InFolder(folder));
			PublicInterface.Revoke<IStatistics>(_statistics);
		}
	}
}
