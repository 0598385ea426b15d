/*
 * Identifies one WPD item's thumbnail for the cache by pairing the device with the item identifier
 * and deriving a cache key from the identifier.
 */
using System;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices;

namespace Braveren.RenroTia.EditorComponents.Import.ThumbnailGenerator.Wpd
{
  /// <summary>
  /// Wraps WPD Identifier so anyone deal with these.
  /// </summary>
  public class WpdThumbnailSource
  {
    #region private

    private WpdDevice _device = null;
    private string _identifier = null;
    private CacheKey _cacheKey = null;

    #endregion

    public WpdDevice Device { get { return _device; } }
    public string Identifier { get { return _identifier; } }

    public WpdThumbnailSource( string identifier, WpdDevice device )
    {
      _device = device;

      if ( identifier == null )
        throw new NullReferenceException( "itemIdentifier" );

      _identifier = identifier;
      // The key hashes the lower-cased identifier, so identifiers differing only in case share a
      // key, and the same identifier on two devices also maps to one key.
      _cacheKey = new CacheKey( GetType(), _identifier.ToLower().GetHashCode() );
    }

    #region ICacheObjectSource Members

    public CacheKey CacheKey
    {
      get { return _cacheKey; }
    }

    #endregion
  }
}
