using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Braveren.AppFramework;
using Braveren.TaltaNia;

/// <summary>
/// Image source for a media object, keyed either by file name or by media GUID.
/// </summary>
internal class CMediaObjectImageSource : IImageSource
{
  private static ImageParameterUsageFlags[] _parameterUsages;
  private Guid _guid;
  private string _filename;
  private ICache _thumbnailCache;

  public CMediaObjectImageSource(string filename)
  {
    _filename = filename;
    // An empty GUID marks this source as identified by file name.
    _guid = Guid.Empty;
  }

  public CMediaObjectImageSource(Guid mediaGuid)
  {
    _guid = mediaGuid;
    // A null file name marks this source as identified by GUID.
    _filename = null;
  }

  public virtual ImageParameterUsageFlags[] SupportedParameterUsages
  {
    get
    {
      return _parameterUsages;
    }
  }
}
