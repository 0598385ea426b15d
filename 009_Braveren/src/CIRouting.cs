/*
 * Presents a snapshot object that offers rtiGetRouting as an IRouting, answering the allowed and
 * the current routings for the given source categories. The SourceCategories value is cast
 * straight to eSourceCategory, and a cast keeps the underlying number, so the two enums must share
 * their numeric values. The view is dropped on a change that finds it invalid, and on deletion.
 */
using System.Diagnostics.CodeAnalysis;
using Braveren.AppFramework;
using Braveren.TaltaNia;


[SuppressMessage("Microsoft.Performance","CA1812:AvoidUninstantiatedInternalClasses")]
internal class CIRouting : CProxyObjectSnapshot, IRouting
{
  #region Constructors/destructors
  public 
  CIRouting(
    CObjectSnapshot master)
    : base(master)
  {
    // cm is set only after the view is fetched; if the lookup throws, the finally block disposes
    // the partly built proxy.
    bool cm=false;
    try
    {
      _rtiGetRouting=MasterObject().As<rtiGetRouting>();
      cm=true;
    }
    finally
    {
      if (!cm) Dispose(true);
    }
  }
  #endregion
  #region overrides of CProxyObjectSnapshot
  protected override void OnNGObjectChanged()
  {
    // Only an invalid view is dropped and invalidated, and the base handler runs in both branches.
    if (!_rtiGetRouting.IsValid())
    {
      if (ResDebug.Is_wPrintf_User_Level_Active(341,13))
      {
        object[] parameters=new object[1];
        parameters[0]=GetType().FullName;
        DebugLog.Traceln(341,13,"...Proxy '{0}' - INVALID!",parameters);
      }
      // Master object (surface) was changed, we are now not valid...
      _rtiGetRouting=null;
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
    _rtiGetRouting=null;
  }
  #endregion
  #region IRouting implementation

  public virtual Routings GetAllowedRoutings(Braveren.TaltaNia.SourceCategories categories)
  {
    return _rtiGetRouting.GetAllowedRouting((eSourceCategory)categories);
  }

  public virtual Routings GetRoutings(Braveren.TaltaNia.SourceCategories categories)
  {
    return _rtiGetRouting.GetRouting((eSourceCategory)categories);
  }

  #endregion

  #region Private fields
  /// <summary>
  /// Set in the constructor; it becomes null after deletion or after a change that finds the view
  /// invalid.
  /// </summary>
  public rtiGetRouting _rtiGetRouting;
  #endregion

  /// <summary>
  /// The factory registered for this proxy's interface: built when the object offers rtiGetRouting.
  /// </summary>
  internal static void FactoryMethod(CFactoryArgs args)
  {
    CreateProxy<rtiGetRouting>(args, master => new CIRouting(master));
  }
}
