/*
 * Wraps a file on a WPD device as an import item, identified by the device's item and parent
 * identifiers rather than by a file path. The constructor builds the file metadata once, including
 * a thumbnail buffer fetched from the device, so the device is queried as soon as the item is
 * created. Copy transfers the item to the destination path in one call. The duplication methods
 * record and look up items by the same identifier pair, which lets a later check recognise files
 * already taken from that device.
 */
using System;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.DeviceItems;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Import.ItemDuplicationManagement;

namespace Braveren.RenroTia.EditorComponents.Import.ImportManagement
{
  public class WpdItem : ImportItem
	{
		#region Members

    private WpdFileDeviceItem _deviceItem;
    private WpdDevice _imageDevice;
    private MediaImportFileMetaData _fileMetaData;

		#endregion
		#region Constructor

    public WpdItem( WpdDevice imageDevice, WpdFileDeviceItem item, ImportSettings settings )
      : base( imageDevice, settings )
    {
      _deviceItem = item;
      _imageDevice = imageDevice;
      _fileMetaData = GetMetaData();
    }

		#endregion
    #region Methods

    /// <summary>
    /// Gets duplication result
    /// </summary>
    /// <returns>true if item is duplication</returns>
    public override bool ItemDuplicationCheck()
    {
      bool result = false;

      // Without a duplication container for this device nothing counts as a duplicate, and the
      // check returns false.
      DeviceDuplicationContainer dup = _itemDuplicationChanger.GetDuplicationContainer( _device );

      if ( dup != null )
      {
        String itemIdentifier = _deviceItem.Identifier;
        String parentIdentifier = _deviceItem.ParentIdentifier;

        result = dup.ItemExist( parentIdentifier, itemIdentifier );
      }

      return result;
    }

    public override void AddIgnoreDuplicateItem()
    {
      // Links the item's parent and item identifiers to the file now being imported, so
      // ItemDuplicationCheck finds this pair in later checks.
      _itemDuplicationChanger.AddImportedItem( _device, _deviceItem.ParentIdentifier, _deviceItem.Identifier, _mediaImportAccess.CurrentImportFile );
    }

    public override String GetSourceFilePath()
    {
      // Returns the WPD object identifier, not a file system path, as the source key for this
      // item.
      return _deviceItem.Identifier;
    }

    public override String FileName
    {
      // Name and extension are joined directly, e.g. "DSC0001" and ".jpg" give "DSC0001.jpg", so
      // the extension must carry its own dot.
      get { return String.Format( "{0}{1}",_deviceItem.Name, _deviceItem.Extension); }
    }

    #endregion
    #region Properties

    public override ImportItemType ItemType
    {
      get { return ImportItemType.Wpd; }
    }

    public override Int64 Size
    {
      get { return _deviceItem.ItemSize; }
    }

    public override System.DateTime CreationTime
    {
      get { return _deviceItem.CreationDateTime; }
    }

    public override MediaImportFileMetaData FileMetaData
    {
      get { return _fileMetaData; }
    }
    #endregion
    #region Private

    private MediaImportFileMetaData GetMetaData()
    {
      MediaImportFileMetaData fileMetaData = new MediaImportFileMetaData();
      fileMetaData.FileSize = _deviceItem.ItemSize;

      FileImportImageBuffer thumbBuffer = _imageDevice.GetImageBuffer( _deviceItem.Identifier );
      fileMetaData.Thumbnail = thumbBuffer;

      return fileMetaData;
    }

    protected override void RemoveDeviceItem()
    {
      _imageDevice.DeleteItem( _deviceItem.ParentIdentifier, _deviceItem.Identifier );
    }

    protected override MediaImportFilePostMetaData Copy()
    {
      // Waits in 20 ms steps while paused; a cancel then skips the transfer, and empty post
      // metadata is returned.
      while ( !IsCanceled && IsPaused )
        System.Threading.Thread.Sleep( 20 ); // wait till device is resumed


      MediaImportFilePostMetaData retMetaData = new MediaImportFilePostMetaData();

      if ( !IsCanceled )
      {
        String destinationFilePath = GetDestinationFilePath();
        _imageDevice.TransferItem( _deviceItem.Identifier, destinationFilePath );

        // Progress is reported in one step, the whole item size, once TransferItem returns.
        SetTransferedBytesCount( this.Size );
      }

      return retMetaData;
    }

    #endregion



  }

}
