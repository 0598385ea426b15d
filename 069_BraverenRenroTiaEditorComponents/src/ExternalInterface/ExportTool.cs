/*
 * Exposes export operations to other components: burning a disc image from asset paths, uploading
 * database assets to a named provider, validating a document before export, and opening the export
 * editor. BurnDVD and UploadFiles each create a model through ClassTypeImplementingInterface,
 * initialize it with a fresh MVCInfo, get its view from ModelViewManager, and shut the model down
 * afterwards. CheckDocumentValid first offers a purchase dialog for purchase-music items found in
 * the document's root object. It then runs its checks in a fixed order and returns false at the
 * first one that fails. Services are looked up through PublicInterface.Get at the time of each
 * call.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.LocalizationTools;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.Api.Export;
using Braveren.RenroTia.EditorComponents.Export.BurnImage;
using Braveren.RenroTia.EditorComponents.Export.Controls;
using Braveren.RenroTia.EditorComponents.Export.FileUpload;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.AssetWatcherService;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Braveren.RenroTia.EditorComponents.Export.ExternalInterface
{
	/// <summary>
	/// Exposure of the Export component.
	/// Lets other MVCs access the functions of the Export component.
	/// </summary>
	public class ExportTool : IExportTool, IPublicInterface, IDisposable, INotifyPropertyChanged
	{
		// Export model
		IExportModel _ExportModel = null;

		/// <summary>
		/// The current instance of Export model
		/// </summary>
		public IModel ExportModel
		{
			// Exposed as the general IModel type, while the field keeps the narrower IExportModel
			// type.
			get
			{
				return _ExportModel;
			}
		}

		#region INotifyPropertyChanged Members

        /// <summary>
        /// INotifyPropertyChanged implementation.
        /// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
        /// Called to notify subscribers that a property has changed
        /// </summary>
        /// <param name="propertyName">The name of the property to notify subscribers of.</param>
		protected virtual void OnPropertyChanged(string propertyName)
		{
            // Raises the event only when at least one handler is attached; with none, the call
            // does nothing.
            if(PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion

		/// <summary>
		/// Raised at the end of Open, after the factory has been given the document; no other
		/// method in this class raises it.
		/// </summary>
		public event Action Shutdown;

		/// <summary>
		/// Shows the burn-image dialog modally and blocks until it closes. A null or empty asset
		/// list always gives an EmptyImage burn, whatever burnImageType is. Otherwise each path
		/// becomes a SourceItem, sized from disk and added to the model's active source list,
		/// before the model is initialized.
		/// </summary>
		public void BurnDVD(IList<string> assets, BurnImageType burnImageType)
		{
			Braveren.RenroTia.EditorComponents.Export.BurnImage.IBurnImageModel lMVC =
				ClassTypeImplementingInterface.CreateInstance<Braveren.RenroTia.EditorComponents.Export.BurnImage.IBurnImageModel>();
			// Default for the no-assets case; it is overwritten below only when the list is
			// non-empty.
			lMVC.BurnImageType = BurnImageType.EmptyImage;
			if (assets != null && assets.Count > 0)
			{
				lMVC.BurnImageType = burnImageType;
				foreach (var braverenPath in assets)
				{
					// The item is built with a reference to the list it will join, and is appended
					// only after its size is set.
					var mediaObj = new SourceItem(braverenPath, lMVC.ActiveSourceList);
					mediaObj.Size = FileUtil.GetPathSize(mediaObj.FullPath);
					lMVC.ActiveSourceList.Add(mediaObj);
				}
			}

			// The same MVCInfo initializes both the model and its view; the model is initialized
			// before the view is created from it.
			MVCInfo lMVCInfo = new MVCInfo();
			lMVC.Initialize(lMVCInfo);
			IView lView = Braveren.AppFramework.WPF.ModelViewManager.GetView(lMVC, new AppFramework.WPF.MvViewHint(MvExpertLevel.User, null));
			lView.Initialize(lMVCInfo);

			// Fixed 550 by 450 dialog that cannot be resized, is owned by and centered on the main
			// window, and is kept out of the taskbar.
			ExportWindow importWindow = new ExportWindow();
			importWindow.Owner = Application.Current.MainWindow;
			importWindow.Width = 550;
            importWindow.Height = 450;
			importWindow.ResizeMode = ResizeMode.NoResize;
			importWindow.ShowInTaskbar = false;
			importWindow.Title = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.BurnImageDialog/Header");
			importWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;

			try
			{
				// The view's UIElement is hosted in the dialog, and a BurnImageView is also given
				// the dialog as its modal container.
				importWindow.MainPresenter.Content = lView.UIElement;
				if (lView is BurnImageView)
					(lView as BurnImageView).ModalWindowContainer = importWindow;
				importWindow.ShowDialog();
			}
			finally
			{
				// The finally block detaches the view from the dialog and empties the presenter
				// even if showing the dialog throws, so the view keeps no reference to the closed
				// window.
				if (lView is BurnImageView)
					(lView as BurnImageView).ModalWindowContainer = null;
				importWindow.MainPresenter.Content = null;
			}
			lMVC.Shutdown();
		}


		/// <summary>
		/// Passes EmptyImage; because the other overload sets that value in both branches, this
		/// overload always requests an EmptyImage burn.
		/// </summary>
		public void BurnDVD(IList<string> assets)
		{
			BurnDVD(assets, BurnImageType.EmptyImage);
		}

		/// <summary>
		/// Runs an upload through the file-upload model and reports the result in a message box.
		/// The model's State is read after the model's Initialize and again after the view's
		/// Initialize. Only the three states handled in the switch produce a message.
		/// </summary>
		public void UploadFiles(IList<IDbObject> assets, string uploadProviderName)
		{
			string titleMsg = "";
			string bodyMsg = "";
			string statusMsg = "";
			// None also works as a flag: it stays None unless the switch matches a result state,
			// and in that case no message box is shown.
			MessageBoxImage iconType = MessageBoxImage.None;

			IFileUploadModel lMVC = ClassTypeImplementingInterface.CreateInstance<IFileUploadModel>();
			lMVC.Assets = assets;
			lMVC.UploadProviderName = uploadProviderName;

			MVCInfo lMVCInfo = new MVCInfo();
			lMVC.Initialize(lMVCInfo);
			// On a failed initialization, the model's state message becomes the text and the
			// provider caption becomes the title. The model is then shut down without a view ever
			// being created.
			if (lMVC.State != FileUploadModelState.Initialized)
			{
				titleMsg = LocalizationHelper.GetString(LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.FileUpload.MessageBoxFail.Caption"));
				// The caption resource is used as a format string, with the provider name as its
				// first argument.
				bodyMsg = String.Format(titleMsg, uploadProviderName);
				BraverenMessageBox.Show(Application.Current.MainWindow, lMVC.GetStateMessage(), bodyMsg,
					MessageBoxButton.OK, MessageBoxImage.Error);
				lMVC.Shutdown();
			}
			else
			{
				//Temporarily deactivating clipboard if it's somehow active.
				ClipboardManager toReactivate = null;
				// Keeps the manager that was focused so that exactly that one is reactivated after
				// the model shuts down.
				if (ClipboardManager.FocusedManager != null)
				{
					toReactivate = ClipboardManager.FocusedManager;
					toReactivate.Deactivate();
				}

				IView lView = Braveren.AppFramework.WPF.ModelViewManager.GetView(lMVC, new AppFramework.WPF.MvViewHint(MvExpertLevel.User, null));
				lView.Initialize(lMVCInfo);
				// Maps the final state to a caption, status text and icon. For example, a cancel
				// after 3 of 10 files formats the status-fail text with FilesDone 3 and FilesTotal
				// 10 and shows a warning.
				switch (lMVC.State)
				{
					case FileUploadModelState.UploadSuccess:
						titleMsg = LocalizationHelper.GetString(LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.FileUpload.MessageBoxSuccess.Caption"));
						bodyMsg = String.Format(titleMsg, uploadProviderName);
						statusMsg = LocalizationHelper.GetString(LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.FileUpload.MessageBoxStatusSuccess.Msg"));
						iconType = MessageBoxImage.Information;
						break;
					case FileUploadModelState.UploadCancelled:
						titleMsg = LocalizationHelper.GetString(LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.FileUpload.MessageBoxCancelled.Caption"));
						bodyMsg = String.Format(titleMsg, uploadProviderName);
						// titleMsg is reused here as the status format string; its earlier value
						// has already gone into bodyMsg.
						titleMsg = LocalizationHelper.GetString(LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.FileUpload.MessageBoxStatusFail.Msg"));
						statusMsg = String.Format(titleMsg, lMVC.FilesDone, lMVC.FilesTotal);
						iconType = MessageBoxImage.Warning;
						break;
					case FileUploadModelState.UploadError:
						titleMsg = LocalizationHelper.GetString(LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.FileUpload.MessageBoxFail.Caption"));
						bodyMsg = String.Format(titleMsg, uploadProviderName);
						statusMsg = lMVC.GetStateMessage();
						// The model's own error text is used when present; only an empty string
						// falls back to the done/total count message.
						if (statusMsg == "")
						{
							titleMsg = LocalizationHelper.GetString(LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.FileUpload.MessageBoxStatusFail.Msg"));
							statusMsg = String.Format(titleMsg, lMVC.FilesDone, lMVC.FilesTotal);
						}
						iconType = MessageBoxImage.Error;
						break;
				}
				if (iconType != MessageBoxImage.None)
					BraverenMessageBox.Show(Application.Current.MainWindow, statusMsg, bodyMsg,
						MessageBoxButton.OK, iconType);

				lMVC.Shutdown();

				//Reactivating if Clipboard was active.
				if (toReactivate != null)
					toReactivate.Activate();
			}

		}

		/// <summary>
		/// Returns true only if every check passes; the first check that fails is reported to the
		/// user and returns false. Throws InvalidOperationException for a null document or when no
		/// IErrorHandler is registered. Order: purchase dialog, menu validity, emptiness, offline
		/// media, locked content, chapter limit.
		/// </summary>
		public bool CheckDocumentValid(IDocument document)
		{
			if (document == null)
				throw new InvalidOperationException("Source document is null");

			IErrorHandler mErrorHandler = PublicInterface.Get<IErrorHandler>();

			if (mErrorHandler == null)
				throw new InvalidOperationException("IErrorHandler implementation is not found");

			// With these defaults, a root that is not a DVD project, sequence or clip counts as
			// empty, and only DVD projects can exceed the chapter limit.
			bool isDocumentEmpty = true;
			bool isDVDMenuCorrect = true;
			bool isDVDChaptersCountExceeded = false;
			int chaptersCount = 0;
			// If the root is not an IObjectSnapshot, nothing in the block below runs, and the
			// document is then reported as empty.
			IObjectSnapshot iSnap = (document.GetObject(document.RootObjectId) as IObjectSnapshot);
			if (iSnap != null)
			{
				// The purchase dialog comes before any validity check, so it appears even when
				// export is refused later.
				CheckPurchasedTripleScoopMusic(iSnap);
				if (iSnap.Is<IDVDProject>())
				{
					IDVDProject Recipe = iSnap.As<IDVDProject>();

					List<IAnchorInfo> AnchorInfos = new List<IAnchorInfo>();
					Recipe.AnchorList_GetInfo(out AnchorInfos);
					chaptersCount = AnchorInfos.Count;
					// Each anchor counts as one chapter. With MaxNumberOfChapters + 2 anchors, the
					// flag is set, and the later message reports 2 over the limit.
					isDVDChaptersCountExceeded = chaptersCount > DVDEditorConsts.MaxNumberOfChapters;
					isDVDMenuCorrect = IsValidDVDMenu(Recipe);
					uint totalTracks = Recipe.BucketCount;
					// Only the first bucket's sequence is searched for content. An invalid menu
					// skips this search, leaving the document marked empty, but the menu error is
					// checked and reported first.
					if (totalTracks != 0 & isDVDMenuCorrect)
					{
						IDVDBucket bucket = Recipe.GetBucket(0);
						if (bucket.GetSequence() != null)
						{
							ISequence sequence = bucket.GetSequence();
							// One track with at least one clip is enough to mark the document as
							// not empty.
							for (uint index = 0; index < sequence.GetTrackCount(); index++)
							{
								ITrack track = sequence.GetTrack(index);
								if (track != null && track.GetClipCount() != 0)
								{
									isDocumentEmpty = false;
									break;
								}
							}
						}
					}
				}
				else if (iSnap.Is<ISequence>())
				{
					ISequence sequence = iSnap.As<ISequence>();
					if (sequence != null)
					{
						for (uint index = 0; index < sequence.GetTrackCount(); index++)
						{
							ITrack track = sequence.GetTrack(index);
							if (track != null && track.GetClipCount() != 0)
							{
								isDocumentEmpty = false;
								break;
							}
						}
					}
				}
				else if (iSnap.Is<IBaseClip>())
				{
					// A root that is a single clip always counts as content.
					isDocumentEmpty = false;
				}
			}

			// Error dialogs are shown only when the application has at least one window, but false
			// is returned either way.
			if (!isDVDMenuCorrect)
			{
				if (Application.Current.Windows.Count > 0)
				{
					mErrorHandler.ReportModalError(Application.Current.MainWindow, "Export",
														LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.Error/DVDMenuIsIncorrect"),
														LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export/Error"));
				}
				return false;
			}
			else if (isDocumentEmpty)
			{
				if (Application.Current.Windows.Count > 0)
				{
					mErrorHandler.ReportModalError(Application.Current.MainWindow, "Export",
														LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.Error/ProjectIsEmpty"),
														LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export/Error"));
				}
				return false;
			}

			// Offline media stop export with an informational message; unlike the checks above,
			// this one does not test for open windows.
			if (CheckDocumentMissingObjects(document))
			{
				BraverenMessageBox.Show(Application.Current.MainWindow, String.Format(LocalizationHelper.GetString(@"Braveren.RenroTia.EditorComponents.Export.MissingMediaNotificationText"), new object[] { }),
																		LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.MissingMediaNotificationCaption"),
																		MessageBoxButton.OK, MessageBoxImage.Information);
				return false;
			}

			// Locked content only warns: answering Yes moves on to the chapter check, and No
			// cancels export.
			if (CheckDocumentHasLockedContent(document))
			{
				if (BraverenMessageBox.Show(Application.Current.MainWindow, String.Format(LocalizationHelper.GetString(@"Braveren.RenroTia.EditorComponents.Export.HasLockedContentNotificationText"), new object[] { }),
					LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.HasLockedContentNotificationCaption"),
					MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.No)
				{
					return false;
				}
			}

			// The chapter limit is checked last, so an over-long project is refused only after the
			// prompts above. The message is formatted with the limit and the number of extra
			// chapters.
			if (isDVDChaptersCountExceeded)
			{
				if (Application.Current.Windows.Count > 0)
				{
					string errMsg = String.Format(LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.Error/ProjectExceedsMaxChapters"),
										DVDEditorConsts.MaxNumberOfChapters, chaptersCount - DVDEditorConsts.MaxNumberOfChapters);
					mErrorHandler.ReportModalError(Application.Current.MainWindow, "Export", errMsg, LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export/Error"));
				}
				return false;
			}

			return true;
		}

		/// <summary>
		/// Forwards the hint to the statistics service, or does nothing if none is registered.
		/// </summary>
		public void FlushCacheRequest(object Hint)
		{
			IStatistics stats = PublicInterface.Get<IStatistics>();
			if (stats != null)
			{
				stats.FlushCacheRequest(Hint);
			}
		}

		/// <summary>
		/// A project with no menus is always valid. Otherwise it needs at least one PlayAll anchor
		/// and no unreachable menu. For example, menus with no PlayAll anchor return false without
		/// the reachability loop running.
		/// </summary>
		private bool IsValidDVDMenu(IDVDProject project)
		{
			bool isValid = false;
			if (project.MenuCount == 0)
				return true;
			List<IAnchorInfo> AnchorInfos = new List<IAnchorInfo>();
			project.AnchorList_GetInfo(out AnchorInfos);
			foreach (IAnchorInfo inf in AnchorInfos)
			{
				if (inf.AnchorType == eAnchorType.PlayAll)
				{
					isValid = true;
					break;
				}
			}
			if (isValid)
			{
				for (uint menuCounter = 0; menuCounter < project.MenuCount; menuCounter++)
				{
					if (project.Menu_IsUnreachable(menuCounter))
					{
						isValid = false;
						break;
					}
				}
			}
			return isValid;
		}

		/// <summary>
		/// Returns true as soon as any used media GUID resolves to a file record flagged Offline.
		/// GUIDs with no database object, and records that are not file records, are skipped. A
		/// missing query service or a null GUID list gives false.
		/// </summary>
		public static bool CheckDocumentMissingObjects(IDocument document)
		{
			IAssetDbQuery query = PublicInterface.Get<IAssetDbQuery>();
			IMediaContainer container = document.GetUsedMedia();
			IList<Guid> guidsList = container.GetMediaList();

			if (query != null && guidsList != null)
			{
				int cnt = guidsList.Count;
				for (int i = 0; i < cnt; i++)
				{
					IDbObject dbObj = query.GetDbObject(guidsList[i]);

					if (dbObj != null)
					{
						DbFileRecord frec = dbObj.Record as DbFileRecord;
						// Bitwise test, so the Offline flag is detected whatever other status
						// flags are set.
						if (frec != null && ((frec.StatusFlags & DbRecordStatusFlags.Offline) != 0))
							return true;
					}
				}
			}

			return false;
		}

		public static bool CheckDocumentHasLockedContent(IDocument document)
		{
			return document.HasLockedContent();
		}

		/// <summary>
		/// Resolves the clip's media GUID to a database object and asks PurchaseMusicItem for its
		/// purchase info. Returns null when the GUID is empty, the query service is absent, or
		/// Create returns null.
		/// </summary>
		private PurchaseInfoItem GetPurchaseMusicInfo(IBaseClip clip)
		{
			Guid guidMediaUID = Braveren.RenroTia.EditorComponents.MovieEditorComponents.SequenceHelper.GetClipMediaGuid(clip);
			if (guidMediaUID != Guid.Empty)
			{
				IAssetDbQuery dbquery = PublicInterface.Get<IAssetDbQuery>();
				if (dbquery != null)
				{
					IDbObject dbObj = dbquery.GetDbObject(guidMediaUID);
					PurchaseMusicItem musicItem = Braveren.RenroTia.ElromexTools.PurchaseMusicItem.Create(dbObj);
					if (musicItem != null)
					{
						return musicItem.GetPurchaseMusicInfo();
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Compares by PurchaseID rather than by reference, so two items for the same purchase
		/// count as duplicates. A null list or null item gives false, and null entries never match.
		/// </summary>
		private bool FindTSMList(List<PurchaseInfoItem> tsmList, PurchaseInfoItem item)
		{
			if (tsmList == null || item == null)
			{
				return false;
			}

			PurchaseInfoItem actual = tsmList.Find(x =>
			{
				if (x != null)
					return x.PurchaseID.Equals(item.PurchaseID);
				else
					return false;
			});

			return (actual != null);
		}

		/// <summary>
		/// Follows the same path as the content check in CheckDocumentValid: only the first
		/// bucket's sequence, and only when the menu is valid; otherwise it returns an empty list.
		/// </summary>
		private List<PurchaseInfoItem> GetDVDProjectPurchasedTSM(IDVDProject prj)
		{
			List<PurchaseInfoItem> tsmList = new List<PurchaseInfoItem>();
			if (prj == null)
			{
				return tsmList;
			}

			bool isDVDMenuCorrect = IsValidDVDMenu(prj);
			uint totalTracks = prj.BucketCount;
			if (totalTracks != 0 & isDVDMenuCorrect)
			{
				IDVDBucket bucket = prj.GetBucket(0);
				if (bucket.GetSequence() != null)
				{
					ISequence sequence = bucket.GetSequence();
					return GetSequencePurchasedTSM(sequence);
				}
			}

			return tsmList;
		}

		/// <summary>
		/// Collects distinct purchase items across every clip of every track. For example, the same
		/// purchase used in three clips yields one entry.
		/// </summary>
		private List<PurchaseInfoItem> GetSequencePurchasedTSM(ISequence sequence)
		{
			List<PurchaseInfoItem> tsmList = new List<PurchaseInfoItem>();
			if (sequence == null)
			{
				return tsmList;
			}

			for (uint trackIndex = 0; trackIndex < sequence.GetTrackCount(); trackIndex++)
			{
				ITrack track = sequence.GetTrack(trackIndex);
				if (track == null)
					continue;

				for (uint clipIndex = 0; clipIndex < track.GetClipCount(); clipIndex++)
				{
					IBaseClip clip = track.GetClip(clipIndex);
					PurchaseInfoItem tsm = GetPurchaseMusicInfo(clip);
					if (tsm != null && !FindTSMList(tsmList, tsm))
					{
						tsmList.Add(tsm);
					}
				}
			}
			return tsmList;
		}

		/// <summary>
		/// Wraps a single clip's item in a list so the caller handles every root kind the same way;
		/// the duplicate check here always runs against an empty list.
		/// </summary>
		private List<PurchaseInfoItem> GetBaseClipPurchasedTSM(IBaseClip clip)
		{
			List<PurchaseInfoItem> tsmList = new List<PurchaseInfoItem>();
			if (clip == null)
			{
				return tsmList;
			}

			var tsm = GetPurchaseMusicInfo(clip);
			if (tsm != null && !FindTSMList(tsmList, tsm))
			{
				tsmList.Add(tsm);
			}

			return tsmList;
		}

		/// <summary>
		/// Shows the purchase window modally when at least one item is found, after reporting the
		/// user action. For roots of any other kind the list stays null and nothing is shown.
		/// </summary>
		private void CheckPurchasedTripleScoopMusic(IObjectSnapshot iSnap)
		{
			if (iSnap == null)
			{
				return;
			}

			List<PurchaseInfoItem> tsmList = null;
			if (iSnap.Is<IDVDProject>())
			{
				IDVDProject Recipe = iSnap.As<IDVDProject>();
				tsmList = GetDVDProjectPurchasedTSM(Recipe);
			}
			else if (iSnap.Is<ISequence>())
			{
				ISequence sequence = iSnap.As<ISequence>();
				tsmList = GetSequencePurchasedTSM(sequence);
			}
			else if (iSnap.Is<IBaseClip>())
			{
				IBaseClip clip = iSnap.As<IBaseClip>();
				tsmList = GetBaseClipPurchasedTSM(clip);
			}

			if (tsmList != null && tsmList.Count > 0)
			{
				ExportTrackUserAction();
				PurchaseMusicWindow win = new PurchaseMusicWindow(tsmList);
				win.Owner = Application.Current.MainWindow;
				win.ShowDialog();
			}
		}

		private void ExportTrackUserAction()
		{
			IPurchaseMusicManager servPurchaseMusicManager = PublicInterface.Get<IPurchaseMusicManager>();
			if (servPurchaseMusicManager != null)
			{
				// Reports the fixed action name, with null and zero for the remaining arguments.
				servPurchaseMusicManager.TrackUserAction("purchaseItem", (List<string>)null, 0, (string)null);
			}
		}

		/// <summary>
		/// Hands the document to the registered export editor factory, then raises Shutdown if
		/// anyone subscribes.
		/// </summary>
		public void Open(IDocument document)
		{
			IExportEditorModelFactory factory = PublicInterface.Get<IExportEditorModelFactory>();
			factory.OpenExport(document);
			if(Shutdown != null)
			{
				Shutdown();
			}
		}

		private IStatistics _Statistics = null;

		private void Export_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (_Statistics == null)
			{
				_Statistics = Braveren.AppFramework.PublicInterface.Get<IStatistics>();
				if (_Statistics == null) return;
			}
			_Statistics.ReportUptimeActivity(ActivityType.UserInput);
		}

		private void OnExportStarted(object sender, EventArgs e)
		{
			FlushCacheRequest("ExportTool.OnExportStarted");
		}

        #region IPublicInterface Members
		/// <summary>
        /// Description is provided to enable identification
        /// </summary>
		 public string Description
		{
			// Fixed text returned for identification through the public interface.
			get
			{
				return "Export tool";
			}
		}

        #endregion


        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion
    }
}
