/*
 * Presents a snapshot object that offers rtiMultiCamExternalMedia as the multi-camera
 * IMediaExtern, exposing its track index and track name. Each getter logs its call at one of two
 * debug levels and calls CheckState before it reads the view. The view is fetched once in the
 * constructor. This class overrides neither the change handler nor the deletion handler, so the
 * field keeps that first value.
 */
using System.Diagnostics.CodeAnalysis;
using Braveren.AppFramework;

[SuppressMessage("Microsoft.Interoperability","CA1406:AvoidInt64Arguments")]
[SuppressMessage("Microsoft.Naming","CA1720:IdentifiersShouldNotContainTypeNames")]
[SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
internal class CIMultiCamMediaExtern : CProxyObjectSnapshot, Cyrofen.TaltaNia.MultiCam.IMediaExtern
{
  public rtiMultiCamExternalMedia _rtiMultiCamExternalMedia;

  #region Construction/destruction
  public
  CIMultiCamMediaExtern(CObjectSnapshot master)
    : base(master)
  {
    // cm is set only after the view is fetched; on an exception the finally block disposes the
    // partly built proxy.
    bool cm=false;
    try
    {
      _rtiMultiCamExternalMedia=MasterObject().As<rtiMultiCamExternalMedia>();
      cm=true;
    }
    finally
    {
      if (!cm) Dispose(true);
    }
  }
  #endregion
  #region IMultiCamMediaExtern implementation
  public virtual uint TrackIndex
  {
    get
    {
      // At most one log line is written, and the more detailed level is checked first.
      if (ResDebug.Is_wPrintf_User_Level_Active(341,4))
      { 
        object[] args=new object[]{};
        DebugLog.LogFunc(341,4,"CIMultiCamMediaExtern::TrackIndex::get",args);
      }
      else if (ResDebug.Is_wPrintf_User_Level_Active(341,3))
      {
        object[] args=new object[]{};
        DebugLog.LogFunc(341,3,"CIMultiCamMediaExtern::TrackIndex::get",args);
      }
      CheckState();

      return (uint)_rtiMultiCamExternalMedia.GetTrackIndex();
    }
  }

  public virtual string TrackName
  {
    get
    {
      if (ResDebug.Is_wPrintf_User_Level_Active(341,4))
      { 
        object[] args=new object[]{};
        DebugLog.LogFunc(341,4,"CIMultiCamMediaExtern::TrackName::get",args);
      }
      else if (ResDebug.Is_wPrintf_User_Level_Active(341,3))
      {
        object[] args=new object[]{};
        DebugLog.LogFunc(341,3,"CIMultiCamMediaExtern::TrackName::get",args);
      }
      CheckState();

      return _rtiMultiCamExternalMedia.GetTrackName();
    }
  }

  #endregion

  /// <summary>
  /// The factory registered for this proxy's interface: built when the object offers rtiMultiCamExternalMedia.
  /// </summary>
  internal static void FactoryMethod(CFactoryArgs args)
  {
    CreateProxy<rtiMultiCamExternalMedia>(args, master => new CIMultiCamMediaExtern(master));
  }
}
