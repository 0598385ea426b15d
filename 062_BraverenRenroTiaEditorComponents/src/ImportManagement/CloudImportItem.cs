using System;
using System.Collections.Generic;
using System.Text;
using Braveren.ULServices;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices;
using Braveren.RenroTia.Api;
using System.Windows;
using Braveren.AppFramework;
using System.IO;
using Braveren.LocalizationTools;
namespace Braveren.RenroTia.EditorComponents.Import.ImportManagement
{
  public class CloudImportItem : ImportItem
  {
    #region Fields

    private string _fileImportPath;
    private string _fileName;
    private MediaType _fileMediaType;
    private string _dontAskID;

    #endregion


    #region Constructors

    /// <summary>
    /// The source file is moved, not copied, so it is gone from its original location after import.
    /// </summary>
    public CloudImportItem( CloudDevice device, ImportSettings settings, string fileImportPath, MediaType fileMediaType )
      : base( device, settings )
    {
      _fileImportPath = fileImportPath;
      _fileName = System.IO.Path.GetFileName( _fileImportPath );
      _fileMediaType = fileMediaType;
    }

    #endregion
    #region Properties

    public override ImportItemType ItemType
    {
      get { return ImportItemType.File; }
    }
    public override String FileName
    {
      get { return _fileName; }
    }

    public override Int64 Size
    {
      // Reads the file on each access; after the move the source no longer exists, so this becomes
      // 0.
      get { return GetFileSize(_fileImportPath); }
    }

    public override System.DateTime CreationTime
    {
      get 
      {
        FileInfo fileInfo = new FileInfo( _fileImportPath );
        return GetFileCreationTime( fileInfo );
      }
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

      // A source that has vanished is skipped silently.
      if ( string.IsNullOrEmpty( _fileImportPath ) || !File.Exists(_fileImportPath) )
        return;

      // Moves file to the specified destination in prep for import.
      String finalFileFullPath = MoveFileToCategoryFolder( _fileImportPath, _fileMediaType );

      // Nothing is imported when the move did not take place.
      if ( File.Exists( _fileImportPath ) || !File.Exists( finalFileFullPath ) )
        return;

      // Get the meta data to use for importing the file and copy the file
      MediaImportFileMetaData fileMetaData = GetFileMetaData( finalFileFullPath );

      // Prepare the file copy
      _mediaImportAccess.PrepareFileImport( finalFileFullPath, fileMetaData );

      // Import phase
      var postMetaData = Import();

      // setting the collection from the user defined selected collection
      if ( !String.IsNullOrEmpty( Settings.CurrentCollection ) )
        postMetaData.Collections = new List<string>( new string[] { Settings.CurrentCollection } );

      // setting the tag from the user defined selected tag
      if ( !String.IsNullOrEmpty( Settings.CurrentTag ) )
        postMetaData.Tags = new List<string>( new string[] { Settings.CurrentTag } );


      // do the import
      _mediaImportAccess.ImportFile( postMetaData );
    }

    public override void AddIgnoreDuplicateItem()
    {
    }

    #endregion
    #region Properties

    public string DontAskID
    {
      get { return _dontAskID; }
      set { _dontAskID = value; }
    }

    #endregion

    #region Private

    private MediaImportFileMetaData GetFileMetaData( string filePath )
    {
      MediaImportFileMetaData fileMetaData = new MediaImportFileMetaData();
      fileMetaData.FileSize = GetFileSize( filePath );
      return fileMetaData;
    }

    private Int64 GetFileSize( String filePath )
    {
      if ( String.IsNullOrEmpty( filePath ) || !File.Exists(filePath) )
        return 0;

      FileInfo fileInfo = new FileInfo( filePath );
      return fileInfo.Length;
    }

    /// <summary>
    /// Move the specified file to its corresponding category folder (f.i. TV footage to the TV footage folder)
    /// </summary>
    /// <param name="sourceFileName"></param>
    /// <param name="fileType"></param>
    /// <returns></returns>
    private String MoveFileToCategoryFolder( String sourceFileName, MediaType fileType )
    {
      // A non-empty result from the user's filename pattern wins over the category folder.
      String destinationPath = GenerateFilePath( false );
      MessageBoxResult overwriteResult;

      // Users can specify a custom filename pattern that defines the name of a moved file
      if ( String.IsNullOrEmpty( destinationPath ) )
        destinationPath = Path.Combine( GetFolderByType( fileType ), Path.GetFileName( sourceFileName ) );

      // When only a folder was chosen, the file keeps its own name inside that folder.
      if ( File.Exists( destinationPath ) )
      {
        overwriteResult = MessageBoxResult.Yes;
        // A remembered answer skips the prompt entirely.
        var dontAsk = BraverenMessageBox.GetDontAskAgain( this._dontAskID );
        if ( dontAsk != MessageBoxResult.None )
          overwriteResult = dontAsk;
        else
        {
          // The prompt must run on the UI thread; Invoke blocks this import thread until the user
          // answers.
          Application.Current.Dispatcher.Invoke( new Action( () =>
            {
              overwriteResult = BraverenMessageBox.Show
                (
                  this._dontAskID,
                  MessageBoxResult.No,
                  Application.Current.MainWindow,
                  String.Format( LocalizationHelper.GetString( "Braveren.RenroTia.EditorComponents.Import.Device.Cloud.CloudImportItem.OverwriteFile" ), destinationPath ),
                  "Importer",
                  MessageBoxButton.YesNo,
                  MessageBoxImage.Question,
                  MessageBoxResult.No
                );
            } ) );

          // The answer is remembered only if the user ticked don't-ask-again in the box.
          if ( BraverenMessageBox.GetDontAskAgain( this._dontAskID ) != MessageBoxResult.None )
            BraverenMessageBox.SetDontAskAgain( this._dontAskID, overwriteResult );
        }

        // No keeps both files by giving the new one a numbered name; Yes deletes the existing file
        // first.
        if ( overwriteResult == MessageBoxResult.No )
          destinationPath = FileUtil.AutonameFile( destinationPath, "({0})" );
        else
          FileUtil.SafeRemoveFile( destinationPath );
      }
      // Move the file
      MoveFile( sourceFileName, destinationPath );

      return destinationPath;
    }

    private string GetFolderByType( MediaType fileType )
    {
      // Unlisted types fall back to the video folder.
      string importFolder = Settings.VideoFolder;
      switch ( fileType )
      {
        case Braveren.ULServices.MediaType.Photo:
          importFolder = Settings.PictureFolder;
          break;

        case Braveren.ULServices.MediaType.Audio:
          importFolder = Settings.AudioFolder;
          break;

        case Braveren.ULServices.MediaType.Project:
          importFolder = Settings.ProjectFolder;
          break;

        case Braveren.ULServices.MediaType.Video:
          importFolder = Settings.VideoFolder;
          break;
      }
      return importFolder;
    }

    private void MoveFile( string sourceFilePath, string destinationFilePath )
    {
      try
      {
        // Create destination directory if not found
        string destinationDir = Path.GetDirectoryName( destinationFilePath );
        if ( !Directory.Exists( destinationDir ) )
          Directory.CreateDirectory( destinationDir );

        // Failures are swallowed here; the caller checks whether the file was actually moved.
        File.Move( sourceFilePath, destinationFilePath );
      }
      catch ( Exception )
      {
      }
    }
    #endregion
  }
}
