/*
 * Presents a snapshot object that offers rtiExternalMedia as an IMediaExtern: it reads the
 * referenced media GUID and fetches media objects for it through the media manager. The three
 * GetMediaObject overloads chain downward and fill a missing stream or index with 0. Each public
 * member logs its call at one of two debug levels and calls CheckState before it reads the view.
 * The change handler drops the view and invalidates the proxy once the view reports invalid, while
 * deletion only drops it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Braveren.AppFramework;
using Braveren.TaltaNia;

[SuppressMessage("Microsoft.Interoperability","CA1406:AvoidInt64Arguments")]
[SuppressMessage("Microsoft.Naming","CA1720:IdentifiersShouldNotContainTypeNames")]
[SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
internal class CIMediaExtern : CProxyObjectSnapshot, IMediaExtern
{
  /// <summary>
  /// Set once in the constructor; it becomes null after deletion or after a change that finds the
  /// view invalid.
  /// </summary>
  private rtiExternalMedia _rtiExternalMedia;

  #region Construction/destruction
  public
  CIMediaExtern(CObjectSnapshot master)
    : base(master)
  {
    // cm marks success; if the view lookup throws, the finally block disposes the partly built
    // proxy.
    bool cm=false;
    try
    {
      _rtiExternalMedia=MasterObject().As<rtiExternalMedia>();
      cm=true;
    }
    finally
    {
      if (!cm) Dispose(true);
    }
  }
  #endregion

  #region Overrides of CProxyObjectSnapshot
  protected override void OnNGObjectChanged()
  {
    // Only an invalid view is dropped, and the base handler runs in both cases.
    if (!_rtiExternalMedia.IsValid())
    {
      if (ResDebug.Is_wPrintf_User_Level_Active(341,13))
      {
        object[] parameters=new object[1];
        parameters[0]=GetType().FullName;
        DebugLog.Traceln(341,13,"...Proxy '{0}' - INVALID!",parameters);
      }
      _rtiExternalMedia=null;
      Invalidate();
    }
    else 
    if (ResDebug.Is_wPrintf_User_Level_Active(341,13))
    {
      object[] parameters=new object[1];
      parameters[0]=GetType().FullName;
      DebugLog.Traceln(341,13,"...Proxy '{0}' - Updated.",parameters);
    }
    base.OnNGObjectChanged();
  }

  protected override void OnNGObjectDeleted()
  {
    _rtiExternalMedia=null;
  }
  #endregion

  #region IMediaExtern implementation
  public virtual Guid MediaGuid
  {
    get
    {
      // At most one log line is written, and the more detailed level wins when both are active.
      if (ResDebug.Is_wPrintf_User_Level_Active(341,4))
      { 
        object[] args=new object[]{};
        DebugLog.LogFunc(341,4,"CIMediaExtern::MediaGuid::get",args);
      }
      else if (ResDebug.Is_wPrintf_User_Level_Active(341,3))
      {
        object[] args=new object[]{};
        DebugLog.LogFunc(341,3,"CIMediaExtern::MediaGuid::get",args);
      }
      CheckState();

      return _rtiExternalMedia.GetMediaRef();
    }
  }

  public virtual IMediaObject GetMediaObject(Braveren.TaltaNia.SourceCategories category, [MarshalAsAttribute(UnmanagedType.U2)] uint stream, uint index)
  {
    if (ResDebug.Is_wPrintf_User_Level_Active(341,4))
    { 
      // Only the more detailed level records the arguments; the other level logs an empty list.
      object[] args=new object[]{ category,  stream,  index};
      DebugLog.LogFunc(341,4,"CIMediaExtern::GetMediaObject",args);
    }
    else if (ResDebug.Is_wPrintf_User_Level_Active(341,3))
    {
      object[] args=new object[]{};
      DebugLog.LogFunc(341,3,"CIMediaExtern::GetMediaObject",args);
    }
    CheckState();

    // When no media manager is returned, the call yields null without reading the media reference.
    IMediaManager mediaManager=CMediaManager.Instance(false);
    if (mediaManager == null) return null;
    Guid mediaId=_rtiExternalMedia.GetMediaRef();
    return mediaManager.GetMediaObject(mediaId, category, stream, index);
  }

  public virtual IMediaObject GetMediaObject(Braveren.TaltaNia.SourceCategories category, [MarshalAsAttribute(UnmanagedType.U2)] uint stream)
  {      
    if (ResDebug.Is_wPrintf_User_Level_Active(341,4))
    { 
      object[] args=new object[]{ category, stream};
      DebugLog.LogFunc(341,4,"CIMediaExtern::GetMediaObject",args);
    }
    else if (ResDebug.Is_wPrintf_User_Level_Active(341,3))
    {
      object[] args=new object[]{};
      DebugLog.LogFunc(341,3,"CIMediaExtern::GetMediaObject",args);
    }
    CheckState();

    // For example, GetMediaObject(category, 2) becomes GetMediaObject(category, 2, 0), so the log
    // and CheckState run again in the inner call.
    return GetMediaObject(category, stream, 0);
  }

  public virtual IMediaObject GetMediaObject(Braveren.TaltaNia.SourceCategories category)
  {      
    if (ResDebug.Is_wPrintf_User_Level_Active(341,4))
    { 
      object[] args=new object[]{ category};
      DebugLog.LogFunc(341,4,"CIMediaExtern::GetMediaObject",args);
    }
    else if (ResDebug.Is_wPrintf_User_Level_Active(341,3))
    {
      object[] args=new object[]{};
      DebugLog.LogFunc(341,3,"CIMediaExtern::GetMediaObject",args);
    }
    CheckState();
    // Goes through the two-argument overload, so a call with only a category ends as (category, 0,
    // 0) after three log-and-check passes.
    return GetMediaObject(category, 0);
  }
  #endregion

  #region Private implementation
  /// <summary>
  /// Reads the view directly, with no logging or CheckState, unlike MediaGuid.
  /// </summary>
  Guid _MediaGuid
  {
    get { return _rtiExternalMedia.GetMediaRef(); }
  }

  /// <summary>
  /// Performs the same lookup as the public three-argument overload, without logging or CheckState.
  /// </summary>
  IMediaObject _GetMediaObject(Braveren.TaltaNia.SourceCategories category, [MarshalAsAttribute(UnmanagedType.U2)] uint stream, uint index)
  {
    IMediaManager mediaManager=CMediaManager.Instance(false);
    if (mediaManager == null) return null;
    Guid mediaId=_rtiExternalMedia.GetMediaRef();
    return mediaManager.GetMediaObject(mediaId, category, stream, index);
  }
  #endregion

  #region Private properties
  #endregion

  /// <summary>
  /// The factory registered for this proxy's interface: built when the object offers rtiExternalMedia.
  /// </summary>
  internal static void FactoryMethod(CFactoryArgs args)
  {
    CreateProxy<rtiExternalMedia>(args, master => new CIMediaExtern(master));
  }
}
