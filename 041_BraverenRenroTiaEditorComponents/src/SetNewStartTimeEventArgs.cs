using System;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
  /// <summary>
  /// A scene of the list got a new start, in seconds; bCommit is set when the change is final.
  /// </summary>
  public class SetNewStartTimeEventArgs : EventArgs
  {
    public int iSceneIdx;
    public double dNewStartTime;
    public bool bCommit;

    public SetNewStartTimeEventArgs(int iIdx, double dStartTime, bool bCommitChange)
    {
      iSceneIdx = iIdx;
      dNewStartTime = dStartTime;
      bCommit = bCommitChange;
    }
  }
}
