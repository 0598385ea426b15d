using System;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
  /// <summary>
  /// Scenes of the list, by index, are to be deleted.
  /// </summary>
  public class SetDeleteEventArgs : EventArgs
  {
    public uint[] Scenes;

    public SetDeleteEventArgs(uint[] scenes)
    {
      Scenes = scenes;
    }
  }
}
