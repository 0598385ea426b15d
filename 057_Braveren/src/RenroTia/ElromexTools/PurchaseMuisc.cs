/*
 * Manages purchasable music from two catalog providers and mirrors it into the asset database.
 * Records flagged ThirdParty are served by _purchaseTSM, and records flagged ThirdParty2 by
 * _purchaseMuserk. Init resolves the database and settings interfaces and sets the static download
 * folders. Start then runs a low-priority thread that reads each provider's catalog nodes, imports
 * unknown items as records, and queues them for a second thread that fetches thumbnails. Purchase,
 * preview download and restore pick the provider from a record's flags, and once the file exists
 * on disk they point the record at it.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia.AssetWatcherService;
using Braveren.TaltaNia.AssetDb;

using IPPCS;


namespace Braveren.RenroTia.ElromexTools
{
	/// <summary>
	/// Pairs a catalog item with the database record id it was imported as. AddView queues it and
	/// the thumbnail thread consumes it: the thumbnail URL comes from Item, and the record to
	/// update is looked up again by RecordID.
	/// </summary>
	internal struct ThumbnailInfo
	{
		private IPP_Item  _item;
		private uint _recordID;

		public ThumbnailInfo(IPP_Item item, uint id)
		{
			_item = item;
			_recordID = id;
		}

		public IPP_Item Item
		{
			get
			{
				return _item;
			}
		}

		public uint RecordID
		{
			get
			{
				return _recordID;
			}
		}
	}
	
		

	/// <summary>
	/// Runs as an extender. GetDependencies reports the interfaces it depends on and publishes, and
	/// Init publishes this instance as IPurchaseMusicManager.
	/// </summary>
	public class PurchaseMusicManager : ExtenderRegistration, IPurchaseMusicManager
	{
		/// <summary>
		/// Returned by GetDependencies as the interface names this extender depends on; publish
		/// lists what it provides.
		/// </summary>
		private static string[] dependon = 
		{
			"IAssetPurchaseMusicDbAccess",
			"IAssetTypeRegistry",
			"ISettings"
		};
		private static string[] publish =
		{
			"IPurchaseMusicManager"
		};

		/// <summary>
		/// Gates creation of _purchaseTSM in CheckPurchaseState and the ThirdParty branches of
		/// SetMusicEULA and UpdatePurchaseMusic; _muserkEnable does the same for ThirdParty2.
		/// </summary>
		private bool _tSMEnable = false;
		private bool _muserkEnable = false;
		
		/// <summary>
		/// Set by SetPurchaseRecordID to the last updated record id when the source is
		/// "PurchasedButton" or "Export". For every other source it is put back to the all-ones
		/// value it starts with.
		/// </summary>
		public static uint   PurchaseRecordID = 0xffffffff;
		/// <summary>
		/// Prepended by TranslateString to build translation ids; for example "Jazz" is looked up
		/// as "TSM_Jazz".
		/// </summary>
		public static string KeyPrefix        = "TSM_";
		
		/// <summary>
		/// Queue shared by the catalog thread (AddView) and the thumbnail thread (DownloadView);
		/// both lock on the list itself. It stays null until UpdatePurchaseMusic creates it, just
		/// before the thumbnail thread starts.
		/// </summary>
		private List<ThumbnailInfo>                   _downloadItems;
		private Thread                                _viewThread;

		private PurchaseableMusicBase                 _purchaseBase;
		private PurchaseableTripleScoopMusic          _purchaseTSM;
		private PurchaseableMuserkMusic               _purchaseMuserk;

		private uint                                  _audioId;
		private IAssetTypeRegistry                    _assetTypeRegistry;
		private IAssetPurchaseMusicDbAccess           _dbPurchaseMusicAccess;
		private IAssetDbQuery                         _dbQuery;
		private ISettings                             _settings;
		private Thread                                _UpdateThread;
		/// <summary>
		/// Set by ShutDown; DownloadView checks it on every loop pass and exits once it is true.
		/// </summary>
		private bool                                  _shutDown;

		public string Description
		{
			get
			{
				return "PurchaseMusicManager";
			}
		}
		
		public bool TSMEnable
		{
			get
			{
				return _tSMEnable;
			}

			set
			{
				_tSMEnable = value;
			}
		}
		
		public bool MuserkEnable
		{
			get
			{
				return _muserkEnable;
			}

			set
			{
				_muserkEnable = value;
			}
		}
		
		/// <summary>
		/// CheckPurchaseState runs first so _purchaseBase exists. The two path setters come last
		/// because both do nothing while _settings is null.
		/// </summary>
		public void InitManager()
		{
			CheckPurchaseState();
			_dbPurchaseMusicAccess = PublicInterface.Get<IAssetPurchaseMusicDbAccess>();
			_assetTypeRegistry = PublicInterface.Get<IAssetTypeRegistry>();
			_audioId = _assetTypeRegistry.GetTypeIdByName("Audio");
			_settings = PublicInterface.Get<ISettings>();
			_dbQuery = PublicInterface.Get<IAssetDbQuery>();

			SetDownloadThumbnailPath();
			SetDownloadMusicPath();
		}

		/// <summary>
		/// Downloads the preview file for a record. ThirdParty is tested before ThirdParty2, so a
		/// record carrying both flags goes to _purchaseTSM. An unknown record, or one with neither
		/// flag, returns false.
		/// </summary>
		public bool DownLoadMusic(uint recordID)
		{
			CheckPurchaseState();
			IDbObject  dbObject = _dbQuery.GetDbObject(recordID);
			if (dbObject != null && dbObject.Record != null)
			{
				if ((dbObject.Record.StatusFlags & DbRecordStatusFlags.ThirdParty) != 0)
				{
					return DownLoadMusic(dbObject.Record, _purchaseTSM, PurchaseableTripleScoopMusic.DownloadMusicPath, PurchaseableMusicBase.PreviewURLKey);
				}
				else if ((dbObject.Record.StatusFlags & DbRecordStatusFlags.ThirdParty2) != 0)
				{
					return DownLoadMusic(dbObject.Record, _purchaseMuserk, PurchaseableMuserkMusic.DownloadMusicPath, PurchaseableMusicBase.PreviewURLKey);
				}
			}
			return false;
		}

		/// <summary>
		/// Treats each restored entry whose value equals DownloadURLKey as a purchase id. If no
		/// record exists for that id yet, only the matching item in the ThirdParty2 catalog is
		/// imported (specifyID with targetID). Any records then found are pointed at the downloaded
		/// file as purchased, with refresh requested.
		/// </summary>
		public void UpdateRestore()
		{
			SortedList<string, string> metadatakeyvalue = PurchaseItem.GetRestoredList();
			if (metadatakeyvalue != null)
			{
				foreach (KeyValuePair<string, string> kv in metadatakeyvalue)
				{
					if (kv.Value == PurchaseableMusicBase.DownloadURLKey)
					{
						if (!_dbPurchaseMusicAccess.FindRecord(kv.Key))
						{
							List<string> tsmNodes = _purchaseMuserk.GetNodeIDs(PurchaseableMuserkMusic.MuserkName);
							CheckNodeList(tsmNodes, DbRecordStatusFlags.ThirdParty2, true,true,kv.Key);
						}
						
						if (_dbPurchaseMusicAccess.FindRecord(kv.Key))
						{
							List<IDbObject> records = _dbPurchaseMusicAccess.GetRecords(kv.Key);
							if (records != null)
							{
								// Only the first record's flags choose the provider; UpdateItem
								// then updates every record with this purchase id.
								if ((records[0].Record.StatusFlags & DbRecordStatusFlags.ThirdParty) != 0)
								{
									string url = GetURL(kv.Key, PurchaseableMusicBase.DownloadURLKey, _purchaseTSM);
									string path = PurchaseableTripleScoopMusic.DownloadMusicPath + GetFileName(url);
									UpdateItem(records, path, "ReStore", true, true);
								}
								else if ((records[0].Record.StatusFlags & DbRecordStatusFlags.ThirdParty2) != 0)
								{
									string url = GetURL(kv.Key, PurchaseableMusicBase.DownloadURLKey, _purchaseMuserk);
									string path = PurchaseableMuserkMusic.DownloadMusicPath + GetFileName(url);
									UpdateItem(records, path, "ReStore", true, true);
								}
							}    
							
						}
					}
				}
			}
		}
		
		/// <summary>
		/// For example, trackName "purchaseItem" with items "A" and "B" is tracked as
		/// "purchaseItem:{{A}{B}}". Type 1 maps to License and any other value to Preview.
		/// </summary>
		public void TrackUserAction(string trackName, List<string> trackItems, uint type, string extraInfo = null)
		{
			CheckPurchaseState();
			string trackItemName = GetTrackingItemName(trackName, trackItems);
			IPP_UserActionType actionType = GetUserActionType(type);
			_purchaseBase.TrackUserAction(trackItemName, actionType, extraInfo);
		}
			
		/// <summary>
		/// Same as the overload above, but the track name is passed on unchanged instead of being
		/// built from an item list.
		/// </summary>
		public void TrackUserAction(string trackName, uint type, string extraInfo = null)
		{
			CheckPurchaseState();
			_purchaseBase.TrackUserAction(trackName, GetUserActionType(type), extraInfo);
		}

		#region ExtenderRegistration methods

		public override Error GetDependencies(out string[] depending, out string[] publishing)
		{
			depending = dependon;
			publishing = publish;
			return Error.Success;
		}
		
		/// <summary>
		/// Interfaces are resolved before publishing, so an extender that fetches
		/// IPurchaseMusicManager gets a usable manager. The background catalog scan is not started
		/// here; Start does that.
		/// </summary>
		public override Error Init()
		{
			InitManager();
			PublicInterface.Publish<IPurchaseMusicManager>(this);
			return Error.Success;
		}
		
		/// <summary>
		/// Only raises the flag; neither worker thread is joined. Both are background threads, and
		/// only the thumbnail loop reads _shutDown.
		/// </summary>
		public override Error ShutDown()
		{
			_shutDown = true;
			return base.ShutDown();
		}

		#endregion
						
		/// <summary>
		/// Downloads the preview into path, then derives the local name from the last segment of
		/// the URL stored under URLKey. Every record with the purchase id is updated as not
		/// purchased. The "Timeline" source puts PurchaseRecordID back to its default.
		/// </summary>
		private bool DownLoadMusic(DbRecord record, PurchaseableMusicBase purchase, string  path, string URLKey)
		{
			if (purchase.DownloadPreviewItem(record.PurchasedID, false, path))
			{
				string url = GetURL(record.PurchasedID, URLKey, purchase);
				string filePath = path + GetFileName(url);
				List<IDbObject> records = _dbPurchaseMusicAccess.GetRecords(record.PurchasedID);
				UpdateItem(records, filePath, "Timeline", false, false);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Creates provider objects on first need: _purchaseBase always, each provider only while
		/// its enable flag is true. Once created, a provider object is kept even if its flag is
		/// later cleared.
		/// </summary>
		private void CheckPurchaseState()
		{
			if (_purchaseBase == null)
			{
				_purchaseBase = new PurchaseableMusicBase();
			}
			
			if (_tSMEnable && _purchaseTSM == null)
			{
				_purchaseTSM = new PurchaseableTripleScoopMusic();
			}
			
			 if (_muserkEnable && _purchaseMuserk == null)
			{
				_purchaseMuserk = new PurchaseableMuserkMusic();
			}
		}
		
		/// <summary>
		/// Appends a per-provider subfolder, with a trailing backslash, directly to the expanded
		/// documents path and turns forward slashes into backslashes. The expansion must therefore
		/// end in a separator for this to yield a subfolder. When the expansion is empty, the
		/// provider path is left as it was.
		/// </summary>
		private void SetDownloadThumbnailPath()
		{
			if (_settings != null)
			{
				string thumbnailDirectory = _settings.ExpandSymbolicPath("?{AllDocuments}");
				if (!string.IsNullOrEmpty(thumbnailDirectory))
				{
					thumbnailDirectory = thumbnailDirectory + "Triple Scoop Music\\";
					thumbnailDirectory = thumbnailDirectory.Replace("/", "\\");
					PurchaseableTripleScoopMusic.DownloadThumbnailPath = thumbnailDirectory;
				}
				
				thumbnailDirectory = _settings.ExpandSymbolicPath("?{AllDocuments}");
				if (!string.IsNullOrEmpty(thumbnailDirectory))
				{
					thumbnailDirectory = thumbnailDirectory + "Muserk Music\\";
					thumbnailDirectory = thumbnailDirectory.Replace("/", "\\");
					PurchaseableMuserkMusic.DownloadThumbnailPath = thumbnailDirectory;
				}
			}
		}

	    /// <summary>
	    /// Same scheme as the thumbnail folders but based on the music path. File names are later
	    /// appended straight onto these paths, so the trailing backslash is required.
	    /// </summary>
	    private void SetDownloadMusicPath()
	    {
		    if (_settings != null)
			{
				string musicDirectory = _settings.ExpandSymbolicPath("?{AllMusic}");
				if (!string.IsNullOrEmpty(musicDirectory))
				{
					musicDirectory = musicDirectory + "Triple Scoop Music\\";
					musicDirectory = musicDirectory.Replace("/", "\\");
					PurchaseableTripleScoopMusic.DownloadMusicPath = musicDirectory;
				}
				
				musicDirectory = _settings.ExpandSymbolicPath("?{AllMusic}");
				if (!string.IsNullOrEmpty(musicDirectory))
				{
					musicDirectory = musicDirectory + "Muserk Music\\";
					musicDirectory = musicDirectory.Replace("/", "\\");
					PurchaseableMuserkMusic.DownloadMusicPath = musicDirectory;
				}
			}
	    }
	    
	    /// <summary>
	    /// Must follow Init, because the scan uses the database interfaces resolved there. Being a
	    /// background thread, it does not keep the process alive, and lowest priority keeps the
	    /// catalog scan from competing with the UI.
	    /// </summary>
	    public void Start()
	    {
	        _UpdateThread = new Thread(UpdatePurchaseMusic);
	        _UpdateThread.IsBackground = true;
	        _UpdateThread.Priority = ThreadPriority.Lowest;
	        _UpdateThread.Name = "Update Purchase Music";
	        _UpdateThread.SetApartmentState(ApartmentState.STA);
	        _UpdateThread.Start();
	    }

		/// <summary>
		/// Returns the text after the last '/', so "a/b/song.mp3" gives "song.mp3". A URL with no
		/// slash is returned whole, and a trailing slash gives an empty name.
		/// </summary>
		private string GetFileName(string url)
		{
			if (string.IsNullOrEmpty(url))
				return string.Empty;

			string[] splits = url.Split(new char[] { '/' });
			if (splits.Length > 0)
				return splits[splits.Length - 1];
			return string.Empty;
		}
		
		private void SetPurchaseRecordID(uint recordID, string source)
		{
			//Refresh Timeline
			if (source != null && 
				(source.Equals("PurchasedButton") || source.Equals("Export")))
			{
				PurchaseRecordID = recordID;
			}
			else
			{
				PurchaseRecordID = 0xffffffff;
			}
		}
		
		/// <summary>
		/// Returns an empty string when the provider has no such item. The file path then becomes
		/// just the folder, File.Exists is false for a folder, and UpdateItem changes nothing.
		/// </summary>
		private string GetURL(string purchaseId, string key, PurchaseableMusicBase purchase)
		{
			CheckPurchaseState();
			IPP_Item item = purchase.GetItem(purchaseId);
			if (item != null)
			{
				return purchase.GetMetadataValue(item, key);
			}
			return string.Empty;
		}

		/// <summary>
		/// Updates only records that PurchaseMusicItem.Create accepts, and only when the file is
		/// already on disk. PurchaseRecordID and JalreVia.IsNeedRefresh are set before each
		/// UpdateRecord call, so with several records PurchaseRecordID ends as the last one's id.
		/// </summary>
		private void UpdateItem(List<IDbObject> items, string filePath, string source, bool isRefresh, bool isPurchased)
		{
			if (items == null) return;
			
			foreach (var item in items)
			{
				if (PurchaseMusicItem.Create(item) != null)
				{
					if (File.Exists(filePath))
					{
						DbRecord record = item.Record;
						//Refresh Timeline
						SetPurchaseRecordID(item.Record.Id, source);
						JalreVia.IsNeedRefresh = isRefresh;
						_dbPurchaseMusicAccess.UpdateRecord(filePath, isPurchased, ref record);
					}
				}
			}
		}
		
		/// <summary>
		/// Tracks a preview action named "purchaseItem:{{id}}" for the record's purchase id, with
		/// timeline UI state as the extra info.
		/// </summary>
		private void DownLoadTrackUserAction(IDbObject dbObject)
		{
			if ( dbObject != null &&
				dbObject.Record != null)
			{
				List<string> items = new List<string>();
				items.Add(dbObject.Record.PurchasedID);
				TrackUserAction("purchaseItem", items, 0, "UIState=timeline");
			}
		}

		/// <summary>
		/// A null list gives "name:onSave", and an empty list gives "name:{}".
		/// </summary>
		private string GetTrackingItemName(string trackName, List<string> trackItems)
		{
			if (trackItems == null)
			{
				return trackName + ":onSave";
			}
			
			string trackItemName = string.Empty;
			foreach (var item in trackItems)
			{
				trackItemName = trackItemName + "{" + item + "}";
			}
			return trackName + ":{"+ trackItemName +"}";
		}

		/// <summary>
		/// Only 1 means License; 0 and every unknown value fall back to Preview.
		/// </summary>
		private IPP_UserActionType GetUserActionType(uint type)
		{
			switch (type)
			{
				case 0:
					return IPP_UserActionType.IPP_UserAction_Preview;
				case 1:
					return IPP_UserActionType.IPP_UserAction_License;
				default:
					return IPP_UserActionType.IPP_UserAction_Preview;
			}
		}
		
		/// <summary>
		/// Locks the same list that DownloadView dequeues from.
		/// </summary>
		private void AddView(ThumbnailInfo data)
		{
			lock (_downloadItems)
			{
				_downloadItems.Add(data);
			}
		}

		/// <summary>
		/// Returns true only when the record is accepted, the path is non-empty and the file
		/// exists; it then stores the path as ThumbnailURL. Callers use it both before and after a
		/// download.
		/// </summary>
		private bool UpdateRecordThumbnail(string thumbnailPath, IDbObject dbObject)
		{
			if (PurchaseMusicItem.Create(dbObject) != null && !string.IsNullOrEmpty(thumbnailPath))
			{
				if (File.Exists(thumbnailPath))
				{
					DbRecord record = dbObject.Record;
					record.ThumbnailURL = thumbnailPath;
					_dbPurchaseMusicAccess.UpdateRecord(record);
					

					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Re-reads the record by id, because it may have changed or been removed since it was
		/// queued. The provider is then chosen by flag, as in DownLoadMusic.
		/// </summary>
		private void DownloadMuiscViews(ThumbnailInfo info)
		{
			CheckPurchaseState();
			IDbObject dbObject = _dbPurchaseMusicAccess.GetRecord(info.RecordID);
			PurchaseMusicItem item = PurchaseMusicItem.Create(dbObject);
			// A record removed after it was queued gives a null dbObject and is skipped.
			DbRecord record = dbObject != null ? dbObject.Record : null;
			if (record != null && item != null)			
			{
				if ((record.StatusFlags & DbRecordStatusFlags.ThirdParty) != 0)
				{
					DownloadMusicViews(info, _purchaseTSM, dbObject, PurchaseableTripleScoopMusic.DownloadThumbnailPath, PurchaseableMusicBase.ThumbnailURLKey);
				}
				else if ((record.StatusFlags & DbRecordStatusFlags.ThirdParty2) != 0)
				{
					DownloadMusicViews(info, _purchaseMuserk, dbObject, PurchaseableMuserkMusic.DownloadThumbnailPath, PurchaseableMusicBase.ThumbnailURLKey);
				}
			}
		}
		
		/// <summary>
		/// If the thumbnail is already on disk, the record is just linked to it. Otherwise it is
		/// downloaded and linking is tried again; a failed download leaves the record unchanged.
		/// </summary>
		private void DownloadMusicViews(ThumbnailInfo info, PurchaseableMusicBase purchase, IDbObject dbObject, string path, string URLKey)
		{
			string url = purchase.GetMetadataValue(info.Item, URLKey);
			string filePath = path + GetFileName(url);
			if (!UpdateRecordThumbnail(filePath, dbObject))
			{
				if (purchase.DownloadThumbnail(dbObject.Record.PurchasedID, false, path))
				{
					UpdateRecordThumbnail(filePath, dbObject);
				}
			}
		}

		/// <summary>
		/// Takes items in FIFO order and polls every 10 ms while the queue is empty. The download
		/// runs outside the lock, so AddView can keep queueing meanwhile.
		/// </summary>
		private void DownloadView(object sender)
		{
			while (!_shutDown)
			{
				ThumbnailInfo info;
				lock (_downloadItems)
				{
					if (_downloadItems.Count > 0)
					{
						info = _downloadItems[0];
						_downloadItems.RemoveAt(0);
					}
					else
					{
						Thread.Sleep(10);
						continue;
					}
				}

				DownloadMuiscViews(info);
			}
		}
		
		/// <summary>
		/// The thread is background and STA, with default priority and no name, unlike the catalog
		/// thread.
		/// </summary>
		private void CreateDownloadViewThread()
		{
			_viewThread = new Thread(DownloadView);
			_viewThread.IsBackground = true;
			_viewThread.SetApartmentState(ApartmentState.STA);
			_viewThread.Start();
		}
		
		/// <summary>
		/// Falls back to the node id when the node has no group metadata.
		/// </summary>
		private string GetGroupName(string node_id)
		{
			CheckPurchaseState();
			IPP_CategoryNode node = _purchaseBase.GetCategoryNode(node_id);
			string groupName = _purchaseBase.GetCategoryMetadataValue(node, PurchaseableMusicBase.GroupKey);
			if (string.IsNullOrEmpty(groupName))
			{
				groupName = node_id;
			}
			return groupName;
		}
		
		/// <summary>
		/// Keeps the original text when the translator returns nothing or echoes the id back. For
		/// example, if "TSM_Jazz" comes back unchanged, "Jazz" is kept.
		/// </summary>
		private string TranslateString(string str)
		{
			string id = KeyPrefix + str;
			string translation = StringTranslator.GetString(id);
			if (string.IsNullOrEmpty(translation) || translation == id)
			{
				return str;
			}
			return translation;
		}

		/// <summary>
		/// Reads the EULA URL from each enabled provider's root category node. The static value is
		/// overwritten only when a non-empty URL is found.
		/// </summary>
		private void SetMusicEULA()
		{
			CheckPurchaseState();
			IPP_CategoryNode node = null;
			if (_tSMEnable)
			{
				node = _purchaseTSM.GetCategoryNode(PurchaseableTripleScoopMusic.TSMName);
				string url = _purchaseTSM.GetCategoryMetadataValue(node, PurchaseableMusicBase.EULAKey);
				if (!string.IsNullOrEmpty(url))
				{
					PurchaseMusicItem.TripleScoopMusicEULA = url;
				}
			}
			if (_muserkEnable)
			{
				node = _purchaseMuserk.GetCategoryNode(PurchaseableMuserkMusic.MuserkName);
				string url = _purchaseMuserk.GetCategoryMetadataValue(node, PurchaseableMusicBase.EULAKey);
				if (!string.IsNullOrEmpty(url))
				{
					PurchaseMusicItem.MuserkMusicEULA = url;
				}
			}
		}

	    /// <summary>
	    /// Body of the catalog thread. The queue must exist before the thumbnail thread starts,
	    /// because DownloadView locks on it. The ThirdParty scan keeps unpurchased items, while the
	    /// ThirdParty2 scan removes their records. This thread ends after the scan; the thumbnail
	    /// thread runs until shutdown.
	    /// </summary>
	    private void UpdatePurchaseMusic(object threadParams)
	    {
			CheckPurchaseState();
			SetMusicEULA();
			
			_downloadItems = new List<ThumbnailInfo>();
			CreateDownloadViewThread();
			
			List<string> tsmNodes = null;
			if (_tSMEnable)
			{
				tsmNodes = _purchaseTSM.GetNodeIDs(PurchaseableTripleScoopMusic.TSMName);
				if (tsmNodes != null)
				{
					CheckNodeList(tsmNodes, DbRecordStatusFlags.ThirdParty, false);
				}
			}
			
			if (_muserkEnable)
			{
				tsmNodes = _purchaseMuserk.GetNodeIDs(PurchaseableMuserkMusic.MuserkName);
				if (tsmNodes != null)
				{
					CheckNodeList(tsmNodes, DbRecordStatusFlags.ThirdParty2, true);
				}
			}
		}
		
		/// <summary>
		/// For each node, items are fetched through _purchaseBase whatever the provider. With
		/// removeUnpurchaseItem, the records of unpurchased items are deleted and the item is
		/// skipped. Otherwise an item with no record in the node's group is imported with its
		/// preview URL, tagged with metadata, and queued for a thumbnail. With specifyID, only the
		/// item whose id equals targetID is handled.
		/// </summary>
		private void CheckNodeList(List<string> tsmNodes, DbRecordStatusFlags flag, bool removeUnpurchaseItem, bool specifyID = false, string targetID=null)
		{
			foreach (var node_id in tsmNodes)
			{ 
				string groupName = GetGroupName(node_id);
				List<IPP_Item> items = _purchaseBase.GetItems(node_id);
				// A node with no items is skipped, and the scan goes on with the next node.
				if (items == null) continue;
				for (int j = 0; j < items.Count; ++j)
				{
					IPP_Item item = items[j];

					if (!item.local_data.is_purchased && removeUnpurchaseItem)
					{
						// && binds tighter than ||, so this is true when no id filter is set, or
						// when the filter matches this item.
						if (specifyID && targetID == item.id || !specifyID)
						{
							var RecordsRemoved = _dbPurchaseMusicAccess.GetRecords(item.id);
							if (RecordsRemoved != null && RecordsRemoved.Count > 0)
							{
								foreach (IDbObject DbObj in RecordsRemoved)
								{
									_dbPurchaseMusicAccess.RemoveRecord(DbObj.Record.Id);
								}
							}
							continue;
						}
					}


					// Items that FindFileGroupPath already reports for this group are not imported
					// again, so repeated scans add no duplicates.
					if (!_dbPurchaseMusicAccess.FindFileGroupPath(item.id, groupName))
					{
						if (specifyID && targetID == item.id || !specifyID)
						{
							DbFileRecord  record = null;
							string metadataPreview = _purchaseBase.GetMetadataValue(item, PurchaseableMusicBase.PreviewURLKey);
							PurchaseMusicInfo info = new PurchaseMusicInfo(item.id, metadataPreview, groupName, false);
							// The new record is returned by ref. When it is null, metadata and
							// thumbnail queueing are skipped.
							_dbPurchaseMusicAccess.ImportPurchaseMusic(info, flag, ref record);

							if (record != null)
							{
								record.Artist = _purchaseBase.GetMetadataValue(item, PurchaseableMusicBase.ArtistNameKey);
								record.Album = TranslateString(_purchaseBase.GetMetadataValue(item, PurchaseableMusicBase.ArrangementNameKey));
								record.Genre = TranslateString(_purchaseBase.GetMetadataValue(item, PurchaseableMusicBase.StyleNameKey));
								record.DisplayName = _purchaseBase.GetMetadataValue(item, PurchaseableMusicBase.MusicNameKey);
								_dbPurchaseMusicAccess.UpdateRecord(record);
								AddView(new ThumbnailInfo(item, record.Id));
							}
						}
					}
				}
			}
	    }
	    
	    /// <summary>
	    /// Fails without tracking when the item has no category node or parent node in the
	    /// provider's catalog. A preview action is tracked before the purchase dialog and an
	    /// "onSave" one after success. All records with the purchase id are then marked purchased,
	    /// using the caller's source and refresh flag.
	    /// </summary>
	    private bool PurchaseMusic(Window parentWindow, IDbObject dbObject, string source, PurchaseableMusicBase purchase, bool isRefresh, string downloadPath, string downloadURLKey)
	    {
			IPP_CategoryNode itemCategoryNode = purchase.GetItemCategoryNode(dbObject.Record.PurchasedID);
			IPP_CategoryNode parentCategoryNode = (itemCategoryNode == null)? null : purchase.GetItemParentNode(itemCategoryNode);

			if (itemCategoryNode == null || parentCategoryNode == null)
			{
				return false;
			}
			
    	    IPP_Item item = purchase.GetItem(dbObject.Record.PurchasedID);
    	    TrackUserAction("PurchaseItem:" + item.internal_name, 0, string.Empty);
    	    if (purchase.Purchase(parentWindow, dbObject.Record.PurchasedID, downloadPath))
    		{
    			TrackUserAction("PurchaseItem:onSave:" + item.internal_name, 0, string.Empty);
    			List<IDbObject> records = _dbPurchaseMusicAccess.GetRecords(dbObject.Record.PurchasedID);
				string url = GetURL(dbObject.Record.PurchasedID, downloadURLKey, purchase);
				string filePath = downloadPath + GetFileName(url);
				UpdateItem(records, filePath, source, isRefresh, true);

    		    return true;
    		}
    		return false;
	    }
	    
	    /// <summary>
	    /// Looks the record up through the general query interface and dispatches by flag, testing
	    /// ThirdParty before ThirdParty2.
	    /// </summary>
	    public bool PurchaseMuisc(Window parentWindow, uint recordID, string source, bool isRefresh=false)
	    {
			CheckPurchaseState();
			IDbObject dbObject = _dbQuery.GetDbObject(recordID);
			if (dbObject != null && dbObject.Record != null)
			{
				DbRecord record = dbObject.Record;
				if ((record.StatusFlags & DbRecordStatusFlags.ThirdParty) != 0)
				{
					return PurchaseMusic(parentWindow, dbObject, source, _purchaseTSM, isRefresh, PurchaseableTripleScoopMusic.DownloadMusicPath, PurchaseableMusicBase.DownloadURLKey);
				}
				else if ((record.StatusFlags & DbRecordStatusFlags.ThirdParty2) != 0)
				{
					return PurchaseMusic(parentWindow, dbObject, source, _purchaseMuserk, isRefresh, PurchaseableMuserkMusic.DownloadMusicPath, PurchaseableMusicBase.DownloadURLKey);
				}
			}
			

			return false;
	    }
	}
}
