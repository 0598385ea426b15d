/*
 * Adds file actions to the media library's item context menu: rename, show in Explorer, relink
 * missing media, and delete or remove from a project bin. RegisterActions hands the library model
 * callbacks that build menu entries when a menu opens. The chosen entry's callback then runs the
 * operation. Rename keeps the target path in fields between the dialog and its validator. Delete
 * can postpone its confirmation through a dispatcher timer. Relink subscribes once to the
 * missing-media model's completion event, so the library view refreshes when relinking ends.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.AssetWatcherService;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
  internal class FileOperationItemActions
  {
    /// <summary>
    /// Signature of the handler raised with the selection after a confirmed delete.
    /// </summary>
    public delegate void OnDeleteSelectedItemsEvent(IList<IDbObject> deleteList);
    /// <summary>
    /// Raised only when DeleteSelectedItems confirms at once, not when the confirmation runs from
    /// the delayed timer.
    /// </summary>
    public OnDeleteSelectedItemsEvent OnDeleteSelectedItems;

    /// <summary>
    /// Path of the file being renamed. OnItemRenameProjectFile sets it before its dialog opens, and
    /// OnFileRenameValidate reads it while the dialog runs.
    /// </summary>
    private string _currentRenameRecordFullPath;
    /// <summary>
    /// The file name with up to two extensions removed, as shown in the rename dialog; its length
    /// marks where the kept suffix starts.
    /// </summary>
    private string _currentRenameRecordFileBaseName;

    private IMediaLibraryModel _libraryModel;

    /// <summary>
    /// Holds the delete model between DeleteSelectedItems and the timer tick that retries it;
    /// cleared after the tick.
    /// </summary>
    private DeleteItemsModel _deleteItemsModel;

    /// <summary>
    /// Stores the model for later callbacks and registers one fixed rename action and three dynamic
    /// actions, whose builders run per item when a menu opens. A separator sits in front of delete.
    /// </summary>
    public void RegisterActions(IMediaLibraryModel libraryModel)
    {
      _libraryModel = libraryModel;

      ItemAction renameAction = libraryModel.RegisterItemAction(libraryModel.ProjectAssetTypes, "rename",
        StringTranslator.GetString("renameProjectFileString"), OnItemRenameProjectFile, 18f);
      ItemAction explorerAction = libraryModel.RegisterDynamicItemAction(libraryModel.FileAssetTypes, "explorer",
        StringTranslator.GetString("showInExplorerString"), OnItemCreateShowInExplorer, 12f);
      ItemAction relinkMediaAction = libraryModel.RegisterDynamicItemAction(libraryModel.FileAssetTypes, "relink media",
        StringTranslator.GetString("relinkMediaString"), OnItemCreateRelinkMediaAction, 13f, 0, ItemActionFlags.CanExecuteDependsOnDbRecords);
      relinkMediaAction.IsAvailableInScenesView = true;

      // UnregisterActions removes the separator by this same value, so the two must stay equal.
      libraryModel.RegisterSeparatorAction(libraryModel.AllAssetTypes, 390f);
      libraryModel.RegisterDynamicItemAction(libraryModel.AllAssetTypes, "delete", "delete", OnItemCreateDeleteSelected, 400, 0, ItemActionFlags.HandlesSelectedItems);
    }

    /// <summary>
    /// Does nothing if RegisterActions never ran. Each action is removed by the callback it was
    /// registered with.
    /// </summary>
    public void UnregisterActions()
    {
      if (_libraryModel != null)
      {
        _libraryModel.UnregisterSeparatorAction(390f);
        _libraryModel.UnregisterItemAction(OnItemRenameProjectFile);
        _libraryModel.UnregisterItemAction(OnItemCreateShowInExplorer);
        _libraryModel.UnregisterItemAction(OnItemCreateDeleteSelected);
        _libraryModel.UnregisterItemAction(OnItemCreateRelinkMediaAction);
      }
    }

    /// <summary>
    /// Refuses to rename a file that is open as a document. Otherwise it asks for a new base name,
    /// moves the file on disk and re-imports it so the record follows the new path.
    /// </summary>
    private void OnItemRenameProjectFile(IDbObject dbObject, object tag, IMediaLibraryModel libraryModel)
    {
      IAssetDbImport importService = PublicInterface.Get<IAssetDbImport>();
      IDocumentManager documentManager = PublicInterface.Get<IDocumentManager>();
      if (importService == null || documentManager == null)
        return;

      DbFileRecord record = dbObject.Record as DbFileRecord;
      if (documentManager.IsDocumentOpen(record.FullPath))
      {
        string caption = StringTranslator.GetString("renameErrorCaptionString");
        string message = string.Format(StringTranslator.GetString("renameOpenDocumentErrorString"), record.FullPath);
        BraverenMessageBox.Show(Application.Current.MainWindow, message, caption);
        return;
      }

      // For "clip.take.mov", clipName is "clip.take" and the base name is "clip", so the user
      // edits "clip" and ".take.mov" is kept.
      _currentRenameRecordFullPath = record.FullPath;
      string clipName = Path.GetFileNameWithoutExtension(_currentRenameRecordFullPath);
      _currentRenameRecordFileBaseName = Path.GetFileNameWithoutExtension(clipName);

      TextEntryWindow textEntryDlg = new TextEntryWindow();
      textEntryDlg.Title = StringTranslator.GetString("renameProjectFileCaptionString");
      textEntryDlg.Owner = Application.Current.MainWindow;
      textEntryDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
      textEntryDlg.Text = _currentRenameRecordFileBaseName;
      // The validator reads the two fields set above, so they must be set before ShowDialog.
      textEntryDlg.ValidateDelegate = OnFileRenameValidate;

      bool? status = textEntryDlg.ShowDialog();
      if (status != true)
        return;

      // Same suffix rule as in the validator: typing "interview" for "clip.take.mov" gives
      // "interview.take.mov".
      string newName = textEntryDlg.Text + Path.GetFileName(_currentRenameRecordFullPath).Substring(_currentRenameRecordFileBaseName.Length);
      string newFullPath = Path.Combine(Path.GetDirectoryName(_currentRenameRecordFullPath), newName);
      try
      {
        File.Move(record.FullPath, newFullPath);
      }
      catch (Exception e)
      {
        string caption = StringTranslator.GetString("renameErrorCaptionString");
        string message = string.Format(StringTranslator.GetString("renameErrorRenameFailedString"), e.Message);
        BraverenMessageBox.Show(Application.Current.MainWindow, message, caption);
        return;
      }

      // Runs only after a successful move, passing the new path and the existing record by
      // reference.
      importService.ImportFile(newFullPath, true, ref record);
    }

    /// <summary>
    /// Rejects empty text silently. It shows a message and rejects for invalid file-name characters
    /// or an existing target. Typing the unchanged name is rejected too, since that file already
    /// exists.
    /// </summary>
    private bool OnFileRenameValidate(string newString)
    {
      if (string.IsNullOrEmpty(newString))
        return false;

      char[] invalidChars = System.IO.Path.GetInvalidFileNameChars();
      bool valid = newString.IndexOfAny(invalidChars) == -1;
      if (!valid)
      {
        string caption = StringTranslator.GetString("renameErrorCaptionString");
        string message = string.Format(StringTranslator.GetString("renameInvalidFileNameString"), newString);
        BraverenMessageBox.Show(Application.Current.MainWindow, message, caption);
        return false;
      }
      // Need to check if there is already a file with the same name in this location
      string newName = newString + Path.GetFileName(_currentRenameRecordFullPath).Substring(_currentRenameRecordFileBaseName.Length);
      string targetFile = Path.Combine(Path.GetDirectoryName(_currentRenameRecordFullPath), newName);
      if (System.IO.File.Exists(targetFile))
      {
        string caption = StringTranslator.GetString("renameErrorCaptionString");
        string message = string.Format(StringTranslator.GetString("renameErrorFileExistsString"), newName);
        BraverenMessageBox.Show(Application.Current.MainWindow, message, caption);
        return false;
      }
      return valid;
    }

    /// <summary>
    /// Uses the file record, or for a sub record its super record, then starts Explorer with
    /// /select so the file is highlighted in its folder.
    /// </summary>
    private void OnItemShowInExplorer(IDbObject dbObject, object tag, IMediaLibraryModel libraryModel)
    {
      DbFileRecord record = dbObject.Record as DbFileRecord;
      if (record == null)
      {
        DbSubRecord subRecord = dbObject.Record as DbSubRecord;
        if (subRecord != null)
          record = subRecord.SuperRecord as DbFileRecord;
      }
      string fileName = "explorer.exe";
      // Must use double quotes. Explorer does not understand single.
      string args = "/select,\"" + record.FullPath.Replace('/', '\\') + "\"";
      Process.Start(fileName, args);
    }

    /// <summary>
    /// Returns an empty list without a library model. It adds the entry for every item except a
    /// purchase-music download preview, copying the registered action's flags.
    /// </summary>
    private List<ItemAction> OnItemCreateShowInExplorer(IDbObject dbobject, ItemAction action)
    {
      var list = new List<ItemAction>();
      if (_libraryModel == null)
        return list;

      ItemAction ia;
      var purchaseMusicItem = PurchaseMusicItem.Create(dbobject);
      if (purchaseMusicItem == null || purchaseMusicItem != null && !purchaseMusicItem.IsPurchaseMusicDownLoadPreview())
      {
        ia = new ItemAction();
        ia.ActionCallback = OnItemShowInExplorer;
        ia.Label = StringTranslator.GetString("showInExplorerString");
        ia.Flags = action.Flags;
        list.Add(ia);
      }
      return list;
    }

    /// <summary>
    /// Returns null without a library model and an empty list for purchase-music items. Otherwise
    /// it can return two entries: delete, when the selection is user owned, and remove-from-bin,
    /// when the current filter preset is in the "ProjectBins" category.
    /// </summary>
    private List<ItemAction> OnItemCreateDeleteSelected(IDbObject dbObject, ItemAction action)
    {
      if (_libraryModel == null)
        return null;

      var list = new List<ItemAction>();
      ItemAction ia;

      var purchaseMusicItem = PurchaseMusicItem.Create(dbObject);
      if (purchaseMusicItem != null)
        return list;

      if (_libraryModel.AreSelectedItemsUserOwned)
      {
        ia = new ItemAction();
        ia.Label = StringTranslator.GetString("deleteSelectedString");
        ia.ActionCallback = OnItemDeleteSelectedItems;
        ia.Flags = action.Flags;
        list.Add(ia);
      }

      if (_libraryModel.CurrentViewFilterPreset.Category == "ProjectBins")
      {
        ia = new ItemAction();
        ia.Label = StringTranslator.GetString("deleteBinSelectedString");
        ia.ActionCallback = OnItemDeleteProjectBinSelectedItems;
        ia.Flags = action.Flags;
        list.Add(ia);
      }

      return list;
    }

    private void OnItemDeleteSelectedItems(IDbObject dbObject, object tag, IMediaLibraryModel libraryModel)
    {
      DeleteSelectedItems();
    }

    /// <summary>
    /// Takes the text after the single colon of a preset label, for example "Bin: Interviews" gives
    /// "Interviews". A label with no colon or several colons gives an empty string.
    /// </summary>
    private string GetViewFilterPresetTag(string labelName)
    {
      if (string.IsNullOrEmpty(labelName))
        return string.Empty;

      string[] names = labelName.Split(':');
      if (names.Length == 2)
        return names[1].TrimStart(' ');

      return string.Empty;
    }

    /// <summary>
    /// Removes the current bin's tag from the selected items instead of deleting anything.
    /// </summary>
    private void OnItemDeleteProjectBinSelectedItems(IDbObject dbObject, object tag, IMediaLibraryModel libraryModel)
    {
      List<string> tags = new List<string>();
      string binTag = GetViewFilterPresetTag(_libraryModel.CurrentViewFilterPresetLabel);
      tags.Add(binTag);
      _libraryModel.RemoveTagsFromSelectedItems(SystemTagsClass.ProjectBin, tags);
    }

    /// <summary>
    /// Skips an empty selection and the scenes view. When the delete model cannot delete yet, it
    /// ends the selection change and retries after half a second at idle priority. Otherwise it
    /// asks for confirmation now and reports the list if confirmed.
    /// </summary>
    public void DeleteSelectedItems()
    {
      if (_libraryModel.SelectedDbObjects.Count == 0 || _libraryModel.IsScenesViewActive)
        return;

      IList<IDbObject> list = _libraryModel.SelectedDbObjects;

      DeleteItemsModel delModel = new DeleteItemsModel(list);
      delModel.CommandSequence = _libraryModel.CommandSequence;
      if (!delModel.CanDeleteItems)
      {
        IAssetMessageTransceiver assetTransceiver = PublicInterface.Get<IAssetMessageTransceiver>();
        assetTransceiver.TriggerSelectionChangeEnded();
        _deleteItemsModel = delModel;
        // This DispatcherTimer constructor starts the timer. The tick stops it, so it fires once.
        DispatcherTimer deleteTimer = new DispatcherTimer(TimeSpan.FromSeconds(0.5), DispatcherPriority.ApplicationIdle, DeleteSelectedItemsTick, Dispatcher.CurrentDispatcher);
      }
      else
      {
        if (DoDeleteSelectedItems(delModel) && OnDeleteSelectedItems != null)
          OnDeleteSelectedItems(list);
      }
    }

    /// <summary>
    /// Runs once: stops the timer, then checks the stored model again through
    /// DoDeleteSelectedItems, which confirms or shows its error message.
    /// </summary>
    private void DeleteSelectedItemsTick(object sender, EventArgs e)
    {
      DispatcherTimer delTimer = sender as DispatcherTimer;
      delTimer.Stop();
      DoDeleteSelectedItems(_deleteItemsModel);
      _deleteItemsModel = null;
    }

    /// <summary>
    /// Returns true only when the user confirms the delete dialog. When the model reports it cannot
    /// delete, it shows the model's error message and returns false.
    /// </summary>
    private bool DoDeleteSelectedItems(DeleteItemsModel delModel)
    {
      bool doDelete = false;
      if (delModel.CanDeleteItems)
      {
        IView delView = ModelViewManager.GetView(delModel, new MvViewHint());
        ViewDlgWindow dlg = new ViewDlgWindow(delView, StringTranslator.GetString("deleteItemsTitleString"),
          ViewDlgWindowButtons.ContinueCancel, ViewDlgWindowDefaultButton.Cancel);
        dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        bool? result = dlg.ShowDialog();
        try
        {
          // Value throws when the dialog result is null, and the catch turns that into no delete.
          doDelete = result.Value;
        }
        catch (Exception )
        {
          doDelete = false;
        }
      }
      else
      {
        string caption = StringTranslator.GetString("deleteErrorCaptionString");
        string message = delModel.ErrorMessage;
        MessageBoxResult mbrResult = BraverenMessageBox.Show(Application.Current.MainWindow, message, caption, MessageBoxButton.OK);
      }
      return doDelete;
    }

    /// <summary>
    /// Offers relink only for items whose record has the lowest StatusFlags bit set, the same test
    /// OnItemRelinkSelectedItems uses. It copies label, tag and flags and attaches a linked tooltip
    /// built from localized strings.
    /// </summary>
    private List<ItemAction> OnItemCreateRelinkMediaAction(IDbObject dbobject, ItemAction action)
    {
      if (((int)dbobject.Record.StatusFlags & 1) == 0)
        return null;

      var fileOfflineTooltip = ClassTypeImplementingInterface.CreateInstance<ILinkedToolTip>();
      fileOfflineTooltip.LinkedTooltipContent = StringTranslator.GetString("BrowserItemThumbnailControl.MissingMediaToolTipText");
      fileOfflineTooltip.LinkedTooltipMediaCaption = StringTranslator.GetString("HelpTool.LinkedInfotips.Link1_Caption");
      fileOfflineTooltip.LinkedTooltipMediaLink = StringTranslator.GetString("HelpTool.LinkedInfotips.Lesson_06_2.Link");

      var list = new List<ItemAction>()
            {
              new ItemAction()
              {
                Label = action.Label,
                Tag = action.Tag,
                Flags = action.Flags,
                ActionCallback = OnItemRelinkSelectedItems,
                LinkedTooltipInfoHolder = fileOfflineTooltip
              }
            };
      return list;
    }

    /// <summary>
    /// Returns true for any purchase-music item, whatever the restore or download outcome, so the
    /// caller skips normal relinking. Purchased music is restored from the enabled stores.
    /// Unpurchased music is downloaded by record id.
    /// </summary>
    private bool RelinkPurchaseMusicItem(IDbObject dbobject)
    {
      var purchaseMusicItem = PurchaseMusicItem.Create(dbobject);
      if (purchaseMusicItem != null)
      {
        if (purchaseMusicItem.IsPurchaseMusicPurchased())
        {
          // Keys come from the enabled feature flags; with none enabled, Restore gets an empty
          // list.
          SortedList<string, string> installMediaList = new SortedList<string, string>();
          IPixieHandler pixie = PublicInterface.Get<IPixieHandler>();
          if (pixie.IsFeatureEnabled(PixieFeatureenum.FEATURE_PURCHASE_TRIPLE_SCOOP_MUSIC))
            installMediaList.Add("Restore_TSM", PurchaseableTripleScoopMusic.DownloadMusicPath);
          if (pixie.IsFeatureEnabled(PixieFeatureenum.FEATURE_PURCHASE_MUSERK_MUSIC))
            installMediaList.Add("Restore_Muserk", PurchaseableMuserkMusic.DownloadMusicPath);

          bool res = PurchaseItem.Restore(Application.Current.MainWindow, installMediaList);
          if (res)
          {
            IPurchaseMusicManager purchaseMusicManager = PublicInterface.Get<IPurchaseMusicManager>();
            if (purchaseMusicManager != null)
              purchaseMusicManager.UpdateRestore();
          }
        }
        else
        {
          IPurchaseMusicManager purchaseMusicManager = PublicInterface.Get<IPurchaseMusicManager>();
          if (purchaseMusicManager != null)
            purchaseMusicManager.DownLoadMusic(dbobject.Record.Id);
        }
        return true;
      }
      return false;
    }

    /// <summary>
    /// The clicked item decides the purchase-music path, but normal relinking covers every selected
    /// item whose record has the lowest status bit set.
    /// </summary>
    private void OnItemRelinkSelectedItems(IDbObject dbobject, object tag, IMediaLibraryModel librarymodel)
    {
      if (_libraryModel.SelectedDbObjects.Count == 0)
        return;

      if (RelinkPurchaseMusicItem(dbobject))
        return;

      var offlineObjects = _libraryModel.SelectedDbObjects.Where(dbObject => (((int)dbObject.Record.StatusFlags & 1) != 0));

      IMissingMediaModel missingMediaModel = PublicInterface.Get<IMissingMediaModel>();
      if (missingMediaModel != null)
      {
        var offlineObjectsCheckSubDbObjects = CheckSuperDbObjects(offlineObjects);
        // Subscribed before RelinkMedia runs, so a completion raised during the call is still
        // received. The handler unsubscribes itself.
        missingMediaModel.RelinkMissingMedia += OnRelinkMissingMedia;
        missingMediaModel.RelinkMedia(offlineObjectsCheckSubDbObjects);
      }
    }

    /// <summary>
    /// Replaces sub records with their super objects, so a parent file is relinked once. Subs A1
    /// and A2 of A plus a plain file B give [A, B]. Super ids are deduplicated, and ids the query
    /// cannot resolve are dropped.
    /// </summary>
    private IEnumerable<IDbObject> CheckSuperDbObjects(IEnumerable<IDbObject> offlineObjects)
    {
      var retList = new List<IDbObject>();
      var subRecordSuperRecordIds = offlineObjects.Where(sub => sub.Record is DbSubRecord).Select(sub => ((DbSubRecord)sub.Record).SuperRecordId).Distinct().ToList();
      if (subRecordSuperRecordIds.Count > 0)
      {
        var query = PublicInterface.Get<IAssetDbQuery>();
        retList.AddRange(subRecordSuperRecordIds.Select(superRecId => query.GetDbObject(superRecId)).Where(superDbObject => superDbObject != null));
        var parentOrNoParentRecords = offlineObjects.Where(p => !(p.Record is DbSubRecord));
        retList.AddRange(parentOrNoParentRecords);
      }
      else
      {
        // With no sub records the input passes through unchanged.
        retList.AddRange(offlineObjects);
      }
      return retList;
    }

    /// <summary>
    /// One-shot completion handler: detaches from the event and refreshes the library view at once.
    /// </summary>
    private void OnRelinkMissingMedia(IList<uint> changedIds)
    {
      IMissingMediaModel missingMediaModel = PublicInterface.Get<IMissingMediaModel>();
      if (missingMediaModel != null)
        missingMediaModel.RelinkMissingMedia -= OnRelinkMissingMedia;

      _libraryModel.UpdateDbViewImmediate();
    }
  }
}
