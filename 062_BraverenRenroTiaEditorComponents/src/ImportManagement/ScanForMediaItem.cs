/*
 * An import item built from one path on a scan-for-media device; it imports that path as a single
 * file and tags the result as a project-bin entry. The constructor sets the ignore-duplicate
 * action on its settings and computes the size once, counting the file only if the device accepts
 * it. ImportFile is the shared step: wait out a pause, validate with the device, prepare, run the
 * base Import, set the system tag class and collection, import, then report bytes. DoImportLoop
 * walks a folder tree depth-first through the same ImportFile and ends the whole walk once cancel
 * or low disk space is seen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Braveren.LocalizationTools;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.Api.Import.DeviceManagement;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.Import.ImportManagement
{
  public class ScanForMediaItem : ImportItem
  {

    private String _mediaItemPath;
    private long _size;

    public ScanForMediaItem( ScanForMediaDevice device, String mediaItemPath, ImportSettings settings )
      : base( device, settings )
    {
      // Set before anything else, so every import of this item runs with duplicates ignored
      // whatever the settings object held before.
      Settings.ItemAction = ItemActions.IgnoreDuplicate;
      _mediaItemPath = mediaItemPath;
      CalculateSize();
    }

    public override ImportItemType ItemType
    {
      get { return ImportItemType.ScanForMedia; }
    }

    public override String FileName
    {
      get { return string.Empty; }
    }

    public override Int64 Size
    {
      get { return _size; }
    }

    public override DateTime CreationTime
    {
      get { return DateTime.Now; }                 // Scan for media has no FileCreatitionDate
    }

    public override MediaImportFileMetaData FileMetaData
    {
      get { return new MediaImportFileMetaData(); } // Scan for media has no Thumbnail, MetaData etc.
    }

    #region Protected

    public override void PerformImport()
    {
      if ( IsCanceled || IsLowDiskSpace)
        return;

      if ( _mediaItemPath != null )
      {
        ImportFile( _mediaItemPath );
      }
    }

    #endregion
    public override void AddIgnoreDuplicateItem()
    {
    }

    #region Private

    private ScanForMediaDevice Device
    {
      get { return _device as ScanForMediaDevice; }
    }

    /// <summary>
    /// _size starts at zero and is only added to here, so a path the device rejects leaves Size at
    /// 0.
    /// </summary>
    private void CalculateSize()
    {
      if ( Device.IsValidImportFile( _mediaItemPath ) )
      {
        MediaImportFileMetaData fileMetaData = GetFileMetaData( _mediaItemPath );
        _size += fileMetaData.FileSize;
      }
    }

    /// <summary>
    /// Returns false only to abort the entire walk; a missing folder, a folder the device
    /// disallows, or one whose file list is denied returns true so sibling folders are still
    /// scanned. Files are handled before subfolders.
    /// </summary>
    private bool DoImportLoop( String folderPath )
    {
      if ( IsCanceled || IsLowDiskSpace )
        return false;

      if ( !Directory.Exists( folderPath ) )
        return true;// continue scanning

      if ( !Device.IsDirectoryAccessAllowed( folderPath ) )
        return true; // continue scanning

      String[] files;
      try
      {
        files = Directory.GetFiles( folderPath );
      }
      catch ( UnauthorizedAccessException )
      {
        return true;  // continue scanning
      }

      foreach ( String file in files )
      {
        ImportFile( file );
      }

      String[] folders = Directory.GetDirectories( folderPath );
      if ( folders == null || folders.Length == 0 )
        return true;// continue scanning

      foreach ( String f in folders )
      {
        // A false from any nested folder is passed straight up, so a cancel seen deep in the tree
        // ends the walk at every level.
        if ( !DoImportLoop( f ) )
          return false;
      }

      return true;
    }

    private void ImportFile( String filePath )
    {
      // Polls every 20 ms while paused; a cancel during the pause ends the wait and the file is
      // skipped.
      while ( !IsCanceled && IsPaused )
        System.Threading.Thread.Sleep( 20 ); // wait till device is resumed

      if ( !IsCanceled )
      {
        if ( !Device.IsValidImportFile( filePath ) )
          return;

        // Get the meta data to use for importing the file
        MediaImportFileMetaData fileMetaData = GetFileMetaData( filePath );
        // Prepare the file import
        _mediaImportAccess.PrepareFileImport( filePath, fileMetaData );

        // Import phase (calls callback  with extracted fileMetaData)
        MediaImportFilePostMetaData postMetaData = this.Import();

        // Each file imported here gets the project-bin system tag class and, when the project-bins
        // tag is non-empty, that tag as its only collection, replacing any collections Import
        // returned.
        postMetaData.SystemTagsClassType = Braveren.TaltaNia.AssetDb.SystemTagsClass.ProjectBin;

        if (!string.IsNullOrEmpty(JalreVia.ImportProjectBinsTag)) 
          postMetaData.Collections = new List<string>(new[] { JalreVia.ImportProjectBinsTag });

        // do the import
        _mediaImportAccess.ImportFile( postMetaData );

        SetTransferedBytesCount( fileMetaData.FileSize );
      }
    }

    /// <summary>
    /// FileInfo.Length throws FileNotFoundException when no file exists at the path; both callers
    /// run the device's IsValidImportFile check before calling this.
    /// </summary>
    private MediaImportFileMetaData GetFileMetaData( string filePath )
    {
      MediaImportFileMetaData fileMetaData = new MediaImportFileMetaData();
      FileInfo fileInfo = new FileInfo( filePath );
      fileMetaData.FileSize = fileInfo.Length;
      return fileMetaData;
    }
    #endregion
  }
}
