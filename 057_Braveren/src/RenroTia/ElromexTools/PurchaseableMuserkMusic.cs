/*
 * Holds download paths for thumbnails and music as static members shared by every instance, plus a
 * fixed provider name.
 */
namespace Braveren.RenroTia.ElromexTools
{
  public class PurchaseableMuserkMusic : PurchaseableMusicBase
  {
    private static string _DownloadThumbnailPath = string.Empty;
    private static string _DownloadMusicPath = string.Empty;
    private const string _MuserkName = "Muserk";


    public static string DownloadThumbnailPath
    {
      get { return _DownloadThumbnailPath; }
      // A null or unchanged value leaves the field as it is, so this path never becomes null.
      set
      {
        if (value != null && value != _DownloadThumbnailPath)
        {
          _DownloadThumbnailPath = value;
        }
      }
    }

    public static string DownloadMusicPath
    {
      get { return _DownloadMusicPath; }
      // Follows the same null-ignoring rule as DownloadThumbnailPath.
      set
      {
        if (value != null && value != _DownloadMusicPath)
        {
          _DownloadMusicPath = value;
        }
      }
    }

    public static string MuserkName
    {
      get { return _MuserkName; }
    }
  }
}
