using System.Diagnostics.CodeAnalysis;


/// <summary>
/// No public constructor; instances are only created through the private constructor.
/// </summary>
[SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
internal class CIImageSource : CProxyObjectSnapshot
{
  #region Construction/destruction
  private
  CIImageSource( CObjectSnapshot master)
    : base(master)
  {
  }
  #endregion


  /// <summary>
  /// The factory registered for this proxy's interface: built only where it implements the requested one.
  /// </summary>
  internal static void FactoryMethod(CFactoryArgs args)
  {
    if (args.TestOnly)
      args.TestResult = args.Type.IsAssignableFrom(typeof(CIImageSource));
    else if (args.Type.IsAssignableFrom(typeof(CIImageSource)))
      args.Instance = new CIImageSource(args.Master);
  }
}
