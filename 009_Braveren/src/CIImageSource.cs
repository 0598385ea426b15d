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

}
