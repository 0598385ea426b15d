/*
 * Presents a snapshot object that offers rtiSceneList as an ISceneList: its linear in and out
 * range, its scene boundaries, and whether hidden scenes are shown. The scene list and the
 * hidden-scene flag log their call and run CheckState first, while GetLinearRange goes straight to
 * the view. After a change that finds the view invalid, the proxy drops the view and invalidates
 * itself; deletion only drops the view.
 */
using System.Collections.Generic;
using Braveren.AppFramework;
using Braveren.TaltaNia;

internal class CISceneList : CProxyObjectSnapshot, ISceneList
{
  #region Constructors/destructors
  public CISceneList(CObjectSnapshot master)
    : base(master)
  {
    // cm is set only after the view is fetched; if the lookup throws, the finally block disposes
    // the partly built proxy.
    bool cm=false;
    try
    {
      _rtiSceneList=MasterObject().As<rtiSceneList>();
      cm=true;
    }
    finally
    {
      if (!cm) Dispose(true);
    }
  }
  #endregion
  #region overrides CProxyObjectSnapshot
  
  /// <summary>
  /// Called when the surface is updated. Needs to invalidate cached (proxy) information.
  /// The surface list cannot be transferred to a new surface!
  /// </summary>
  protected override void OnNGObjectChanged()
  {
    // Only an invalid view is dropped, and the base handler runs in both branches.
    if (!_rtiSceneList.IsValid())
    {
      if (ResDebug.Is_wPrintf_User_Level_Active(341,13))
      {
        object[] parameters=new object[1];
        parameters[0]=GetType().FullName;
        DebugLog.Traceln(341,13,"...Proxy '{0}' - INVALID!",parameters);
      }
      // Master object (surface) was changed, we are now not valid...
      _rtiSceneList=null;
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
    _rtiSceneList=null;
  }
  #endregion
  #region ISceneList implementation
  [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
  public virtual bool GetLinearRange(out MTime inTime, out MTime outTime)
  {
    // Both out values are filled by the view, and its result is returned unchanged.
    return _rtiSceneList.GetLinearRange(out inTime, out outTime);
  }

  public virtual IList<SceneBoundary> Scenes
  {
    get
    {
      if (ResDebug.Is_wPrintf_User_Level_Active(341,4))
      { 
        object[] args=new object[]{};
        DebugLog.LogFunc(341,4,"CISceneList::Scenes::get",args);
      }
      else if (ResDebug.Is_wPrintf_User_Level_Active(341,3))
      {
        object[] args=new object[]{};
        DebugLog.LogFunc(341,3,"CISceneList::Scenes::get",args);
      }
      CheckState();

      // Returns the list the view gives, without building a new one here.
      return _rtiSceneList.GetSceneList();
    }
  }
  public virtual bool HiddenScenesEnabled
  {
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    get
    {
      if (ResDebug.Is_wPrintf_User_Level_Active(341,4))
      { 
        object[] args=new object[]{};
        DebugLog.LogFunc(341,4,"CISceneList::HiddenScenesEnabled::get",args);
      }
      else if (ResDebug.Is_wPrintf_User_Level_Active(341,3))
      {
        object[] args=new object[]{};
        DebugLog.LogFunc(341,3,"CISceneList::HiddenScenesEnabled::get",args);
      }
      CheckState();
      // The value is inverted: when IsHideTrash returns true, hidden scenes count as not enabled,
      // and false gives true.
      return !_rtiSceneList.IsHideTrash();
    }
  }
  #endregion
  #region implementation
  #endregion
  /// <summary>
  /// Fetched in the constructor; it becomes null after deletion or after a change that finds the
  /// view invalid.
  /// </summary>
  private rtiSceneList _rtiSceneList;

  /// <summary>
  /// The factory registered for this proxy's interface: built when the object offers rtiSceneList.
  /// </summary>
  internal static void FactoryMethod(CFactoryArgs args)
  {
    CreateProxy<rtiSceneList>(args, master => new CISceneList(master));
  }
}
