using System;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
  /// <summary>
  /// A scene of the list was hidden or shown again.
  /// </summary>
  public class SetNewIsHiddenEventArgs : EventArgs
  {
    public int iSceneIdx;
    public bool bIsHidden;

    public SetNewIsHiddenEventArgs(int iIdx, bool bNewIsHidden)
    {
      iSceneIdx = iIdx;
      bIsHidden = bNewIsHidden;
    }
  }
}
