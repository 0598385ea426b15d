using System;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.Smart
{
  /// <summary>
  /// Event arguments for transformation result.
  /// </summary>
  public class TransformationResultEventArgs : EventArgs
  {
    /// <summary>
    /// The transformation result, passed through unchanged from the constructor.
    /// </summary>
    public TransformationResult Result;

    public TransformationResultEventArgs(TransformationResult result)
    {
      Result = result;
    }
  }

  /// <summary>
  /// Event arguments for bar tool actions.
  /// </summary>
  public class BarToolActionEventArgs : EventArgs
  {
    /// <summary>
    /// The clip the bar tool action applies to. It is paired with the action in OutAction.
    /// </summary>
    public IBaseClip CurrentItem;

    public OutAction OutAction;

    public BarToolActionEventArgs(IBaseClip currentItem, OutAction outAction)
    {
      CurrentItem = currentItem;
      OutAction = outAction;
    }
  }
}
