/*
 * Presents a snapshot object that offers rtiGetResolution as an IResolution. Video and audio
 * source info at a position are passed straight to the view, and the media start and end come from
 * its non-default range. When the master changes and the view reports invalid, the proxy drops the
 * view and invalidates itself; deletion only drops the view.
 */
using System.Runtime.InteropServices;
using Braveren.AppFramework;
using Braveren.TaltaNia;


[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
class CIResolution : CProxyObjectSnapshot, IResolution
{
  private rtiGetResolution _rtiGetResolution;
  #region construction/destruction
  public
  CIResolution(CObjectSnapshot master)
    : base(master)
  {
    // cm is set only after the view is fetched; if the lookup throws, the finally block disposes
    // the partly built proxy.
    bool cm=false;
    try
    {
      _rtiGetResolution=MasterObject().As<rtiGetResolution>();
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
    // Only an invalid view is dropped, and the base handler runs in both branches.
    if (!_rtiGetResolution.IsValid())
    {
      if (ResDebug.Is_wPrintf_User_Level_Active(341,13))
      {
        object[] parameters=new object[1];
        parameters[0]=GetType().FullName;
        DebugLog.Traceln(341,13,"...Proxy '{0}' - INVALID!",parameters);
      }
      // Master object (surface) was changed, we are now not valid...
      _rtiGetResolution=null;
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
    _rtiGetResolution=null;
  }
  #endregion
  #region implementation of IResolution interface
  [return: MarshalAs(UnmanagedType.U1)]
  public virtual bool
  GetVideoSourceInfo(
    MTime position,
    out VideoSourceInfo info)
  {
    return _rtiGetResolution.GetVideoSourceInfo(position, out info);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public virtual bool
  GetAudioSourceInfo(
    MTime position,
    out AudioSourceInfo info)
  {
    return _rtiGetResolution.GetAudioSourceInfo(position, out info);
  }

  public virtual MTime
  GetMediaStart()
  {
    // Both bounds are requested even though only the start is returned. When the view reports no
    // non-default range, the result is MTime.Unassigned rather than the freshly made start value.
    MTime start=new MTime();
    MTime end=new MTime();
    if (_rtiGetResolution.GetNonDefaultRange(ref start, ref end))
      return start;
    else
      return MTime.Unassigned;
  }

  public virtual MTime
  GetMediaEnd()
  {
    // Uses the same query as GetMediaStart but returns the end bound, so a caller that needs both
    // bounds queries the range twice.
    MTime start=new MTime();
    MTime end=new MTime();
    if (_rtiGetResolution.GetNonDefaultRange(ref start, ref end))
      return end;
    else
      return MTime.Unassigned;
  }
  #endregion


  /// <summary>
  /// The factory registered for this proxy's interface: built when the object offers rtiGetResolution.
  /// </summary>
  internal static void FactoryMethod(CFactoryArgs args)
  {
    CreateProxy<rtiGetResolution>(args, master => new CIResolution(master));
  }
}
