using System;
using Braveren.TaltaNia;

/// <summary>
/// A debug interface object. GetUnfinalizedNativeObjects returns null rather than an empty array,
/// and ObjectCountChanged is declared but not raised in this class.
/// </summary>
class CIDebugNGEBase : IDebugNGEBase {
  public string[] GetUnfinalizedNativeObjects()
  {
    return null;
  }

  public virtual event EventHandler<NativeObjectCountChangedEventArgs> ObjectCountChanged;

  virtual public string Description { get { return "NGEBase Debug Interface"; } }
}
