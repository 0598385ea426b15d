using System;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
  /// <summary>
  /// A scene of the list was selected.
  /// </summary>
  public class SetNewSelectedSceneEventArgs : EventArgs
  {
    public int iSceneIdx;

    public SetNewSelectedSceneEventArgs(int iIdx)
    {
      iSceneIdx = iIdx;
    }
  }
}
