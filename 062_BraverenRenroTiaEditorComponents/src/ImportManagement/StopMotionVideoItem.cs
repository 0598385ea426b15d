using System;
using System.IO;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.DeviceItems;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices;
using Braveren.RenroTia.EditorComponents.Import.Win32DllImport;
using Braveren.TaltaNia;
using System.Drawing;

namespace Braveren.RenroTia.EditorComponents.Import.ImportManagement
{
  /// <summary>
  /// Builds an AVI from numbered frame images, repeating frames so the playback rate is imitated at
  /// the video frame rate.
  /// </summary>
  public class StopMotionVideoItem : ImportItem
  {
    public override ImportItemType ItemType
    {
      get { return ImportItemType.StopMotion; }
    }

    public override string FileName { get { return _fileName; } }

    public override Int64 Size { get { return _estimatedSize; } }

    public override System.DateTime CreationTime
    {
      get { return _creationTime; }
    }

    public override MediaImportFileMetaData FileMetaData
    {
      get { return _fileMetaData; }
    }

    public override void AddIgnoreDuplicateItem()
    {
    }

    protected override MediaImportFilePostMetaData Copy()
    {
      MediaImportFilePostMetaData retMetaData = new MediaImportFilePostMetaData();

      String destinationFilePath = GetDestinationFilePath();
      String prototypeFramePath = GetFrameFilePath( 0 );

			// Only the first frame's size is read, and all frames are written at that size.
			System.Drawing.Bitmap bt = new Bitmap(prototypeFramePath);
			System.Drawing.SizeF szFrame = bt.PhysicalDimension;
			bt.Dispose();
							
			AviWriter aviWriter = new AviWriter();
			aviWriter.Open( destinationFilePath, prototypeFramePath, (uint)_videoFramerate, (int)szFrame.Width, (int)szFrame.Height );
      // Counts every file with the frame extension, but frames are read by index, so a gap in the
      // numbering makes a later path missing.
      int framesCount = GetFramesCount();

      // init playback framerate imitation
      int extraFrameInterval = (int)Math.Truncate( (double)_videoFramerate / (double)_playbackFramerate ); // value for adding extra clone frames
      // Leftover frames per second: 25 - 2*12 = 1, so one extra copy is added each cycle to reach
      // 25 frames per 12 images.
      int oneFrameInterval = _videoFramerate - extraFrameInterval * _playbackFramerate;

      // init size estimation
      long estimFileSize = 0;
      string framePath;
      int correctionFrames = oneFrameInterval;

      int imageIndex = 0;
      while ( imageIndex < framesCount && !IsCanceled )
      {
        if ( !IsPaused )
        {
          framePath = GetFrameFilePath( imageIndex );

          for ( int i = 0; i < extraFrameInterval; i++ )
          {
            aviWriter.AppendFrame( framePath );        // repeat current frame to match playback framerate
          }

          FileInfo currentFrameInfo = new FileInfo( framePath );
          estimFileSize += currentFrameInfo.Length * extraFrameInterval;   // add the size of the currentframe for each repetition

          int div;
          int mod;
          // A playback rate above the video rate makes the interval 0, and the frames are then
          // written only through the correction frames.
          div = Math.DivRem( imageIndex, _playbackFramerate, out mod ); // if imageIndex%_playbackFramerate == 0, mod==0 and thus correctionFrames will be corrected back to oneFrameInterval
          if ( mod == 0 )
          {
            // The budget of correction frames is refilled at each multiple of the playback rate, and
            // extra copies are spent on the frames after it.
            correctionFrames = oneFrameInterval;
          }

          if ( correctionFrames > 0 )   // correct minor rounding errors in the adding of extra frames
          {
            aviWriter.AppendFrame( framePath );
            correctionFrames--;
            estimFileSize += currentFrameInfo.Length;   // add the size of the currentframe
          }

          imageIndex++;
          // Progress is the sum of frame file sizes written, an estimate of the final AVI size.
          SetTransferedBytesCount( estimFileSize );
        }
        else
        {
          // A paused import spins here every 20 ms without advancing the index.
          System.Threading.Thread.Sleep( 20 ); // wait till device is resumed
        }
      }

      // A cancelled build still closes the writer and returns a partial AVI.
      aviWriter.Close();

      return retMetaData;
    }

    #region Private

    private String _fileName;
    private String _framesDirPath;
    private DateTime _creationTime;
    private MediaImportFileMetaData _fileMetaData;

    private String _framesNamePrefix;
    private String _framesFileExtension;
    private int _videoFramerate;
    private int _playbackFramerate;
    private Int64 _estimatedSize;

    public StopMotionVideoItem( String itemName, String framesDirPath, String framesNamePrefix, String framesFileExtension,
        int videoFramerate, int playbackFramerate, long estimSize, MediaDevice device, ImportSettings settings )
      : base( device, settings )
    {
      _fileName = itemName;
      _framesDirPath = framesDirPath;
      _framesNamePrefix = framesNamePrefix;
      _framesFileExtension = framesFileExtension;
      _videoFramerate = videoFramerate;
      _playbackFramerate = playbackFramerate;
      _estimatedSize = estimSize;

      // Creation time is the moment of construction.
      _creationTime = DateTime.Now; // not related to frame file dates
      _fileMetaData = GetMetaData();
    }

    private MediaImportFileMetaData GetMetaData()
    {
      MediaImportFileMetaData fileMetaData = new MediaImportFileMetaData();
      fileMetaData.FileSize = Size;
      return fileMetaData;
    }

    private int GetFramesCount()
    {
      int count = 0;

      DirectoryInfo framesDir = new DirectoryInfo( _framesDirPath );
      FileInfo[] framesFiles = framesDir.GetFiles();
      foreach ( FileInfo fileInfo in framesFiles )
      {
        // The comparison is case-sensitive, so ".JPG" frames are not counted when the extension is
        // ".jpg".
        if ( fileInfo.Extension.Equals( _framesFileExtension ) )
          count++;
      }

      return count;
    }

    private String GetFrameFilePath( Int32 frameIndex )
    {
      // Frames are named prefix(index)extension, starting at index 0.
      return Path.Combine( _framesDirPath,
          _framesNamePrefix + "(" + frameIndex.ToString() + ")" + _framesFileExtension );
    }

    #endregion

  }
}
