using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.AssetWatcherService;
using StatusFlags = Braveren.TaltaNia.AssetDb.DbRecordStatusFlags;

namespace Braveren.TaltaNia.AssetWatcherService
	{
	#region Debug helper functions
	internal class Dbg
		{
		public static void Traceln(string msg)
			{
			ResDebug.wPrintf(DebugType.Service, DebugLevel.Verbose, "DbThumbnailCreator: " + msg + "\n");
			}
		}
	#endregion

	/// <summary>
	/// This class provides a registration for startup of the ThumbnailCreator.
	/// </summary>
	public class DbThumbnailCreatorRegistration : ExtenderRegistration
		{
		private static string[] dependon = new string[] {"ICache", "IAssetDb"};
		private static string[] publish = new string[] {"IDbThumbnailCreator"};

		public override Error GetDependencies(out string[] depending, out string[] publishing)
			{
			depending = dependon;
			publishing = publish;
			return Error.Ok;
			}
		
		public override Error Init()
			{
			// Publish our newly started instance
			PublicInterface.Publish<IDbThumbnailCreator>(DbThumbnailCreator.Instance);
			return Error.Ok;
			}

		public override Error ShutDown()
			{
			// Returns at once if Start was never called.
			DbThumbnailCreator.Instance.ShutDown();
			return Error.Ok;
			}
		}
		
	/// <summary>
	/// Item that implements <see cref="ICacheDataTarget"/>.
	/// It is used to persuade the cache mechanism to 'cache' bitmaps, e.g.
	/// thumbnails.
	/// The cache mechanism requires a data provider and a data consumer.
	/// </summary>
	internal class DummyThumbnail : ICacheDataTarget
	{
		#region ICacheDataTarget Members

		public CacheItemCreationHints CreationHints
		{
			get { return CacheItemCreationHints.None; }
		}

		public bool NotifyNewRequest(ICacheRequest request)
		{
			return true;
		}

		public bool Create(ICacheRequest request, byte[] pixels, object bufferDesc)
		{
			return true;
		}

		public bool Create(ICacheRequest request, IntPtr pixels, object bufferDesc)
		{
			return true;
		}

		#endregion
	}

	/// <summary>
	/// Singleton with one lowest-priority background thread, woken by database change events and
	/// paused or resumed by the user activity timer.
	/// </summary>
	public class DbThumbnailCreator: IDbThumbnailCreator, IPublicInterface
		{	
		#region Access to singleton instance

		private static DbThumbnailCreator _instance;

		internal static DbThumbnailCreator Instance
			{
			get
				{
				if (_instance == null)
					{
					_instance = new DbThumbnailCreator();
					}
				return _instance;
				}
			}

		#endregion

		#region IPublicInterface Members

		public string Description
			{
			get
				{
				return "DbThumbnailCreator";
				}
			}

		#endregion

		#region Construction / shutdown

		AutoResetEvent _resumeEvent	= new AutoResetEvent(false);
		AutoResetEvent _shutDownEvent	= new AutoResetEvent(false);
		int _initialDelaySec;

		Thread _creatorThread = null;
		Queue<UInt32> _newRecordsQueue = new Queue<UInt32>();

		IAssetDbQuery  _assetDbQuery;
		ICache _thumbnailCache;
		DummyThumbnail _dummyThumbnail;
		
		bool _alive = false;
		bool _running = false;
		bool _suspendedByUserActivity = false;
		System.Threading.Timer _userActivityTimer;
		IStatistics _statistics;

		const int ACTIVITY_HOLDOFF_TIME_MS = 1000;
		const int ACTIVITY_RESUME_TIME_MS = 20000;
		const int PENDING_ITEMS_HOLDOFF_TIME_MS = 20000;



		/// <summary>
		/// Constructor is private because we have a singleton instance.
		/// </summary>
		private DbThumbnailCreator()
		{
			_assetDbQuery = PublicInterface.Get<IAssetDbQuery>();
			_thumbnailCache = Caches.ThumbnailCache;
			// Its Create methods accept and discard the pixels, so requesting through it only
			// makes the cache build the thumbnail.
			_dummyThumbnail = new DummyThumbnail();			// Never installed in cache, we only
															// want to request thumbnails!
			_statistics = PublicInterface.Get<IStatistics>();
		}

		/// <summary>
		/// Starts the creator.
		/// </summary>
		public void Start(int initialDelaySec)
			{
			_initialDelaySec = initialDelaySec;
			_running = false;
			// Replacing the queue drops any records queued before Start.
			_newRecordsQueue = new Queue<UInt32>();
		
			// Watch the DB for changes and unresolved thumbnails
			_assetDbQuery.AssetDbChanged += OnAssetDbChanged;

			// A second Start keeps the existing thread.
			if (_creatorThread == null)
				{
				_creatorThread = new Thread(OnThreadStart);
				_creatorThread.IsBackground = true;
				_creatorThread.Priority = ThreadPriority.Lowest;
				_alive = true;
				_creatorThread.Start();
				}

			// Setup the timer that checks user activity
			_userActivityTimer = new System.Threading.Timer(OnUserActivityTimerTick, null, 
				ACTIVITY_HOLDOFF_TIME_MS, ACTIVITY_HOLDOFF_TIME_MS);
			}

		/// <summary>
		/// Suspends the creator.
		/// </summary>
		public void Suspend()
			{
			_running = false;
			}

		private void Resume()
			{
			_running = true;
			_resumeEvent.Set();
			}

		/// <summary>
		/// Shuts down the creator.
		/// Only called by Registration.
		/// </summary>
		public void ShutDown()
			{
			if (_creatorThread == null)
				{
				return;
				}
		
			// Signal Thread to die, wake it up if it waits for resume
			_alive = false;
			_shutDownEvent.Set();
			if (!_running)
				{
				// Resume sets _resumeEvent, so a thread blocked waiting to resume wakes, sees
				// _alive false and leaves its loop.
				Resume();
				}
		
			// Give the thread some time to shut itself down...
			_creatorThread.Join(5000);
			//...and forget all
			_creatorThread = null;
			// Unsubscribes after the thread has ended or the 5 second join has run out.
			_assetDbQuery.AssetDbChanged -= OnAssetDbChanged;
			}

		#endregion

		#region Thread

		void OnAssetDbChanged(object sender, AssetDbChangedEventArgs e)
			{
			if (e.Action != AssetDbChangedAction.RefsResolved)
				{
				return;
				}
		
			// Put new Assets to the queue
			lock (_newRecordsQueue)
				{
				foreach (uint recordId in e.RecordIds)
					{
					_newRecordsQueue.Enqueue(recordId);
					}
				}
		
			// While paused by user activity, new records only wait in the queue; the activity
			// timer resumes the thread later.
			if (!_running && !_suspendedByUserActivity)
				{
				Resume();
				}
			}

		/// <summary>
		/// This is the main thread procedure
		/// </summary>
		void OnThreadStart()
			{
			Dbg.Traceln("thread started (waiting)");
		
			while (_alive)
				{
				if (!_running)
					{
					_resumeEvent.WaitOne();
					}

				// Waiting on the shutdown event rather than sleeping lets ShutDown end this delay
				// early; an initialDelaySec of 30 waits up to 30000 ms.
				Dbg.Traceln("Sleeping " + _initialDelaySec + " seconds");
				// Before the requests, we wait the initial delay.
				// This allows for all initial 'immediate' requests to be serviced:
				// Of course all these immediate requests can be satisfied by one single
				// one being satisfied.
				_shutDownEvent.WaitOne(_initialDelaySec*1000, false);

				DateTime start = DateTime.Now;
		
				if (_assetDbQuery.IsRunning)
					{
					// This can take a while, so the main thread do not have to wait
					// for this initialization.
					RequestThumbnails();
					}

				TimeSpan elapsed = DateTime.Now.Subtract(start);
				Dbg.Traceln((int)elapsed.TotalSeconds + " seconds for all thumbnail requests");
		
				// Clearing _running makes the next loop iteration block until Resume. Records
				// queued during the pass were already handled, because WorkDownQueue runs until
				// the queue is empty.
				Suspend();
				}
		
			Dbg.Traceln("shutting down");
			}

		void RequestThumbnails()
			{
			Dbg.Traceln("Requesting thumbnails; queue currently holds " + _newRecordsQueue.Count + " DB entries");
		
			List<UInt32> pendingItems = null;
			// Placeholder records are re-queued after a 20 second pause and the loop repeats until
			// a pass finds none. A record that stays a placeholder is therefore retried every 20
			// seconds for as long as it stays one.
			do
				{
				pendingItems = WorkDownQueue();
				if (!_alive)
					{
					return;		// shutting down, must leave
					}
				if (pendingItems.Count > 0)
					{
					Dbg.Traceln(string.Format("{0} pending items. Waiting {1} seconds...", pendingItems.Count, PENDING_ITEMS_HOLDOFF_TIME_MS/1000.0));
					System.Threading.Thread.Sleep(PENDING_ITEMS_HOLDOFF_TIME_MS);
					lock (_newRecordsQueue)
						{
						foreach (UInt32 id in pendingItems)
							{
							_newRecordsQueue.Enqueue(id);
							}
						}
					}
				}
			while (pendingItems.Count > 0);
			}

		/// <summary>
		/// Requests thumbnails for queued records and returns the ids that are still placeholders.
		/// Stops early when shutting down.
		/// </summary>
		List<uint> WorkDownQueue()
			{
			List<uint> pendingItems = new List<uint>();

			int nRequestsCompleted = 0;                  // count of requested thumbnails for Trace
			while (_newRecordsQueue.Count > 0)
				{
				UInt32 recordId;
				lock (_newRecordsQueue)
					{
					recordId = _newRecordsQueue.Dequeue();
					}

				if (!_running)
					{
					// Suspend after each new item: If going into suspend mode since
					// we have peak load on the database, the resume after a while
					// will see these remaining items and continue.
					_resumeEvent.WaitOne();
					}

				// A record dequeued just before shutdown is dropped without being requested.
				if (!_alive)
					{
					// shutting down, terminate this thread
					break;
					}

				IDbObject obj = _assetDbQuery.GetDbObject(recordId);
				if (obj != null)
					{
					DbRecord record = obj.Record;
					// Placeholders are not requested now; they are returned to the caller for a
					// later retry.
					if ((record.StatusFlags & StatusFlags.ErrPlaceHolder) != 0)
						{
						pendingItems.Add(record.Id);
						}
					else if ((obj.Record.StatusFlags 
						& (StatusFlags.Master | StatusFlags.Video | StatusFlags.Audio | StatusFlags.Graphic | StatusFlags.InfoPlaylist)) != 0)
						{
						// For some notion 'unknown' files blow up the job queue.
						// So we must make sure that only meaningful thumbnails are created!
						ImageParameters imageParams = new ImageParameters();
						imageParams.Width  = 64u;	// ignored except size is 0
						imageParams.Height = 64u;	// ignored except size is 0
			
						// This is pretty much the same exercise as in ExDMIconCache.cpp, where
						// the UI is asking for icons!
						try
							{
							((IImageSource)obj).GetImage(_dummyThumbnail, imageParams, ThumbnailRequestOptions.Cache, null);
							nRequestsCompleted++;
							}
						catch (Exception)
							{
							// We can't do anything about that, if the image is broken. So we will
							// silently botch the dog ...
							}
						}
					}
				if ((nRequestsCompleted % 100) == 0)
					{
					Dbg.Traceln(nRequestsCompleted + " thumbnails requested ...");
					}
				}

			return pendingItems;
			}

		private void OnUserActivityTimerTick(object state)
			{
			double relativeTime = _statistics.GetLastActivity(ActivityType.ObjectLoad);
			// The timer ticks every 1000 ms. Activity within the last 1000 ms suspends the
			// creator, but it only resumes once the idle time exceeds 20000 ms. A value in between
			// leaves the state unchanged, so short pauses in user activity do not toggle the
			// thread.
			if (relativeTime < ACTIVITY_HOLDOFF_TIME_MS)
				{
				if (!_suspendedByUserActivity)
					{
					Dbg.Traceln(String.Format("Suspending due to user activity ({0})", relativeTime));
					_suspendedByUserActivity = true;
					Suspend();
					}
				}
			else if ((relativeTime > ACTIVITY_RESUME_TIME_MS) )
				{
				if (_suspendedByUserActivity)
					{
					Dbg.Traceln(String.Format("Resuming due to user inactivity ({0})", relativeTime));
					_suspendedByUserActivity = false;
					Resume();
					}
				}
			}

		#endregion
		}
	}
