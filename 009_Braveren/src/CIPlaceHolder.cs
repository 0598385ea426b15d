/*
 * Presents a snapshot object that offers rtiPlaceHolder as an IPlaceholder. The placeholder name
 * and the split-screen area number are passed straight through from the view fetched in the
 * constructor. There is no change handling or CheckState here, so both calls always use that first
 * view.
 */
using System.Diagnostics.CodeAnalysis;
using Braveren.TaltaNia;


[SuppressMessage("Microsoft.Performance","CA1812:AvoidUninstantiatedInternalClasses")]
internal class CIPlaceHolder : CProxyObjectSnapshot, IPlaceholder
{
  #region Constructors/Destructors
  public
  CIPlaceHolder(
    CObjectSnapshot master)
    : base(master)
  {
    // cm marks success; if the lookup throws, the finally block disposes the partly built proxy.
    bool cm=false;
    try
    {
      _rtiPlaceHolder=MasterObject().As<rtiPlaceHolder>();
      cm=true;
    }
    finally
    {
      if (!cm) Dispose(true);
    }
  }
  #endregion
  #region IPlaceHolder implementation
  public virtual string GetPlaceHolderName()
  {
    return _rtiPlaceHolder.GetPlaceHolderName();
  }

  public virtual int GetSplitScreenAreaNumber()
  {
    return _rtiPlaceHolder.GetSplitScreenAreaNumber();
  }
  #endregion


  #region Private fields
  private rtiPlaceHolder _rtiPlaceHolder;
  #endregion

  /// <summary>
  /// The factory registered for this proxy's interface: built when the object offers rtiPlaceHolder.
  /// </summary>
  internal static void FactoryMethod(CFactoryArgs args)
  {
    CreateProxy<rtiPlaceHolder>(args, master => new CIPlaceHolder(master));
  }
}
