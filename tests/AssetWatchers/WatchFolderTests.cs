using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.AssetWatcherService;
using Tests.AssetDb;
using Xunit;

namespace Tests.AssetWatchers
{
	/// <summary>
	/// Joins the watcher service and the watchers to the running asset database through the
	/// ExtenderManager; the engine's media and document managers and the usage statistics are not
	/// in the build, so they answer with nothing.
	/// </summary>
	[Collection("AssetDb")]
	public class WatchFolderTests : IDisposable
	{
		private readonly AssetDbFixture _fixture;
		private readonly ExtenderManager _extenders;
		private readonly IMediaManager _media = Absent<IMediaManager>();
		private readonly IDocumentManager _documents = Absent<IDocumentManager>();
		private readonly IStatistics _statistics = Absent<IStatistics>();

		public WatchFolderTests(AssetDbFixture fixture)
		{
			_fixture = fixture;
			PublicInterface.Publish<IMediaManager>(_media);
			PublicInterface.Publish<IDocumentManager>(_documents);
			PublicInterface.Publish<IStatistics>(_statistics);
			_extenders = new ExtenderManager { Pattern = "S_AssetWatcherService.dll,S_AssetWatchers.dll" };
			_extenders.Initialize(true);
		}

		[Fact]
		public void FileAppearingInWatchedFolderReachesTheDbAndGoesOfflineWhenRemoved()
		{
			PublicInterface.Get<IAssetTypeRegistry>().RegisterAssetType("WatchedClip", AssetTypeOption.Media, name => name.EndsWith(".wclip"));
			string folder = Path.Combine(_fixture.DataFolder, "Watched");
			Directory.CreateDirectory(folder);
			IFolderWatcher watcher = (IFolderWatcher)PublicInterface.Get<IAssetWatcherService>().GetWatcherByName("watchfolders");
			watcher.TrackedEvents = FolderWatcherEvents.All;
			Assert.Equal(FolderWatcherError.None, watcher.AddFolder(folder, FolderWatcherOptions.ScanRecursive | FolderWatcherOptions.WatchAllMediaFiles));
			// As the watch-folder editor turns watching on: IsEnable false installs the folder watchers.
			watcher.IsEnable = false;

			string file = Path.Combine(folder, "arrival.wclip");
			File.WriteAllText(file, "media");
			string query = "<SELECT FIELD=\"File.Path\" CONDITION=\"PEQ\">" + folder.Replace('\\', '/') + "/</SELECT>";
			List<uint> found = new List<uint>();
			for (Stopwatch wait = Stopwatch.StartNew(); found.Count == 0 && wait.ElapsedMilliseconds < 20000; Thread.Sleep(200))
				found = _fixture.Query.Query(query);

			Assert.Single(found);
			DbFileRecord record = (DbFileRecord)_fixture.Query.GetDbObject(found[0]).Record;
			Assert.Equal(file, record.FullPath);
			Assert.Equal(0, (int)(record.StatusFlags & (DbRecordStatusFlags.ImportPending | DbRecordStatusFlags.FileMetadataPending)));

			// Removed from the folder: the record stays, marked offline.
			File.Delete(file);
			for (Stopwatch wait = Stopwatch.StartNew(); (record.StatusFlags & DbRecordStatusFlags.IsOffline) == 0 && wait.ElapsedMilliseconds < 20000; Thread.Sleep(200))
				record = (DbFileRecord)_fixture.Query.GetDbObject(found[0]).Record;
			Assert.NotEqual(0, (int)(record.StatusFlags & DbRecordStatusFlags.IsOffline));
		}

		public void Dispose()
		{
			_extenders.Shutdown();
			PublicInterface.Revoke<IMediaManager>(_media);
			PublicInterface.Revoke<IDocumentManager>(_documents);
			PublicInterface.Revoke<IStatistics>(_statistics);
		}

		/// <summary>
		/// A service that is not there: every call answers the return type's default.
		/// </summary>
		private static T Absent<T>()
		{
			return (T)new AbsentService(typeof(T)).GetTransparentProxy();
		}

		private class AbsentService : RealProxy
		{
			public AbsentService(Type type) : base(type)
			{
			}

			public override IMessage Invoke(IMessage msg)
			{
				IMethodCallMessage call = (IMethodCallMessage)msg;
				Type returned = ((System.Reflection.MethodInfo)call.MethodBase).ReturnType;
				object value = returned.IsValueType && returned != typeof(void) ? Activator.CreateInstance(returned) : null;
				return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
			}
		}
	}
}
