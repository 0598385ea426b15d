/*
 * Represents one file of a cloud transfer job as an import item; on import it follows that file's
 * download to its end instead of copying anything itself. PerformImport prepares the import with
 * the item's local path and size. It then polls the job's status every 200 ms and reports progress
 * until the item reaches completed, moving or deleting. Cancellation, low disk space or a transfer
 * error stop the job through CancelTransferJob and then deactivate it. One job can list several
 * files, and after a normal finish only the item matching the job's last file deactivates the job.
 */
using System;
using System.Text;
using System.Windows;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices;
using Braveren.ULServices;
using Braveren.LocalizationTools;
using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.Import.ImportManagement
{
	public class CloudDownloadItem : ImportItem
	{

		#region Members

    private IULSFileTransferJobQueue _transferJobQueue;
    /// <summary>
    /// The job's FileTransferItemList can hold several files, so cancelling or deactivating this
    /// job acts on all of them, not only on this item.
    /// </summary>
    private IULSFileTransferJob _transferJob;
    private IULSFileTransferItem _fileTransferItem;

		#endregion
		#region Constructors

    public CloudDownloadItem( CloudDevice device, ImportSettings settings, IULSFileTransferJobQueue transferJobQueue, IULSFileTransferJob transferJob, IULSFileTransferItem fileTransferItem )
      : base( device, settings )
    {
      _transferJobQueue = transferJobQueue;
      _transferJob = transferJob;
      _fileTransferItem = fileTransferItem;
    }

		#endregion
    #region Properties

    public override ImportItemType ItemType
    {
      get { return ImportItemType.File; }
    }
    public override String FileName
    {
      get { return _fileTransferItem.FileName; }
    }

    public override Int64 Size
    {
      get { return (long)_fileTransferItem.TotalTransferSize; }
    } 

    public override System.DateTime CreationTime
    {
      // No date is taken from the transfer; the value is the moment the property is read, so it
      // differs on every read.
      get { return DateTime.Now; }
    }

    public override MediaImportFileMetaData FileMetaData
    {
      get { return new MediaImportFileMetaData(); }
    }

    #endregion
    #region Methods

    public override void PerformImport()
    {
      if ( IsCanceled || IsLowDiskSpace)
        return;

      MediaImportFileMetaData fileMetaData = new MediaImportFileMetaData();
      fileMetaData.FileSize = (long)_fileTransferItem.TotalTransferSize;

      _mediaImportAccess.PrepareFileImport( _fileTransferItem.LocalFilePath, fileMetaData );

      // The status is refreshed once before the loop so the first condition check sees a current
      // status; inside the loop the refresh comes before each progress report.
      _transferJob.UpdateTransferStatus();
      // Only these three statuses end the wait; error is handled inside the loop, and any other
      // status keeps polling.
      while ( _fileTransferItem.Status != FileTransferStatus.completed &&
               _fileTransferItem.Status != FileTransferStatus.moving &&
               _fileTransferItem.Status != FileTransferStatus.deleting)
      {
        if ( IsCanceled || IsLowDiskSpace)
        {
          CancelTransferJob(_transferJob);
          _transferJob.Deactivate();
          return;
        }
        else if ( _fileTransferItem.Status == FileTransferStatus.error )
        {
          PublicInterface.Get<IErrorHandler>().ReportWarning( "Importer", string.IsNullOrEmpty(_fileTransferItem.ErrorReason) ? LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Import.ImportManagment.CloudDownloadItem.ErrorDuringDownload") : _fileTransferItem.ErrorReason, LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Import.ImportManagment.CloudDownloadItem.ErrorHeader") );
          CancelTransferJob(_transferJob);
          _transferJob.Deactivate();
          // The partly downloaded local file is removed only on the error path; the cancel path
          // above leaves it in place.
          FileUtil.SafeRemoveFile( _fileTransferItem.LocalFilePath );
          return;
        }

        _transferJob.UpdateTransferStatus();
        _mediaImportAccess.ReportProgress( (long)_fileTransferItem.CurrentTransferSize );

        System.Threading.Thread.Sleep( 200 );
      }

      // Items are matched to the job's final entry by local path, e.g. with three files only the
      // item whose path equals entry index 2 deactivates the job once its own wait ends.
      IULSFileTransferItem lastItem = _transferJob.FileTransferItemList.GetFileTransferItem(_transferJob.FileTransferItemList.Count - 1);
      if ( _fileTransferItem.LocalFilePath == lastItem.LocalFilePath )
      {
        _transferJob.Deactivate();
      }
    }
    
    public override void AddIgnoreDuplicateItem()
    {
    }

    /// <summary>
    /// Requests cancellation, then blocks, polling every 100 ms, until the job is no longer
    /// pending, active or waiting, so the callers' Deactivate runs only after the job has left
    /// those states.
    /// </summary>
    private void CancelTransferJob(IULSFileTransferJob transferJob)
    {
      transferJob.Cancel();

      FileTransferStatus status = transferJob.Status;

      while (status == FileTransferStatus.pending || status == FileTransferStatus.active || status == FileTransferStatus.waiting)
      {
        System.Threading.Thread.Sleep(100);
        transferJob.UpdateTransferStatus();

        status = transferJob.Status;
      }
    }
    #endregion
  }
}
