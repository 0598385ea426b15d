using System;
using System.IO;
using Braveren.AppFramework;
using Braveren.LocalizationTools;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.Import.ImportManagement
{
  /// <summary>
  /// Shifts a file's creation time and, for JPEG files, its EXIF date taken.
  /// </summary>
  internal class FileDateCorrection
	{
    public const String ExifCorrectionExtension = ".JPG"; // .NET would accept either case
    /// <summary>
    /// EXIF tag id of the original date-time field.
    /// </summary>
    public const int ExifPropertyId = 0x9003;
    private static IFileMetaDataAccess _fileMetaDataAccess;

    static FileDateCorrection()
    {
      _fileMetaDataAccess = PublicInterface.Get<IFileMetaDataAccess>();
    }

    /// <summary>
    /// This will not just modify the file's creation time, but also the internal
    /// JPEG date
    /// </summary>
    /// <param name="filePath">Path to the file to modify.</param>
    /// <param name="sourceFileCreationTime">Instead of sourceFileCreationTime.AddHours(correctTimeZoneValue), you can have sourceFileCreationTime+correctTimeZoneValue in case of a TimeSpan.</param>
    /// <param name="correctTimeZoneValue">Count of hours to add to the modfication time.</param>
    public static void CorrectFileDate( string filePath, DateTime sourceFileCreationTime, int correctTimeZoneValue )
    {
      if ( File.Exists( filePath ) )
      {
        // A zero shift leaves the file untouched.
        if ( correctTimeZoneValue != 0 )
        {
          // For example, a 10:00 creation time with a value of -2 becomes 08:00 before the
          // daylight adjustment below.
          DateTime specificDateTime = sourceFileCreationTime.AddHours( correctTimeZoneValue );
          CorrectFileDate( filePath, specificDateTime ); ;
        }
      }
    }

    /// <summary>
    /// This will not just modify the file's creation time, but also the internal
    /// JPEG date
    /// </summary>
    /// <param name="filePath">Path to the file to modify.</param>
    /// <param name="specificDateTime">Time the the date correction to. So "Time the the date correction to = Time the the date correction to + it's savinggs time offet".</param>
    public static void CorrectFileDate( string filePath , DateTime specificDateTime )
    {
      if ( File.Exists( filePath ) )
      {
        // When it comes to Daylight savings, the adding hour issue is unpredictable. This will at least make the exif DateTaken and the file time
        // have the same offset.
        if ( DateTime.Now.IsDaylightSavingTime() != specificDateTime.IsDaylightSavingTime() )
        {
          if ( specificDateTime.IsDaylightSavingTime() )
            specificDateTime = specificDateTime.AddHours( 1 );
          else 
            specificDateTime = specificDateTime.AddHours( -1 );
        }

        // edit the exif date as well...
        String extension = Path.GetExtension( filePath );
        // Only the .jpg extension, matched case-insensitively, gets its EXIF date rewritten.
        if ( !String.IsNullOrEmpty( extension ) && extension.ToUpper().Equals( ExifCorrectionExtension ) )
        {
          if ( _fileMetaDataAccess != null )
          {
            using ( IFileMetaData meta = _fileMetaDataAccess.GetWritableMetaData( filePath ) )
            {
              if ( meta != null )
              {
                meta.SetDateTaken( specificDateTime );
              }
            }
          }
        }

        // Modify the file's date information
        File.SetCreationTime( filePath, specificDateTime );
      }
    }
	}
}
